/*
 * Builds and shows a list of purchasable colors for one machine inside an NGUI scroll grid, and
 * passes tab, decision and return button presses on to callbacks held in a Model. Show reads the
 * machine's entries from the model, creates or reuses one button per entry under
 * "TabMachineFrame/ScrollView/Grid", tints and labels each button, and caches each entry's fields
 * by ID in colorParaArray. Clicking an entry calls OnTouch_MachineButton, which reads that cache
 * to write either a purchased message or a purchase prompt. Awake must run before Show, because it
 * loads the button prefab and finds the grid, buttons and message label that Show and the click
 * handlers use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UIBuyColorSelectView : UIView
    {
        /// <summary>
        /// モデル
        /// </summary>
        public class Model
        {
            /// <summary>
            /// Passed as the first argument of Show; machineList is indexed by
            /// machineIdProperty.Value to get that machine's color entries, each one a
            /// '|'-separated string.
            /// </summary>
            public ReactiveProperty<int> machineIdProperty;	//機体ID（色）
            public List<List<string>> machineList;		//機体一覧
            public Action onButtonTabColorClicked;	// カラータブを押下時
            public Action onButtonTabMachineClicked;	// 機体タブを押下時
            public Action onButtonTabRubyClicked;	// 課金タブを押下時

            public Action onButtonDecisionClicked;	// 決定を押下時

            public Action onButtonReturnClicked;	// もどるを押下時

            public MonoBehaviour callback;
        }

        private MonoBehaviour callback;

        public SpriteLoader spriteLoader4itemAtlas;    // アイテム画像のアトラスsprite読み込み
        public SpriteLoader spriteLoader4itemAtlas2;    // アイテム画像のアトラスsprite読み込み
        /// <summary>
        /// The row index is the numeric entry ID, so IDs must be 0 to 10 or Show throws
        /// IndexOutOfRangeException; columns 0 to 3 hold the ID, the purchased flag, the name used
        /// in messages and the label text.
        /// </summary>
        private string[,] colorParaArray = new string[11, 5];    // 色対応の機体情報
        /// <summary>
        /// Child names that Show deactivates at its start; only buttons named "1" to "6" are hidden
        /// there.
        /// </summary>
        private string[] colorSelectArray = new string[6] { "1", "2", "3", "4", "5", "6" };

        private UILabel machineNameLabel;
        private UILabel leftMsgLabel;

        private GameObject colorSelectObj;
        private UIGrid tabSelectGuid;  // 購入カラー一覧
        private UIButton buttonTabColor;  // カラー切替ボタン
        private UIButton buttonTabMachine;  // 一機プレイ切替ボタン
        private UIButton buttonTabRuby;  // ルビー切替ボタン
        private UIButton buttonDecision;  // 購入決定ボタン
        private UIButton buttonReturn;  // 戻るボタン

        private Action onButtonTabColor;
        private Action onButtonTabMachine;
        private Action onButtonTabRuby;
        private Action onButtonDecision;
        private Action onButtonReturn;

        private CompositeDisposable disposables;
        private bool cacheExitButtonEnabled;	// 1つ前のEXITボタン状態
        private bool cacheSetupButtonEnabled;	// 1つ前のSETUPボタン状態

        public override void Show(params object[] input)
        {
            //セレクトカラータブ内のコンテンツ消さずに再度Showされた場合はこれを問題通過の処理としてreturn
            if (base.transform.Find("TabMachineFrame/ScrollView/Grid").childCount > 0)
            {
                //二回目以降は中身消さないで再度表示だけ
                GameObject.Find("TabMachineFrame/ScrollView/Grid").GetComponent<UIGrid>().Reposition();
                // A non-empty grid means an earlier Show already built the buttons, so only the
                // layout is refreshed; the model passed this time is not read, and the delegates
                // and cache from the first pass stay in use.
                return;
            }


            // input must hold a Model at index 0; an empty array throws here, and another type
            // makes model null so the next line throws.
            var model = input[0] as Model;
            this.callback = model.callback;

            this.disposables = new CompositeDisposable();

            //コンテンツリストを消す（シーン読み込み直しから表示時は不要）
            for (int i = 0; i < colorSelectArray.Length; i++)
            {
                if (GameObject.Find("TabMachineFrame/ScrollView/Grid/" + colorSelectArray[i])) GameObject.Find("TabMachineFrame/ScrollView/Grid/" + colorSelectArray[i]).SetActive(false);
            }
            //コンテンツリスト生成
            tabSelectGuid.maxPerLine = model.machineList[model.machineIdProperty.Value].Count / 3;
            // maxPerLine is the entry count divided by three with integer division: 6 entries give
            // 2, 7 also give 2, and 2 give 0.
            foreach (string colorItem in model.machineList[model.machineIdProperty.Value])
            {
                // Entries without '|' are skipped and get no button and no cache row.
                if (colorItem.Contains("|"))
                {
                    string[] colorData = colorItem.Split('|');// [0]:ID,[1]:購入済みかどうか,[2]:機体名,[3]:ファイル名.png,[4]:色R,[5]:色G,[6]:色B

                    //ドラゴン,バランサー,アクルア・・・
                    if (GameObject.Find("TabMachineFrame/ScrollView/Grid/" + colorData[0]) == null)
                    {
                        // A button is created from the prefab only when none with this ID exists,
                        // so buttons hidden earlier are reactivated below instead of being
                        // duplicated.
                        GameObject colorSelectCopy = NGUITools.AddChild(GameObject.Find("TabMachineFrame/ScrollView/Grid"), this.colorSelectObj);
                        colorSelectCopy.name = colorData[0].ToString();
                    }

                    // Color fields are 0–255 values scaled to Unity's 0–1 range, e.g. "128"
                    // becomes about 0.502.
                    base.transform.Find("TabMachineFrame/ScrollView/Grid/" + colorData[0] + "/Frame/Color").GetComponent<UI2DSprite>().color = new Color(float.Parse(colorData[4]) / 255, float.Parse(colorData[5]) / 255, float.Parse(colorData[6]) / 255);
                    base.transform.Find("TabMachineFrame/ScrollView/Grid/" + colorData[0] + "/Label").GetComponent<UILabel>().text = colorData[3];

                    // Field 1 equal to 1 marks the entry as already bought and picks the first
                    // label color; any other number picks the second. A non-numeric field throws
                    // here.
                    if (Convert.ToInt32(colorData[1]) == 1)
                    {
                        base.transform.Find("TabMachineFrame/ScrollView/Grid/" + colorData[0] + "/Label").GetComponent<UILabel>().color = new Color(255, 0, 0);
                    }
                    else
                    {
                        base.transform.Find("TabMachineFrame/ScrollView/Grid/" + colorData[0] + "/Label").GetComponent<UILabel>().color = new Color(255, 255, 255);
                    }
                    GameObject.Find("TabMachineFrame/ScrollView/Grid/" + colorData[0]).SetActive(true);

                    UIButton uib = base.transform.Find("TabMachineFrame/ScrollView/Grid/" + colorData[0] + "/Frame").GetComponent<UIButton>();
                    // NGUI calls OnTouch_MachineButton by name with parameters[0] set to this
                    // entry's ID, so each button reports its own entry.
                    EventDelegate onTouchButton = new EventDelegate(this, "OnTouch_MachineButton");
                    onTouchButton.parameters[0].value = Convert.ToInt32(colorData[0]);
                    uib.onClick.Add(onTouchButton);

                    // Cache read by OnTouch_MachineButton; a later entry with the same ID
                    // overwrites the row.
                    colorParaArray[Convert.ToInt32(colorData[0]), 0] = colorData[0];
                    colorParaArray[Convert.ToInt32(colorData[0]), 1] = colorData[1];
                    colorParaArray[Convert.ToInt32(colorData[0]), 2] = colorData[2];
                    colorParaArray[Convert.ToInt32(colorData[0]), 3] = colorData[3];

                    Debug.Log(colorItem);
                }

            }

            GameObject.Find("TabMachineFrame/ScrollView/Grid").GetComponent<UIGrid>().Reposition();

            this.onButtonTabColor = model.onButtonTabColorClicked;
            this.onButtonTabMachine = model.onButtonTabMachineClicked;
            this.onButtonTabRuby = model.onButtonTabRubyClicked;
            this.onButtonDecision = model.onButtonDecisionClicked;
            this.onButtonReturn = model.onButtonReturnClicked;
        }


        /// <summary>
        /// Called by each entry button with its ID, which must fall within the 11 cache rows. A row
        /// that was never filled holds null, which Convert.ToInt32 turns into 0, so the entry
        /// counts as not bought and the prompt shows an empty name.
        /// </summary>
        public void OnTouch_MachineButton(int inMachineID)
        {
            Debug.Log(inMachineID);

            if (Convert.ToInt32(colorParaArray[inMachineID, 1]) == 1)
            {
                leftMsgLabel.text = "「" + colorParaArray[inMachineID, 2] + "」は\n" + "購入済みです。";

            }
            else
            {
                leftMsgLabel.text = "選択中の「" + colorParaArray[inMachineID, 2] + "」を\n" + "購入しますか？";
            }
        }

        public override void Hide()
        {
            // Disposes the CompositeDisposable that Show created.
            disposables.SafeDispose();
        }

        public override void OnLock()
        {

        }

        public override void OnUnLock()
        {

        }

        public void OnButtonTabColorClicked()
        {
            // Each handler calls the delegate copied from the model in Show; before that copy, or
            // after OnDestroy clears it, the field is null and the call throws
            // NullReferenceException.
            onButtonTabColor();
        }

        public void OnButtonTabRubyClicked()
        {
            onButtonTabRuby();
        }

        public void OnButtonTabMachineClicked()
        {
            onButtonTabMachine();
        }

        public void OnButtonDecisionClicked()
        {
            onButtonDecision();
        }

        public void OnButtonReturnClicked()
        {
            onButtonReturn();
        }

        //==============================================================================

        void Awake()
        {
            // Resolves the prefab and scene objects once. The grid is found with a global
            // GameObject.Find, so it must be active in the scene when Awake runs.
            this.colorSelectObj = Resources.Load<GameObject>("Prefabs/UI/SubUI/UIButtonColorButton");
            this.tabSelectGuid = GameObject.Find("TabMachineFrame/ScrollView/Grid").GetComponent<UIGrid>();
            this.spriteLoader4itemAtlas = new SpriteLoader("AtlasOnRealTime/MachineSelecAtlas");
            this.spriteLoader4itemAtlas2 = new SpriteLoader("AtlasOnRealTime/UIRTSysAtlas");

            this.buttonTabColor = base.transform.Find("TabMachineFrame/TabColor/ButtonBg").GetComponent<UIButton>();
            this.buttonTabMachine = base.transform.Find("TabMachineFrame/TabMachine/ButtonBg").GetComponent<UIButton>();
            this.buttonTabRuby = base.transform.Find("TabMachineFrame/TabRuby/ButtonBg").GetComponent<UIButton>();
            this.buttonDecision = base.transform.Find("ButtonDecision").GetComponent<UIButton>();
            this.buttonReturn = base.transform.Find("ButtonReturn").GetComponent<UIButton>();
            this.leftMsgLabel = base.transform.Find("Msg2/Label").GetComponent<UILabel>();

            // The NGUI onClick lists call the public handlers above; OnDestroy removes exactly
            // these entries.
            EventDelegate.Add(this.buttonTabColor.onClick, this.OnButtonTabColorClicked);
            EventDelegate.Add(this.buttonTabMachine.onClick, this.OnButtonTabMachineClicked);
            EventDelegate.Add(this.buttonTabRuby.onClick, this.OnButtonTabRubyClicked);
            EventDelegate.Add(this.buttonDecision.onClick, this.OnButtonDecisionClicked);
            EventDelegate.Add(this.buttonReturn.onClick, this.OnButtonReturnClicked);
        }

        void OnDestroy()
        {
            EventDelegate.Remove(this.buttonTabColor.onClick, this.OnButtonTabColorClicked);
            EventDelegate.Remove(this.buttonTabMachine.onClick, this.OnButtonTabMachineClicked);
            EventDelegate.Remove(this.buttonTabRuby.onClick, this.OnButtonTabRubyClicked);
            EventDelegate.Remove(this.buttonDecision.onClick, this.OnButtonDecisionClicked);
            EventDelegate.Remove(this.buttonReturn.onClick, this.OnButtonReturnClicked);

            // After this the destroyed view no longer holds references to the model's callbacks.
            this.onButtonTabColor = null;
            this.onButtonTabMachine = null;
            this.onButtonTabRuby = null;
            this.onButtonDecision = null;
            this.onButtonReturn = null;
        }


        private void Update()
        {
        }
    }
}
