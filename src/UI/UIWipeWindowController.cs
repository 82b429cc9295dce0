/*
 * Shows a wipe window that follows the player's launched missile or the position of a net it
 * enters. While the controller is enabled it listens to two player events. On each event, if no
 * window is active, it points the view, starts a timeout that hides the window at once, sets the
 * object's onReset to hide it after a delay, and shows the view at frame end. Disabling
 * unsubscribes, stops coroutines and cancels the timeout.
 */
using System;
using System.Collections;
using UnityEngine;
using UniRx;

namespace UI
{
    /// <summary>
    /// ワイプ窓表示制御
    /// </summary>
    public class UIWipeWindowController : UIController<UIWipeWindowView>
    {
        private IDisposable timeoutDisposable;
        private GameSceneData gameData;
        private EntityCharacter cacheEntityCharacter;

        /// <summary>
        /// Runs from OnEnable after Awake has set gameData; the unsubscribe in Hide pairs with it,
        /// so each enable adds exactly one handler per event.
        /// </summary>
        protected override IEnumerator Show()
        {
            //マシン発射イベントとマシン巣に入るイベントを登録
            this.gameData.player.onShootForWipeWindow += this.OnShoot;
            this.gameData.player.onUseNetForWipeWindow += this.OnNet;
            yield break;
        }

        protected override void Hide()
        {
            base.Hide();
            //マシン発射イベントとマシン巣に入るイベントを削除
            this.gameData.player.onShootForWipeWindow -= this.OnShoot;
            this.gameData.player.onUseNetForWipeWindow -= this.OnNet;
            this.StopAllCoroutines();

            this.timeoutDisposable.SafeDispose();
        }

        //==============================================================================
        // 以下イベント
        //==============================================================================

        /// <summary>
        /// マシン巣に入ったとき
        /// </summary>
        /// <param name="net"></param>
        private void OnNet(Net net)
        {
            //表示中だったら次の
            if (view.isActive)
            {
                // While a window is showing, a new event is ignored and gets no timeout or
                // onReset.
                return;
            }

            // Whichever comes first ends the window: the timeout hides it at once and clears
            // onReset so a later reset cannot hide it again, while the reset hides it after 5 s
            // and OnHide cancels the timeout.
            this.view.SetCameraPosition(net.transform.position);
            this.timeoutDisposable = Observable.Timer(TimeSpan.FromSeconds(MySetting.WipeWindowTimeOut)).Subscribe(_ =>
            {
                net.onReset = null;
                this.OnHide(0.0f); // 消さずに残っていたら数忙しく消す
            });
            net.onReset = () => this.OnHide(5.0f); // 通常は発射キャラなので5秒表示
            StartCoroutine(ShowCoroutine());
        }

        /// <summary>
        /// マシン発射時
        /// </summary>
        /// <param name="missile"></param>
        private void OnShoot(EntityMissile missile)
        {
            //表示中だったら次の
            if (view.isActive)
            {
                return;
            }
            // Same flow as OnNet, but the view tracks the missile's Rigidbody2D, and a reset hides
            // it after MySetting.SecondsWipeWindowHideAfter.
            this.view.SetTarget(missile.GetComponent<Rigidbody2D>());

            this.timeoutDisposable = Observable.Timer(TimeSpan.FromSeconds(MySetting.WipeWindowTimeOut)).Subscribe(_ =>
            {
                missile.onReset = null;
                this.OnHide(0.0f); // 消さずに残っていたら数忙しく消す
            });
            missile.onReset = () => this.OnHide(MySetting.SecondsWipeWindowHideAfter); // 機体発射なので2秒
            StartCoroutine(ShowCoroutine());
        }

        /// <summary>
        /// 消す（バランサー、ネットから通知あり）
        /// </summary>
        /// <param name="wait"></param>
        private void OnHide(float wait)
        {
            // Unity's overloaded == treats a destroyed controller as null, so a callback that
            // arrives after destruction does nothing instead of starting a coroutine.
            if (this == null)
            {
                return;
            }

            this.timeoutDisposable.SafeDispose();

            StartCoroutine(HideCoroutine(wait));
        }

        //==============================================================================
        // 以下コルーチン
        //==============================================================================
        IEnumerator ShowCoroutine()
        {
            yield return new WaitForEndOfFrame(); //補正してからのほうが自然
            this.view.Show();
            yield break;
        }

        IEnumerator HideCoroutine(float wait)
        {
            yield return new WaitForSeconds(wait);
            this.view.Hide();
            yield break;
        }

        //==============================================================================
        // 以下private関数
        //==============================================================================
        protected override void Awake()
        {
            base.Awake();
            gameData = GameSceneData.Instance;
        }
    }
}
