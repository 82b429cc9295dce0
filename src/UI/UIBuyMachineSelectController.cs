/*
 * Supplies the machine purchase screen with a fixed table of eight machines. Show reads the shared
 * game data and gives the view a Model with the table, five button handlers and the callback.
 * Every handler only writes a log line, and OnGUI draws nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace UI {
    /// <summary>
    /// マシン購入コントローラー
    /// </summary>
    public class UIBuyMachineSelectController : UIController<UIBuyMachineSelectView> {
        // プロパティ

        // コールバック受け取り
        public MonoBehaviour callback;
        private PCharacter player;
        private GameSceneData gameData;
        /// <summary>
        /// Each row holds eleven strings: a four-digit id, six values each between 1 and 3, a name,
        /// a gear label, a value from 0 to 2, and a number that grows by 1000000 per row (row 0 has
        /// 1000000 and row 7 has 8000000). The first nine columns equal the rows in
        /// UIMachineSelectController. The ids come in the same order as in
        /// UIBuyColorSelectController.
        /// </summary>
        private List<List<string>> MachineList;

        public UIBuyMachineSelectController() {
            this.MachineList = new List<List<string>> {
                new List<string> {
                    "0002","1","3","2","1","3","1","モグマシン","AT","0","1000000",
                },
                new List<string> {
                    "0007","1","1","1","3","1","3","ローラーバトラー","3速ギア","0","2000000",
                },
                new List<string> {
                    "0003","2","2","1","2","2","2","ウッディーワンダー","AT","1","3000000",
                },
                new List<string> {
                    "0006","3","1","3","1","3","1","タコ足","5速ギア","2","4000000",
                },
                new List<string> {
                    "0001","3","1","1","3","1","2","ツインドリルスター","5速ギア","2","5000000",
                },
                new List<string> {
                    "0004","2","1","1","3","2","2","コングバトラー","AT","1","6000000",
                },
                new List<string> {
                    "0005","2","2","2","2","2","1","シングルドリラー","3速ギア","0","7000000",
                },
                new List<string> {
                    "0008","1","3","3","1","3","1","シェルボール","3速ギア","1","8000000",
                },
            };
        }

        protected override IEnumerator Show() {
            // GameSceneData.Instance is read on every Show, so player reflects the scene data
            // current at display time.
            gameData = GameSceneData.Instance;
            player = gameData.player;
            view.Show(new UIBuyMachineSelectView.Model {
                MachineList = MachineList,
                onButtonTabColorClicked = OnButtonTabColorClicked,
                onButtonTabMachineClicked = OnButtonTabMachineClicked,
                onButtonTabRubyClicked = OnButtonTabRubyClicked,
                onButtonDecisionClicked = OnButtonDecisionClicked,
                onButtonReturnClicked = OnButtonReturnClicked,
                callback = callback,
            });
            yield break;
        }

        /// <summary>
        /// カラー
        /// </summary>
        private void OnButtonTabColorClicked() {
            // The tab buttons here only log; no screen change is made from this class.
            Debug.Log("カラー購入");
        }

        /// <summary>
        /// マシン
        /// </summary>
        private void OnButtonTabMachineClicked() {
            Debug.Log("マシン購入");
        }

        /// <summary>
        /// ルビー
        /// </summary>
        private void OnButtonTabRubyClicked() {
            Debug.Log("ルビー購入");
        }

        /// <summary>
        /// 決定ボタン
        /// </summary>
        private void OnButtonDecisionClicked() {
            Debug.Log("決定");
        }

        /// <summary>
        /// 戻る
        /// </summary>
        private void OnButtonReturnClicked() {
            Debug.Log("戻る");
        }

        void OnGUI () {
        }
    }
}
