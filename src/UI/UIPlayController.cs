/*
 * Drives the in-race HUD. Show waits until the scene data holds a player, then binds the view to
 * the player's and the game's reactive properties. Item button presses are sent to the matching
 * player action, and the item is removed from the scene data only when that action returns true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;


namespace UI
{
    /// <summary>プレイ画面コントローラー司令塔</summary>
    public class UIPlayController : UIController<UIPlayView>
    {
        PCharacter player;
        GameSceneData gameData;
        /// <summary>
        /// Holds the result of the most recent item action and is read only right after it is set.
        /// </summary>
        bool cacheRtn;

        protected override IEnumerator Show()
        {
            gameData = GameSceneData.Instance;
            // This first read may be null. The loop below reads gameData.player again each frame
            // until one exists, so view.Show is never reached with a null player.
            player = gameData.player;

            while( (player = gameData.player) == null ) yield return null;

            view.Show(new UIPlayView.Model
            {

                // 表示用プロパティ
                nowEnProperty           = player.currentHPProperty              // HP
                ,nowQuickProperty       = player.currentDashDurrationProperty   // HI
                ,enMaxProperty          = player.maxHPProperty
                ,nowTakoProperty        = player.currentSpeedProperty           // Speed
                ,takoMaxProperty        = player.maxSpeedProperty
                ,nowCoinProperty        = gameData.coinProperty                 // コイン
                ,nowTimeProperty        = gameData.gameTimeProperty             // ゲーム時間
                ,nowMgmProperty         = player.mgmProperty
                ,quickMax               = MySetting.MaxDashDuration             // ダッシュ最大
                
                // ボタンイベント
                ,onButtonItemClicked    = OnButtonItemClicked
                
                // 入手済みのアイテム情報
                ,itemCountProerty       = gameData.itemCountProperty
                ,itemIds                = gameData.itemList
                
                
                // Gearの表示用プロパティ
                ,nowGearProperty        = player.nowGearProperty                
                ,nowGearTypeProperty    = player.gearTypeProperty               // 車種
                
                // マップマーカー用
                ,mghSpeedMax            = player.sunaMaxSpeed                   // Speed表示最大値
                ,stratumProperty        = player.nowTerrainProperty             // 地層
                ,goalPositionX          = gameData.goalPositionX                // ゴール位置
                ,nowTakometerProperty   = player.tacoMeterNormalizedProperty
            });
            
            
            yield break;
        }

        void OnGUI()
        {

        }

        /// <summary>
        /// Only id is used, matched against eRaceItem values; the second argument is ignored.
        /// </summary>
        void OnButtonItemClicked( int id, int unused )
        {
            switch( id )
            {
            case (int)eRaceItem.missile: cacheRtn = player.Shoot();       break;
            case (int)eRaceItem.dash: cacheRtn = player.Dash( MySetting.MaxDashDuration );  break;
            case (int)eRaceItem.net: cacheRtn = player.UseNet();       break;
            case (int)eRaceItem.giant: cacheRtn = player.Giant();       break;
            // Ids that match no case return before RemoveItem, so no item is consumed.
            default: return;
            }

            // The item is used up only on success. For example, if Shoot returns false, the
            // missile stays in gameData.
            if( cacheRtn ) gameData.RemoveItem( id );
        }
    }
}
