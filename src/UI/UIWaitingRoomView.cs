/*
 * Builds and refreshes a waiting-room screen. Show ties a countdown label to the model's wait
 * time, sizes a grid from the machine count, picks a panel prefab, then creates and labels one
 * panel per machine entry. Each entry is a list of strings read by position: [0] is the host flag,
 * [1] the join state and [2] the player text. Show and Update rely on the prefabs, grid, labels,
 * buttons and flags that Awake resolves. Button clicks reach the model's callbacks through
 * EventDelegate.
 */
using System.Collections.Generic;
using UI;
using UI.Sound;
using UI.UIWaitingRoom;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace UI
{
    public class UIWaitingRoomView : UIView
    {
        private int[] labelPosYArray = new int[9];
        private string[] playLabelArray = { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };

        // UI
        private float columns;
        private UILabel waitTime;
        private GameObject machineFbx;
        private GameObject machineWaitObj;
        private GameObject machineWaitObj8;
        private GameObject machineFbxObj;
        private Animator machineAnimator;
        private UIGrid machineWaitGrid;
        private GameObject machineWindowtObj;
        private GameObject flagW;
        private GameObject flagH;
        private Vector3 flagWVec3;
        private Vector3 flagHVec3;
        private UIButton buttonReturn;
        private UIButton buttonStart;

        // UIColumnData
        private List<GameObject> uiPlayerPanelList = new List<GameObject>();

        // ComDelegate
        private System.Action onButtonReturn;
        private System.Action onButtonStart;

        // Subscribe
        private CompositeDisposable disposables = null;

        // Cache
        private bool cacheExitButtonEnabled = false;
        private bool cacheSetupButtonEnabled = false;

        // 定義Class
        public class Model
        {
            public ReactiveProperty<float> waitTimeProperty;
            public List<List<string>> MachineList;
            public System.Action onButtonReturnClicked;
            public System.Action onButtonStartClicked;
        }

        // 開く
        public override void Show(params object[] input)
        {
            disposables = new CompositeDisposable();

            var model = input[0] as Model;
            // The subscription goes into disposables so Hide can end it.
            model.waitTimeProperty.Subscribe(wt => waitTime.text = TimeHMS(wt)).AddTo(disposables);

            // If the grid already holds panels from an earlier Show, only the countdown is
            // resubscribed. Layout, panel creation, label refresh and callback assignment are
            // skipped.
            if (transform.Find(@"ScrollView/Grid").childCount > 0)
            {
                return;
            }

            // Two machines per column, rounded up, then clamped to 2..4. For example, 5 machines
            // give 2.5, which becomes 3. Nine give 4.5, which becomes 5 and then 4. Zero, one or
            // two machines give 2.
            columns = model.MachineList.Count / 2.0f;
            columns = Mathf.CeilToInt(columns);

            columns = columns <= 1 ? 2.0f : columns;
            columns = columns >= 5 ? 4.0f : columns;
            machineWaitGrid.maxPerLine = (int)columns;
            // Each case sets the cell width, a row table and the prefab. In each table, entry 0 is
            // unused, entries 1..columns hold 1 and the rest hold 0, covering 2*columns panels.
            switch ((int)columns)
            {
                case 4:
                    machineWaitGrid.cellWidth = 325.0f;
                    labelPosYArray = new int[] { -1, 1, 1, 1, 1, 0, 0, 0, 0 };
                    machineWindowtObj = machineWaitObj8;
                    break;
                case 3:
                    machineWaitGrid.cellWidth = 436.0f;
                    labelPosYArray = new int[] { -1, 1, 1, 1, 0, 0, 0 };
                    machineWindowtObj = machineWaitObj;
                    break;
                default:
                    machineWaitGrid.cellWidth = 650.0f;
                    labelPosYArray = new int[] { -1, 1, 1, 0, 0 };
                    machineWindowtObj = machineWaitObj;
                    break;
            }
            CreateUIPanel(model.MachineList);
            UpdateShow(model.MachineList);
            this.onButtonReturn = model.onButtonReturnClicked;
            this.onButtonStart = model.onButtonStartClicked;

        }
        /// <summary>
        /// Panels are named test1, test2 and so on, so UpdateShow can reach their labels by path.
        /// uiPlayerPanelList keeps them in machine-list order.
        /// </summary>
        private void CreateUIPanel(List<List<string>> i_MachineList)
        {
            string path = @"ScrollView/Grid";

            int index = 0;
            foreach (List<string> param in i_MachineList)
            {
                index++;
                GameObject obj = UnityEngine.Object.Instantiate(machineWindowtObj);
                obj.name = "test" + index.ToString();
                obj.transform.parent = transform.Find(path);
                obj.transform.localPosition = machineWindowtObj.transform.localPosition;
                obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                this.uiPlayerPanelList.Add(obj);
            }
        }
        /// <summary>
        /// Pairs each entry with the panel at the same position in uiPlayerPanelList, so the list
        /// must hold at least as many panels as there are entries.
        /// </summary>
        public void UpdateShow(List<List<string>> i_MachineList)
        {
            string path = @"ScrollView/Grid";

            int index = 0;
            foreach (List<string> param in i_MachineList)
            {
                GameObject obj = this.uiPlayerPanelList[index];
                index++;

                // The host label is cleared first so a refresh removes an old host mark. Both
                // param[0] and param[1] must parse as integers.
                transform.Find(path + "/" + obj.name + "/LabelHost").GetComponent<UILabel>().text = string.Empty;
                if (int.Parse(param[0]) == 1)
                {
                    transform.Find(path + "/" + obj.name + "/LabelHost").GetComponent<UILabel>().text = "ホスト";
                }

                string wait = (int.Parse(param[1]) == 0) ? "参加待ち" : "同期中";
                // Here index is already 1-based, matching the row table. A 1 puts the player text
                // and state into BottomLabel, and a 0 puts them into UpLabel. For example, the
                // third entry with param[2] "A" gives "Player 03/A".
                if (labelPosYArray[index] == 1)
                {
                    playLabelArray = new string[] { string.Empty, "Player 0" + index.ToString() + "/" + param[2], string.Empty, wait };
                }
                else
                {
                    playLabelArray = new string[] { "Player 0" + index.ToString() + "/" + param[2], string.Empty, wait, string.Empty };
                }

                // Slot mapping: [0] is the UpLabel player, [1] the BottomLabel player, [2] the
                // UpLabel wait and [3] the BottomLabel wait.
                transform.Find(path + "/" + obj.name + "/UpLabel/LabelWait").GetComponent<UILabel>().text = playLabelArray[2];
                transform.Find(path + "/" + obj.name + "/BottomLabel/LabelWait").GetComponent<UILabel>().text = playLabelArray[3];
                transform.Find(path + "/" + obj.name + "/UpLabel/LabelPlayer").GetComponent<UILabel>().text = playLabelArray[0];
                transform.Find(path + "/" + obj.name + "/BottomLabel/LabelPlayer").GetComponent<UILabel>().text = playLabelArray[1];

            }
        }
        // 閉じる
        public override void Hide()
        {
            // Ends the countdown subscription. The built panels stay.
            disposables.SafeDispose();
        }

        public override void OnLock()
        {

        }

        public override void OnUnLock()
        {

        }

        // ボタンのリターンボタンコールバック処理
        public void OnButtonReturnClicked()
        {
            onButtonReturn();
        }

        // ボタンのスタートボタンコールバック処理
        public void OnButtonStartClicked()
        {
            onButtonStart();
        }

        /// <summary>
        /// Returns minutes:seconds of the part below one hour. For example, 3725 gives hour 1,
        /// leaving 125, which becomes "02:05". Negative parts use the bracketed format section, so
        /// -5 gives "00:[05]".
        /// </summary>
        public string TimeHMS(float ss)
        {
            int hour = (int)ss / 3600;
            ss %= 3600;
            int minute = (int)ss / 60;
            ss %= 60;
            int second = (int)ss;
            return minute.ToString("00;[00];00") + ":" + second.ToString("00;[00];00");
        }

        private void Awake()
        {
            machineWaitObj = Resources.Load<GameObject>("Prefabs/UI/SubUI/UIMachineWaiting");
            machineWaitObj8 = Resources.Load<GameObject>("Prefabs/UI/SubUI/UIMachineWaiting8");
            
            machineWaitGrid = transform.Find(@"ScrollView/Grid").GetComponent<UIGrid>();
            waitTime = transform.Find(@"FrontUIPanel/Countdown/LabelTime").GetComponent<UILabel>();
            buttonReturn = transform.Find(@"FrontUIPanel/ButtonReturn").GetComponent<UIButton>();
            buttonStart = transform.Find(@"FrontUIPanel/ButtonStart").GetComponent<UIButton>();
            // Flags are looked up scene-wide, not under this transform.
            flagW = GameObject.Find("Flags/FlagW");
            flagH = GameObject.Find("Flags/FlagH");

            EventDelegate.Add(buttonStart.onClick, OnButtonStartClicked);
            EventDelegate.Add(buttonReturn.onClick, OnButtonReturnClicked);
        }

        private void OnDestroy()
        {
            // Unregisters the Awake handlers and drops the model callbacks.
            EventDelegate.Remove(buttonReturn.onClick, OnButtonReturnClicked);
            EventDelegate.Remove(buttonStart.onClick, OnButtonStartClicked);
            this.onButtonReturn = null;
            this.onButtonStart = null;
        }

        /// <summary>
        /// Each frame flagW moves +5 on both axes and flagH moves -5. Each axis jumps to a fixed
        /// value once it passes its bound; for example, flagW.x above 27842 resets to 10551.
        /// </summary>
        private void Update()
        {
            this.flagWVec3 = this.flagW.transform.localPosition;
            this.flagWVec3.x = (27842 < this.flagWVec3.x) ? this.flagWVec3.x = 10551 : this.flagWVec3.x = this.flagWVec3.x + 5;
            this.flagWVec3.y = (50654 < this.flagWVec3.y) ? this.flagWVec3.y = 40127 : this.flagWVec3.y = this.flagWVec3.y + 5;
            this.flagW.transform.localPosition = this.flagWVec3;

            this.flagHVec3 = this.flagH.transform.localPosition;
            this.flagHVec3.y = (49273 > this.flagHVec3.y) ? this.flagHVec3.y = 51313 : this.flagHVec3.y = this.flagHVec3.y - 5;
            this.flagHVec3.x = (13038 > this.flagHVec3.x) ? this.flagHVec3.x = 31498 : this.flagHVec3.x = this.flagHVec3.x - 5;
            this.flagH.transform.localPosition = this.flagHVec3;
        }
    }
}
