/*
 * Backs the my-room menu. Show reads the shared game data and gives the view a Model with five
 * handlers: joining as guest, becoming host, solo play, the garage, and setup. Each handler only
 * writes its label to the log; none of them changes scene or state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI {
    /// <summary>
    /// マイルーム
    /// </summary>
    public class UIMyRoomController : UIController<UIMyRoomView> {
        // プロパティ

        private PCharacter player;
        private GameSceneData gameData;

        public UIMyRoomController() {
        }

        /// <summary>
        /// The handlers are passed as method groups, so each Show builds new delegates that point
        /// at the same methods.
        /// </summary>
        protected override IEnumerator Show() {
            gameData = GameSceneData.Instance;
            player = gameData.player;
            view.Show(new UIMyRoomView.Model {
                onButtonGuestClicked = OnButtonGuestClicked,
                onButtonHostClicked = OnButtonHostClicked,
                onButtonStandaloneClicked = OnButtonStandaloneClicked,
                onButtonGarageClicked = OnButtonGarageClicked,
                onButtonSetupClicked = OnButtonSetupClicked
            });
            yield break;
        }

        /// <summary>
        /// ゲストで参加
        /// </summary>
        private void OnButtonGuestClicked() {
            Debug.Log("ゲストで参加");
        }

        /// <summary>
        /// ホストになる
        /// </summary>
        private void OnButtonHostClicked() {
            Debug.Log("ホストになる");
        }


        /// <summary>
        /// ひとりで遊ぶ
        /// </summary>
        private void OnButtonStandaloneClicked() {
            Debug.Log("ひとりで遊ぶ");
        }

        /// <summary>
        /// ガレージ
        /// </summary>
        private void OnButtonGarageClicked() {
            Debug.Log("ガレージ");
        }

        private void OnButtonSetupClicked() {
            Debug.Log("セットアップ");
        }

        void OnGUI () {
        }
    }
}
