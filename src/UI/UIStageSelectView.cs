/*
 * Builds a scrollable list of stage buttons from the model's stage table, one prefab instance per
 * row, and shows the picked stage's map, name and description when a button is pressed. Awake
 * loads the button prefab, creates the sprite loader and wires the three fixed buttons, so it must
 * run before Show. Show fills three parallel lists indexed by stage id, which OnTouch_StageButton
 * reads before forwarding that id to the model's callback object through SendMessage. The tab,
 * start and return buttons pass their clicks on to the actions captured in Show.
 */
using System;
using System.Collections.Generic;
using UI;
using UniRx;
using UnityEngine;

namespace UI
{
    public class UIStageSelectView : UIView
    {
        #region InnerClass

        public class Model
        {
            /// <summary>
            /// Each inner list is one stage row: index 0 is the stage key used for the instance
            /// name and the "But"/"Des" sprite names, index 1 the display name, index 2 the
            /// description, so every row needs at least three entries.
            /// </summary>
            public List<List<string>> stageList;
            public Action onButtonTabMachineClicked;
            public Action onButtonStartClicked;
            public Action onButtonReturnClicked;
            public MonoBehaviour callback;
        }
        #endregion



        private MonoBehaviour callback;
        /// <summary>
        /// These three lists run in parallel and are indexed by the stage id that Show gives each
        /// button, so entry 2 of every list belongs to the third row.
        /// </summary>
        private List<string> stageNum = new List<string>();
        private List<string> stageName = new List<string>();
        private List<string> stageDescription = new List<string>();
        public SpriteLoader spriteLoader4itemAtlas;
        private UI2DSprite MapImg;
        private GameObject StageSelectObj;


        private UIButton buttonTabMachine;
        private UIButton buttonStart;
        private UIButton buttonReturn;

        private Action onButtonTabMachine;
        private Action onButtonStart;
        private Action onButtonReturn;

        private UniRx.CompositeDisposable disposables;


        private bool cacheExitButtonEnabled;
        private bool cacheSetupButtonEnabled;

        public override void Show(params object[] input)
        {
            //ステージ再生成させない
            if (transform.Find("TabStageFrame/ScrollView/Grid").childCount > 0)
            {
                // The grid already holds buttons from an earlier Show, so nothing is rebuilt.
                // Returning here also skips reassigning the model's actions and callback, so the
                // ones from the first call stay in use.
                return;
            }


            var model = input[0] as Model;

            disposables = new CompositeDisposable();

            callback = model.callback;
            var stageId = 0;

            foreach (List<string> stagePack in model.stageList)
            {
                var StageInstance = Instantiate(StageSelectObj);

                StageInstance.name = stagePack[0];
                // The instance must be parented into the grid before the lookups below, because
                // they find its children by the path "Grid/<stage key>/...".
                StageInstance.transform.parent = transform.Find("TabStageFrame/ScrollView/Grid");
                StageInstance.transform.localPosition = StageSelectObj.transform.localPosition;
                StageInstance.transform.localScale = StageSelectObj.transform.localScale;
                transform.Find("TabStageFrame/ScrollView/Grid/" + stagePack[0] + "/ButtonStageImg").GetComponent<UI2DSprite>().sprite2D = spriteLoader4itemAtlas.GetSprite("But" + stagePack[0]);
                transform.Find("TabStageFrame/ScrollView/Grid/" + stagePack[0] + "/Label").GetComponent<UILabel>().text = stagePack[1];
                var StageButton = transform.Find("TabStageFrame/ScrollView/Grid/" + stagePack[0] + "/ButtonStageImg").GetComponent<UIButton>();

                //解放条件固定なので
                if (stageId > 0)//スタジアム
                {
                    // Every row after the first (stageId > 0) is greyed out with the disabled
                    // colour and has its button turned off, so only the first stage can be picked.
                    Debug.Log("[OpenBeta]UIStageSelectView.Show(): Button disabled: " + stageId);
                    StageButton.defaultColor = MySetting.DisableMulColor;
                    StageButton.enabled = false;
                }

                // The handler is bound by method name, and its first parameter gets stageId before
                // the post-increment, so rows receive 0, 1, 2 and so on in list order; for
                // example, the third row's button calls OnTouch_StageButton(2).
                var onTouchButton = new EventDelegate(this, "OnTouch_StageButton");
                onTouchButton.parameters[0].value = stageId++;
                StageButton.onClick.Add(onTouchButton);

                stageNum.Add(stagePack[0]);
                stageName.Add(stagePack[1]);
                stageDescription.Add(stagePack[2]);
            }
            onButtonTabMachine = model.onButtonTabMachineClicked;
            onButtonStart = model.onButtonStartClicked;
            onButtonReturn = model.onButtonReturnClicked;
        }

        public void OnTouch_StageButton(int inStageID)
        {
            // The id indexes the parallel lists filled in Show, and the map sprite is looked up as
            // "Des" plus the stage key. After the labels update, the id is sent to the callback
            // object as the selected course.
            MapImg.GetComponent<UI2DSprite>().sprite2D = spriteLoader4itemAtlas.GetSprite("Des" + stageNum[inStageID]);
            transform.Find("MoreDetail/LabelName").GetComponent<UILabel>().text = stageName[inStageID];
            transform.Find("MoreDetail/LabelDescription").GetComponent<UILabel>().text = stageDescription[inStageID];

            //ここにレースで使うステージを設定する
            callback.SendMessage("OnTouch_CourseButton", inStageID);
        }

        public override void Hide()
        {
            // Only the disposables are released; the created buttons and filled lists stay, which
            // matches Show's early return on a non-empty grid.
            MiscExtention.SafeDispose(disposables);
        }

        public override void OnLock()
        {

        }

        public override void OnUnLock()
        {

        }

        public void OnButtonTabMachineClicked()
        {
            // Invokes the action captured in Show; before Show, or after OnDestroy clears it, the
            // field is null.
            onButtonTabMachine();
        }

        public void OnButtonStartClicked()
        {
            onButtonStart();
        }

        public void OnButtonReturnClicked()
        {
            onButtonReturn();
        }

        private void Awake()
        {
            // Show instantiates this prefab and reads sprites from this atlas loader, so both must
            // be ready before Show is called.
            StageSelectObj = Resources.Load<GameObject>("Prefabs/UI/SubUI/UIButtonStageSelect");
            spriteLoader4itemAtlas = new SpriteLoader("AtlasOnRealTime/StageSelectAtlas");
            MapImg = transform.Find("MoreDetail/MapImg").GetComponent<UI2DSprite>();

            buttonTabMachine = transform.Find("TabStageFrame/TabMachine/ButtonBg").GetComponent<UIButton>();
            buttonStart = transform.Find("ButtonStart").GetComponent<UIButton>();
            buttonReturn = transform.Find("ButtonReturn").GetComponent<UIButton>();

            EventDelegate.Add(buttonTabMachine.onClick, OnButtonTabMachineClicked);
            EventDelegate.Add(buttonStart.onClick, OnButtonStartClicked);
            EventDelegate.Add(buttonReturn.onClick, OnButtonReturnClicked);
            // A fixed map sprite is shown until a stage button is pressed.
            MapImg.GetComponent<UI2DSprite>().sprite2D = spriteLoader4itemAtlas.GetSprite("Des2030");
}

        private void OnDestroy()
        {
            // Unhooks the handlers added in Awake and drops the model's actions so the view holds
            // no references to them.
            EventDelegate.Remove(buttonTabMachine.onClick, OnButtonTabMachineClicked);
            EventDelegate.Remove(buttonStart.onClick, OnButtonStartClicked);
            EventDelegate.Remove(buttonReturn.onClick, OnButtonReturnClicked);

            onButtonTabMachine = null;
            onButtonStart = null;
            onButtonReturn = null;
        }

        void Update()
        {

        }
    }
}
