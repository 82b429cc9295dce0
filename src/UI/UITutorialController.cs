/*
 * Pages through the tutorial with a reactive page number that the view watches. Show resets the
 * page to 1. Next increments it and fires onEndTutorial once it passes MAX_TUTORIAL_PAGE. Skip
 * fires onClickSkip, and closing the screen is left to the listeners.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace UI
{
    public class UITutorialController : UIController<UITutorialView>
    {
        /// <summary>チュートリアル用最大説明ページ数</summary>
        public static int MAX_TUTORIAL_PAGE = 13;

        PCharacter player;
        GameSceneData gameData;

        ReactiveProperty<int> pageProperty = new ReactiveProperty<int>(1);

        /// <summary>スキップが押された時に呼ばれる</summary>
        public UnityEngine.Events.UnityEvent onClickSkip;

        /// <summary>チュートリアルが終了した時に呼ばれる</summary>
        public UnityEngine.Events.UnityEvent onEndTutorial;

        protected override IEnumerator Show()
        {
            gameData = GameSceneData.Instance;
            player   = gameData.player;

            // The same property instance is reused, so resetting it here restarts the view at page
            // 1 on each new Show.
            pageProperty.Value = 1;
            
            view.Show(new UITutorialView.Model
            {
                pageProperty                = pageProperty
                ,onButtonNextClicked        = OnButtonNextClicked
                ,onButtonSkipClicked        = OnButtonSkipClicked
            });

            yield break;
        }

        /// <summary>次へが押された時にページを進める</summary>
        void OnButtonNextClicked()
        {
            // For example, Next on page 13 sets 14, which is above 13, so onEndTutorial fires. The
            // counter is not capped, so each later press fires it again.
            pageProperty.Value++;

            //　次へからチュートリアル終了
            if( pageProperty.Value > MAX_TUTORIAL_PAGE )
            {
                onEndTutorial?.Invoke();
            }
        }

        /// <summary>スキップが押された時の終了処理</summary>
        void OnButtonSkipClicked ()
        {
            onClickSkip?.Invoke();
        }

        void OnGUI()
        {
            
        }
    }
}
