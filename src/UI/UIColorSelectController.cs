/*
 * Backs the colour select screen with a fixed table of eight colour rows. It passes the table to
 * the view together with decision, home and setup handlers, each of which only logs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

namespace UI {
	public class UIColorSelectController : UIController<UIColorSelectView> {

		// プロパティ
		private PCharacter player;
		private GameSceneData gameData;
		// 色リストデータ
        List<List<int>> colorListData;

        public UIColorSelectController() {
            // Each row holds six ints: a 0/1 flag, three values from 0 to 255, a constant 255, and
            // a last value that ranges from 100 to 300000 in no sorted order.
            colorListData = new List<List<int>> {
                new List<int> { 0,  112, 101, 095, 255, 100  },
                new List<int> { 0,  245, 192, 022, 255, 2000 },
                new List<int> { 1,  140, 187, 160, 255, 15000 },
                new List<int> { 0,  143, 122, 143, 255, 30000 },
                new List<int> { 1,  218, 063, 052, 255, 5000 },
                new List<int> { 1,  054, 049, 043, 255, 200 },
                new List<int> { 0,  253, 230, 217, 255, 300000 },
                new List<int> { 1,  111, 111, 111, 255, 1253 },
            };
        }

        /// <summary>
        /// Unlike the sibling controllers, this Show does not read GameSceneData, so player and
        /// gameData stay unassigned here.
        /// </summary>
        protected override IEnumerator Show() {
			view.Show(new UIColorSelectView.Model {
                colorListData = colorListData,
                onButtonDecisionClicked = OnButtonDecisionClicked,
                onButtonHomeClicked = OnButtonHomeClicked,
                onButtonSetupClicked = OnButtonSetupClicked
            });
            yield break;
		}

        /// <summary>
        /// 決定ボタン
        /// </summary>
        private void OnButtonDecisionClicked() {
            Debug.Log("決定");
        }

        /// <summary>
        /// ホームボタン
        /// </summary>
        private void OnButtonHomeClicked() {
            Debug.Log("ホーム");
        }

        private void OnButtonSetupClicked() {
            Debug.Log("セットアップ");
        }

        void OnGUI () {
        }
    }
}
