/*
 * Supplies the colour purchase screen with a fixed table of machines and their colour options,
 * plus a reactive machine id that starts at 1. Show reads the shared game data, then gives the
 * view one Model. That Model holds the id property, the table, five button handlers and the
 * inspector-assigned callback. The tab, decision and return handlers only write a log line. OnGUI
 * draws two debug buttons that step the same id property down or up, so the view, which holds that
 * same property instance, is notified of each change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace UI {
    /// <summary>
    /// カラー購入画面
    /// </summary>
    public class UIBuyColorSelectController : UIController<UIBuyColorSelectView> {
        // プロパティ

        // コールバック受け取り
        public MonoBehaviour callback;
        private PCharacter player;
        private GameSceneData gameData;

        // machineIdProperty
        private ReactiveProperty<int> machineIdProperty;
        /// <summary>
        /// The outer list has eight machines. In each inner list, index 0 is a four-digit id string
        /// and index 1 is a name. Each later entry has seven pipe-separated fields: the first
        /// counts up from 1, and the fourth is that count times 10000000, so entry "3|…" carries
        /// 30000000. The last three fields are numbers from 0 to 255. Most machines have six such
        /// entries, giving inner lists of length 8, but the 0003 machine has one, giving length 3.
        /// </summary>
        private List<List<string>> machineList;

        /// <summary>
        /// Both fields are set here, so they already exist when Show builds the Model.
        /// </summary>
        public UIBuyColorSelectController() {
            // 機体ＩＤデフォルト設定
            this.machineIdProperty = new ReactiveProperty<int>(1);
            this.machineList = new List<List<string>>{
                new List<string> {
                    "0002","モグマシン",
                    "1|1|水色|10000000|0|218|228",
                    "2|0|紫色|20000000|154|119|199",
                    "3|1|赤色|30000000|244|0|0",
                    "4|0|橙色|40000000|170|102|45",
                    "5|1|黒色|50000000|34|34|34",
                    "6|0|白色|60000000|236|234|231",
                },
                new List<string> {
                    "0007","ローラーバトラー",
                    "1|0|水色|10000000|0|218|228",
                    "2|1|桃色|20000000|245|160|180",
                    "3|0|黄色|30000000|255|202|69",
                    "4|1|緑色|40000000|65|231|34",
                    "5|0|黒色|50000000|34|34|34",
                    "6|1|白色|60000000|236|234|231",
                },
                new List<string> {
                    "0003","ウッディーワンダー",
                    "1|1|白色|10000000|236|234|231",
                },
                new List<string> {
                    "0006","タコ足",
                    "1|0|水色|10000000|0|218|228",
                    "2|1|紫色|20000000|154|119|199",
                    "3|1|黄色|30000000|255|202|69",
                    "4|0|緑色|40000000|65|231|34",
                    "5|1|赤色|50000000|244|0|0",
                    "6|0|白色|60000000|236|234|231",
                },
                new List<string> {
                    "0001","ツインドリルスター",
                    "1|1|水色|10000000|0|218|228",
                    "2|0|紫色|20000000|154|119|199",
                    "3|0|黄色|30000000|255|202|69",
                    "4|1|緑色|40000000|65|231|34",
                    "5|0|黒色|50000000|34|34|34",
                    "6|1|白色|60000000|236|234|231",
                },
                new List<string> {
                    "0004","コングバトラー",
                    "1|0|水色|10000000|0|218|228",
                    "2|1|青色|20000000|134|176|223",
                    "3|1|黄色|30000000|255|202|69",
                    "4|0|緑色|40000000|65|231|34",
                    "5|1|黒色|50000000|34|34|34",
                    "6|0|桃色|60000000|245|160|180",
                },
                new List<string> {
                    "0005","シングルドリラー",
                    "1|1|青色|10000000|134|176|223",
                    "2|0|桃色|20000000|245|160|180",
                    "3|0|橙色|30000000|170|102|45",
                    "4|1|緑色|40000000|65|231|34",
                    "5|0|黒色|50000000|34|34|34",
                    "6|1|白色|60000000|236|234|231",
                },
                new List<string> {
                    "0008","シェルボール",
                    "1|0|青色|10000000|134|176|223",
                    "2|1|紫色|20000000|154|119|199",
                    "3|1|黄色|30000000|255|202|69",
                    "4|0|橙色|40000000|170|102|45",
                    "5|1|黒色|50000000|34|34|34",
                    "6|0|白色|60000000|236|234|231",
                },
            };
        }

        protected override IEnumerator Show() {
            // The singleton is read at display time rather than in the constructor, and player is
            // then taken from it, so a null Instance throws before the view is shown.
            gameData = GameSceneData.Instance;
            player = gameData.player;
            view.Show(new UIBuyColorSelectView.Model {
                machineIdProperty = machineIdProperty,
                machineList = machineList,
                onButtonTabColorClicked = OnButtonTabColorClicked,
                onButtonTabMachineClicked = OnButtonTabMachineClicked,
                onButtonTabRubyClicked = OnButtonTabRubyClicked,
                onButtonDecisionClicked = OnButtonDecisionClicked,
                onButtonReturnClicked = OnButtonReturnClicked,
                callback = callback,
            });
            // Nothing is awaited, so the coroutine ends right after the view is populated.
            yield break;
        }

        /// <summary>
        /// カラー
        /// </summary>
        private void OnButtonTabColorClicked() {
            // Tab handlers only log; no screen change is made anywhere in this class.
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

        /// <summary>
        /// These are debug controls drawn with Unity's immediate-mode GUI. Both buttons share the
        /// label "en bar test", so on screen they differ only by position: the first lowers the id
        /// and the second raises it.
        /// </summary>
        void OnGUI() {
            if (GUILayout.Button("en bar test")) {
                // The lower bound is 0: from 1, one press gives 0 and a second press leaves it at
                // 0.
                if (machineIdProperty.Value > 0) machineIdProperty.Value--;
                // Logs the value after the press, including when the bound blocked the change.
                Debug.Log(machineIdProperty.Value);
            }
            if (GUILayout.Button("en bar test")) {
                // The upper bound is 6: from 5, a press gives 6, and further presses keep it at 6.
                if (machineIdProperty.Value < 6)
                    machineIdProperty.Value++;
                Debug.Log(machineIdProperty.Value);
            }
        }
    }
}
