/*
 * Runs the pit-stop screen. On show it copies the player's HP into a display property, calls
 * HPRecover, locks the player and gives the view reactive properties, Mog messages and button
 * handlers. Hide clears the messages and unlocks the player. The exit button pops this screen and
 * releases UIHandler's "pit" lock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace UI
{
    public class UIPitinController : UIController<UIPitinView>
    {
        PCharacter player;
        GameSceneData gameData;

        /// <summary>Mogからのメッセージ</summary>
        List<string> mogMsgList;

        /// <summary>表示用Player耐久値</summary>
        ReactiveProperty<float> nowEnProperty2 = new ReactiveProperty<float>();

        protected override IEnumerator Show()
        {
            gameData = GameSceneData.Instance;
            player   = gameData.player;

            mogMsgList = new List<string>
            {
                "おつかれさまぁ～\nマシンと一緒に一息いれましょう～"
                , "エネルギーを充電中だよ、\nちょっとまってねぇ～"
                , "よしっ、充電完了～♪\nがんばっていってらっしゃ～い！"
            };

            // プレイヤーの回復＝＝＝＝＝＝＝＝＝

            // UI表示用のプロパティに最新を反映
            nowEnProperty2.Value = player.currentHPProperty.Value;

            // Runs after the copy above, so nowEnProperty2 keeps the HP from before this call
            // while the player's own HP property is free to change.
            player.HPRecover(1);

            // Set here and cleared only in Hide, so the player stays locked for as long as the pit
            // screen is open.
            player.isLock = true;


            // ピット表示＝＝＝＝＝＝＝＝＝＝＝＝＝
            view.Show(new UIPitinView.Model
            {
                // 表示用プロパティ
                nowEnProperty       = nowEnProperty2                // HP
                , nowQuickProperty  = player.currentDashDurrationProperty   // HI
                , nowCoinProperty   = gameData.coinProperty
                , nowLimitTimeProperty = new ReactiveProperty<int>(5)
                , enMaxProperty     = player.maxHPProperty
                , quickMax          = MySetting.MaxDashDuration
                , recoveryTime      = MySetting.PitInRecoveryTime
                , mogMsgList        = mogMsgList
                
                // ボタンイベント
                , onButtonSetupClicked  = OnButtonSetupClicked
                , onButtonExitClicked   = OnButtonExitClicked
                
                // 入手済みのアイテム情報
                ,itemCountProerty = gameData.itemCountProperty
                ,itemIds          = gameData.itemList
            });

            yield break;
        }

        // 画面を閉じる時の処理
        protected override void Hide()
        {
            // ウィンドウの非表示
            base.Hide();

            // The list is rebuilt on every Show, so clearing it here loses nothing for the next
            // visit.
            SafeExtention.SafeClear( mogMsgList );

            player.isLock = false;
        }

        // ボタンクリック時の動作

        void OnButtonSetupClicked (  )
        {
            Debug.Log( "SETUP" );
        }
        void OnButtonExitClicked (  )
        {
            Debug.Log( "EXIT" );

            // Closes this screen first, then releases the "pit" lock.
            UIHandler.Pop();

            UIHandler.UnLock("pit");
        }
        
        void OnGUI()
        {
            
        }
    }
}
