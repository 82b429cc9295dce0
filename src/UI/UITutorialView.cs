/*
 * Switches tutorial pages in response to the model's page property. Awake collects one scene
 * object per page by zero-padded name, hides them all and wires the Next and Skip buttons. For
 * each page value, the subscription made in Show toggles mogChanAniObj, toggles the skip button
 * and leaves only that page's object active. Hide disposes the subscription, and the button clicks
 * are passed on to the actions captured in Show.
 */
using System;
using System.Collections.Generic;
using UI;
using UniRx;
using UnityEngine;

namespace UI
{
    public class UITutorialView : UIView
    {
        #region InnerClass

        public class Model
        {
            public ReactiveProperty<int> pageProperty;
            public Action onButtonNextClicked;
            public Action onButtonSkipClicked;
        }
        #endregion


        private UIPanel topFrame;
        private GameObject buttonSkipObj;
        private GameObject mogChanAniObj;
        private GameObject topStateObj;
        private UIButton buttonNext;
        private UIButton buttonSkip;

        private Action onButtonNext;
        private Action onButtonSkip;

        private UniRx.CompositeDisposable disposables;


        private bool cacheExitButtonEnabled;
        private bool cacheSetupButtonEnabled;



        /// <summary>
        /// Indexed by page number starting at 1, so slot 0 is never filled and MAX_TUTORIAL_PAGE
        /// can be at most 13 to fit the 14 slots.
        /// </summary>
        GameObject[] TutorialGobjArray = new GameObject[14];

        public override void Show(params object[] input)
        {
            var model = input[0] as Model;
            // A UniRx ReactiveProperty pushes its current value to a new subscriber at once, so
            // the current page is laid out during Show. The subscription lives in disposables
            // until Hide disposes it.
            disposables = new CompositeDisposable();

            

            //チュートリアルページの変数はUITutorialController.MAX_TUTORIAL_PAGEから持ってくる
            model.pageProperty.Subscribe(page =>
            {
                //モグチャンの表示非表示
                if (page == 1
                    || page == 2
                    || page == 3
                    || page == 13)
                {
                    // Pages 1, 2, 3 and 13 show mogChanAniObj; every other page hides it.
                    mogChanAniObj.SetActive(true);
                }
                else
                {
                    mogChanAniObj.SetActive(false);
                }
                
                //スキップと次への処理
                if (page == 1 || page == 2)
                {
                    // Skip is hidden only on pages 1 and 2.
                    buttonSkipObj.SetActive(false);
                }
                else
                {
                    buttonSkipObj.SetActive(true);
                }


                //サムネイル貼り付け
                if (page <= UITutorialController.MAX_TUTORIAL_PAGE)
                {
                    // All page objects are hidden and then the current one is shown; for example,
                    // page 4 leaves only "004" active. A value above MAX_TUTORIAL_PAGE skips this
                    // block and leaves the previous page visible.
                    for (int i = 1; i <= UITutorialController.MAX_TUTORIAL_PAGE; i++)
                    {
                        TutorialGobjArray[i].SetActive(false); 
                    }
                    TutorialGobjArray[page].SetActive(true); 
                }





            }).AddTo(disposables);
            onButtonNext = model.onButtonNextClicked;
            onButtonSkip = model.onButtonSkipClicked;
        }

        public override void Hide()
        {
            MiscExtention.SafeDispose(disposables);
        }

        public override void OnLock()
        {

        }

        public override void OnUnLock()
        {

        }

        public void OnButtonNextClicked()
        {
            onButtonNext();
        }

        public void OnButtonSkipClicked()
        {
            onButtonSkip();
        }

        private void Awake()
        {
            topFrame = transform.Find("TopFrame").GetComponent<UIPanel>();

            for (int i = 1; i <= UITutorialController.MAX_TUTORIAL_PAGE; i++)
            {

                // PadLeft turns 7 into "007". GameObject.Find only returns active objects, so each
                // page object must be active in the scene when Awake runs, and it is hidden right
                // after.
                TutorialGobjArray[i] = GameObject.Find(i.ToString().PadLeft(3, '0'));


                TutorialGobjArray[i].SetActive(false); 
            }



            buttonNext = transform.Find("ButtonNext").GetComponent<UIButton>();
            buttonSkip = transform.Find("ButtonSkip").GetComponent<UIButton>();

            EventDelegate.Add(buttonNext.onClick, OnButtonNextClicked);
            EventDelegate.Add(buttonSkip.onClick, OnButtonSkipClicked);
            // The skip button object is found by name across the whole scene, not under this
            // view's transform.
            buttonSkipObj = GameObject.Find("ButtonSkip");
            mogChanAniObj = GameObject.Find("UITutorialMogChanAni");
            topStateObj = GameObject.Find("TopFrame2");
        }

        private void OnDestroy()
        {
            // Unhooks the handlers added in Awake and drops the model's actions.
            EventDelegate.Remove(buttonNext.onClick, OnButtonNextClicked);
            EventDelegate.Remove(buttonSkip.onClick, OnButtonSkipClicked);

            onButtonNext = null;
            onButtonSkip = null;
        }

        void Update()
        {
        }
    }
}
