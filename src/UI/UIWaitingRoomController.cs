/*
 * Runs the waiting-room screen. The constructor builds a countdown property that starts at 60 and
 * an eight-slot machine table. Show hands both to the view. The public setters change the
 * countdown or a slot, and each slot change sends the whole table to view.UpdateShow. The buttons
 * only log.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace UI
{
    public class UIWaitingRoomController : UIController<UIWaitingRoomView>
    {
        PCharacter player;
        GameSceneData gameData;

        ReactiveProperty<float> waitTimeProperty;
        List<List<string>>      MachineList;

        public UIWaitingRoomController()
        {
            // Starts at 60; SetCountdownTime overwrites it, and the view follows through the
            // reactive property.
            waitTimeProperty = new ReactiveProperty<float>(60);

            // Slot index is the player number. Within a slot, entry 1 is an occupied flag of "1"
            // or "0" and entry 2 is the name; entry 0 is never changed here.
            MachineList = new List<List<string>>()
            {
                new List<string> { "0", "0", string.Empty }
                ,new List<string> { "0", "0", string.Empty }
                ,new List<string> { "0", "0", string.Empty }
                ,new List<string> { "0", "0", string.Empty }
                ,new List<string> { "0", "0", string.Empty }
                ,new List<string> { "0", "0", string.Empty }
                ,new List<string> { "0", "0", string.Empty }
                ,new List<string> { "0", "0", string.Empty }
            };
        }

        protected override IEnumerator Show()
        {
            gameData = GameSceneData.Instance;
            player   = gameData.player;

            view.Show(new UIWaitingRoomView.Model
            {
                waitTimeProperty            = waitTimeProperty
                ,MachineList                = MachineList
                ,onButtonReturnClicked      = OnButtonReturnClicked
                ,onButtonStartClicked       = OnButtonStartClicked
            });

            yield break;
        }

        // 待ち時間セット
        public void SetCountdownTime( float inTime )
        {
            waitTimeProperty.Value = inTime;
        }
        
        // マシン上に名前をセット
        public void SetPlayerName( int i_PlayerNo, string i_Name )
        {
            // i_PlayerNo must be 0 to 7, or indexing throws. For example, SetPlayerName(2, "A")
            // turns slot 2 into {"0", "1", "A"}.
            MachineList[ i_PlayerNo ][ 1 ] = "1";
            MachineList[ i_PlayerNo ][ 2 ] = i_Name;
            view.UpdateShow( MachineList );
        }
        
        // マシン上の名前を削除
        public void RemovePlayerName( int i_PlayerNo )
        {
            // Returns the slot to the same empty state the constructor created.
            MachineList[ i_PlayerNo ][ 1 ] = "0";
            MachineList[ i_PlayerNo ][ 2 ] = string.Empty;
            view.UpdateShow( MachineList );
        }

        void OnButtonReturnClicked()
        {
            Debug.Log( "戻る" );
        }
        void OnButtonStartClicked()
        {
            Debug.Log( "スタート" );
        }
        void OnGUI()
        {

        }
    }
}
