/*
 * Drives the ruby purchase screen with two reactive integers: a ruby value starting at 5, and the
 * selected currency, where 0 means ruby and 1 means coin. Show gives the view one Model with both
 * properties, seven handlers and the callback. The ruby and coin handlers are the only ones that
 * change state, by writing the selection; the rest only log.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;

namespace UI {
    /// <summary>
    /// ルビー購入コントローラー
    /// </summary>
    public class UIBuyRubyController : UIController<UIBuyRubyView> {
        // プロパティ

        // コールバック受け取り
        public MonoBehaviour callback;
        private PCharacter player;
        private GameSceneData gameData;
        // 今のルビー（払い込み前）
        private ReactiveProperty<int> getRubyNowProperty = new ReactiveProperty<int>(5);
        // 選択中（Ruby/Coin）
        private ReactiveProperty<int> selectNowProperty = new ReactiveProperty<int>(0);

        public UIBuyRubyController() {
        }

        /// <summary>
        /// Both properties are initialised with their fields, so a second Show gives the view the
        /// same instances with whatever values they already hold.
        /// </summary>
        protected override IEnumerator Show() {
            gameData = GameSceneData.Instance;
            player = gameData.player;

            view.Show(new UIBuyRubyView.Model {
                getRubyNowProperty = getRubyNowProperty,
                selectNowProperty = selectNowProperty,
                onButtonTabColorClicked = OnButtonTabColorClicked,
                onButtonTabMachineClicked = OnButtonTabMachineClicked,
                onButtonTabRubyClicked = OnButtonTabRubyClicked,
                onButtonDecisionClicked = OnButtonDecisionClicked,
                onButtonReturnClicked = OnButtonReturnClicked,
                onButtonRubyClicked = OnButtonRubyClicked,
                onButtonCoinClicked = OnButtonCoinClicked,
                callback = callback,
            });
            yield break;
        }

        /// <summary>
        /// カラー
        /// </summary>
        private void OnButtonTabColorClicked() {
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

        private void OnButtonRubyClicked() {
            // Writing the shared property notifies the view. UniRx skips equal values, so pressing
            // Ruby while the selection is already 0 sends no new notification.
            selectNowProperty.Value = 0;
            Debug.Log(selectNowProperty.Value + "******ルビー選択");
        }

        private void OnButtonCoinClicked() {
            // This mirrors the ruby handler: 1 marks coin, and the log prints the new value first,
            // as in "1******コイン選択".
            selectNowProperty.Value = 1;
            Debug.Log(selectNowProperty.Value + "******コイン選択");
        }
        void OnGUI () {
        }
    }
}
