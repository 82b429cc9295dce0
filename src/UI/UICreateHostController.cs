/*
 * Backs the room creation screen for a host. Show reads the shared game data and gives the view a
 * Model with five button handlers and a room-name property that starts as an empty string. Each
 * handler only writes a log line.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace UI {
    /// <summary>
    /// ルームをたてるホスト
    /// </summary>
    public class UICreateHostController : UIController<UICreateHostView> {
        // プロパティ

        private PCharacter player;
        private GameSceneData gameData;
        /// <summary>
        /// The view and this controller share this one instance through the Model, so a value set
        /// by either side is seen by the other. No handler here reads it.
        /// </summary>
        private ReactiveProperty<string> roomNameProperty = new ReactiveProperty<string>(string.Empty);
        public UICreateHostController() {
        }

        protected override IEnumerator Show() {
            gameData = GameSceneData.Instance;
            player = gameData.player;
            view.Show(new UICreateHostView.Model {
                onButtonCancelClicked = OnButtonCancelClicked,
				onButtonDecisionClicked = OnButtonDecisionClicked,
                onButtonRoomCreateClicked = OnButtonRoomCreateClicked,
                onButtonPasswdClicked = OnButtonPasswwdClicked,
                onButtonSetupClicked = OnButtonSetupClicked,
                roomNameProperty = roomNameProperty
            });
            yield break;
        }

        /// <summary>
        /// キャンセル
        /// </summary>
        private void OnButtonCancelClicked() {
            Debug.Log("キャンセル");
        }

        /// <summary>
        /// 決定
        /// </summary>
        private void OnButtonDecisionClicked() {
            Debug.Log("決定");
        }

        /// <summary>
        /// ルーム作成
        /// </summary>
        private void OnButtonRoomCreateClicked() {
            Debug.Log("ルーム作成");
        }

        /// <summary>
        /// 合言葉
        /// </summary>
        private void OnButtonPasswwdClicked() {
            // This method is wired to the Model's onButtonPasswdClicked slot even though the
            // method name is spelled differently.
            Debug.Log("合言葉");
        }

        private void OnButtonSetupClicked() {
            Debug.Log("セットアップ");
        }

        void OnGUI () {
        }
    }
}
