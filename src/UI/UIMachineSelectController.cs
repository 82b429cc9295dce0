/*
 * Backs the machine select screen. The constructor builds a fixed table of eight machines. Show
 * reads the shared game data and gives the view a Model with that table, the stage-tab, start and
 * return handlers, and the callback. Each handler only writes a log line, and OnGUI draws nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UI;

namespace UI {
    /// <summary>
    /// マシン選択コントローラー
    /// </summary>
    public class UIMachineSelectController : UIController<UIMachineSelectView> {
        // プロパティ

        // コールバック受け取り
        public MonoBehaviour callback;
        private PCharacter player;
        private GameSceneData gameData;
        /// <summary>
        /// Each row has nine strings: a four-digit id, six values each from 1 to 3, a name, and a
        /// gear label (AT, 3速ギア or 5速ギア); for example, the 0006 row reads 3,1,3,1,3,1. These rows
        /// equal the first nine columns of UIBuyMachineSelectController's table, so the two copies
        /// only stay equal if they are edited together.
        /// </summary>
        private List<List<string>> MachineList;

        public UIMachineSelectController() {
            this.MachineList = new List<List<string>> {
                new List<string> {
                    "0002","1","3","2","1","3","1","モグマシン","AT",
                },
                new List<string> {
                    "0007","1","1","1","3","1","3","ローラーバトラー","3速ギア",
                },
                new List<string> {
                    "0003","2","2","1","2","2","2","ウッディーワンダー","AT",
                },
                new List<string> {
                    "0006","3","1","3","1","3","1","タコ足","5速ギア",
                },
                new List<string> {
                    "0001","3","1","1","3","1","2","ツインドリルスター","5速ギア",
                },
                new List<string> {
                    "0004","2","1","1","3","2","2","コングバトラー","AT",
                },
                new List<string> {
                    "0005","2","2","2","2","2","1","シングルドリラー","3速ギア",
                },
                new List<string> {
                    "0008","1","3","3","1","3","1","シェルボール","3速ギア",
                },
            };
        }

        protected override IEnumerator Show() {
            gameData = GameSceneData.Instance;
            player = gameData.player;
            // The view receives the list itself, not a copy.
            view.Show(new UIMachineSelectView.Model {
                MachineList = MachineList,
                onButtonTabStageClicked = OnButtonTabStageClicked,
                onButtonStartClicked = OnButtonStartClicked,
                onButtonReturnClicked = OnButtonReturnClicked,
                callback = callback,
            });
            yield break;
        }

        /// <summary>
        /// ステージ
        /// </summary>
        private void OnButtonTabStageClicked() {
            Debug.Log("ステージ");
        }

        /// <summary>
        /// スタートボタン
        /// </summary>
        private void OnButtonStartClicked() {
            Debug.Log("スタート");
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
