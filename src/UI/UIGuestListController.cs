/*
 * Backs the guest room list. Each Show rebuilds a fixed list of eight room names and passes it to
 * the view with decision, cancel and setup handlers, which only log.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using MonobitEngine;

namespace UI {
    /// <summary>
    /// ゲストリスト
    /// </summary>
    public class UIGuestListController : UIController<UIGuestListView> {
        // プロパティ

        private PCharacter player;
        private GameSceneData gameData;

        /// <summary>
        /// Show fills this list anew with the room names.
        /// </summary>
        public List<string> roomList = new List<string>() { };

        public UIGuestListController() {
        }

        protected override IEnumerator Show() {
            gameData = GameSceneData.Instance;
            player = gameData.player;
            // Clearing first stops repeated Shows from stacking duplicates; without it, a second
            // Show would leave 16 entries.
            roomList.Clear();
            roomList.Add("ルーム１");
            roomList.Add("ルーム２");
            roomList.Add("ルーム３");
            roomList.Add("ルーム４");
            roomList.Add("ルーム５");
            roomList.Add("ルーム６");
            roomList.Add("ルーム７");
            roomList.Add("ルーム８");
            // The view gets this same list instance, so a later Show that clears and refills it
            // also changes what the view holds.
            view.Show(new UIGuestListView.Model {
                roomList = roomList,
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
