/*
 * Backs the name entry screen. Show reads the shared game data and gives the view cancel, decision
 * and setup handlers, plus a name property preset to "お名前".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace UI {
    /// <summary>
    /// 名前を作成
    /// </summary>
    public class UICreateNameController : UIController<UICreateNameView> {
        // プロパティ

        private PCharacter player;
        private GameSceneData gameData;
        /// <summary>
        /// This instance is shared with the view through the Model, so the view starts from this
        /// preset text.
        /// </summary>
        private ReactiveProperty<string> nameProperty = new ReactiveProperty<string>("お名前");

        public UICreateNameController() {
        }

        protected override IEnumerator Show() {
            gameData = GameSceneData.Instance;
            player = gameData.player;
            view.Show(new UICreateNameView.Model {
                onButtonCancelClicked = OnButtonCancelClicked,
                onButtonDecisionClicked = OnButtonDecisionClicked,
                onButtonSetupClicked = OnButtonSetupClicked,
                nameProperty = nameProperty
            });
            // The coroutine ends as soon as the view has its Model.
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
        }

        private void OnButtonSetupClicked() {
            Debug.Log("セットアップ");
        }

        void OnGUI () {
        }
    }
}
