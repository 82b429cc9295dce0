/*
 * Fills the header bar from GlobalData. Show copies the life, player name and coin total into
 * reactive properties and passes them to the view, along with a recovery-time property and a
 * present handler. Redraw reruns Show as a coroutine, so calling it after GlobalData changes
 * pushes the new values to the view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UniRx;

namespace UI {
    /// <summary>
    /// ヘッダーメニューコントローラー
    /// </summary>
    public class UIHeaderMenuController : UIController<UIHeaderMenuView> {

        // プロパティ
        private PCharacter player;
        private GameSceneData gameData;
        private GlobalData globalData;
        private ReactiveProperty<string> playerNameProperty = new ReactiveProperty<string>("テスト名前");
        private ReactiveProperty<int> moneyProperty = new ReactiveProperty<int>(100);
        private ReactiveProperty<int> lifeProperty = new ReactiveProperty<int>(1);
        /// <summary>
        /// This keeps its start value of 900, because Show never refreshes it from GlobalData.
        /// </summary>
        private ReactiveProperty<float> lifeRecoveryTimeProperty = new ReactiveProperty<float>(900);

        public UIHeaderMenuController() {
        }

        public void Redraw() {
            StartCoroutine(Show());
        }

        protected override IEnumerator Show() {
            globalData = GlobalData.Instance;
            // The placeholder values in the field initialisers are overwritten here on every Show.
            // Assigning an unchanged value sends no new notification.
            lifeProperty.Value = globalData.life;
            playerNameProperty.Value = globalData.PlayerName;
            moneyProperty.Value = globalData.totalCoin;
            gameData = GameSceneData.Instance;
            player = gameData.player;
            view.Show(new UIHeaderMenuView.Model {
                playerNameProperty = playerNameProperty,
                moneyProperty = moneyProperty,
                lifeProperty = lifeProperty,
                onButtonPresentClicked = OnButtonPresentClicked,
                lifeRecoveryTimeProperty = lifeRecoveryTimeProperty
            });
            yield break;
        }

        /// <summary>
        /// プレゼントボタン
        /// </summary>
        private void OnButtonPresentClicked() {
            Debug.Log("広告");
        }

        void OnGUI () {
        }
    }
}
