/*
 * Backs the guest screen. Show reads the shared game data and gives the view one Model with
 * decision, cancel and setup handlers, each of which only writes a log line.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI {
    /// <summary>
    /// ゲスト
    /// </summary>
    public class UIGuestController : UIController<UIGuestView> {
        // プロパティ

        private PCharacter player;
        private GameSceneData gameData;

        public UIGuestController() {
        }

        /// <summary>
        /// Each call builds a new Model that points at the same three handlers.
        /// </summary>
        protected override IEnumerator Show() {
            gameData = GameSceneData.Instance;
            player = gameData.player;
            view.Show(new UIGuestView.Model {
                onButtonDecisionClicked = OnButtonDecisionClicked,
                onButtonCancelClicked = OnButtonCancelClicked,
                onButtonSetupClicked = OnButtonSetupClicked
            });
            yield break;
        }

        /// <summary>
        /// 決定
        /// </summary>
        private void OnButtonDecisionClicked() {
            Debug.Log("決定");
        }

        /// <summary>
        /// キャンセル
        /// </summary>
        private void OnButtonCancelClicked() {
            Debug.Log("キャンセル");
        }

        private void OnButtonSetupClicked() {
            Debug.Log("セットアップ");
        }

        void OnGUI () {
        }
    }
}
