/*
 * Provides an IMGUI lobby where the user picks machine 1 to 8, sees its preview character, plays
 * offline, or creates or joins a network room. The isLock flag is the shared guard: every action
 * sets it on start. The spawned GameEntryCharacter clears it through the static onAdded callback,
 * and a failed room attempt clears it as well. Show runs on every enable, registers that callback
 * and spawns the first preview. OnDisable removes the callback.
 */
using System;
using UniRx;
using UnityEngine;


namespace UI
{
    public class UISingleUserDataController : MonoBehaviour
    {
        /// <summary>入室したときのコールバック</summary>
        public Action<bool> onJoined;

        /// <summary>オフラインモードになったときのコールバック</summary>
        public Action onForceDisconnected4OfflineMode;

        [SerializeField]
        UIUserDataView uiUserDataView;

        GlobalData globalData;
        float buttonWidth;
        float buttonHeight;
        /// <summary>
        /// Default room name shown in the text field and replaced by whatever the user types there.
        /// </summary>
        string cacheRoomName = "サンプルスタジオテスト";
        GameEntryCharacter entryCharaPrefab;
        /// <summary>
        /// The previous preview character; it is destroyed when a newer one reports in, so old
        /// previews do not pile up.
        /// </summary>
        GameEntryCharacter lastGameEntryCharacter;
        bool isLock;
        NetworkService networkService;
        GameEntryCharacter cacheEntryChara;

        void Show()
        {
            // Assigning the static callback replaces any handler registered before it, so only the
            // last enabled instance gets the notification.
            GameEntryCharacter.onAdded = (chara)=>
            {
                // A new preview has arrived, so input that was locked while it spawned is allowed
                // again.
                isLock = false;
                Debug.Log(chara.machineId+", "+isLock);

                uiUserDataView.Show(
                    GlobalData.Instance.PlayerName
                    ,chara.characterModel
                    ,chara.renderTexture
                );

                if(lastGameEntryCharacter != null)
                {
                    Destroy(lastGameEntryCharacter.gameObject);
                }

                lastGameEntryCharacter = chara;
            };

            entryCharaPrefab = ResourcesWrapper.Load<GameEntryCharacter>(
                "Prefabs/Machines/GameEntryCharacter"
            );

            // Locked before spawning; stays set until the new character fires onAdded.
            isLock = true;

            cacheEntryChara = 
                Instantiate(
                    entryCharaPrefab
                    ,Vector3.zero
                    ,Quaternion.identity
                );

            cacheEntryChara.gameObject.SetActive(true);
        }

        void OnEnable()
        {
            Show();
        }

        void OnDisable()
        {
            GameEntryCharacter.onAdded = null;
        }

        void OnUserChanged( int machineid )
        {
            Debug.Log( $"{isLock}, {machineid}, {globalData.machineId}");
            Debug.Log( "OnUserChanged " + isLock );

            //　2 重タップガード
            if(machineid == globalData.machineId) return;

            // Ignores taps while an earlier preview is still spawning.
            if(isLock) return;

            isLock = true;

            // Stored before the new preview is spawned, and later taps compare against it in the
            // same-machine check above.
            globalData.machineId = machineid;

            cacheEntryChara = 
                Instantiate(
                    entryCharaPrefab
                    ,Vector3.zero
                    ,Quaternion.identity
                );

            cacheEntryChara.gameObject.SetActive(true);
        }

        /// <summary>オフラインプレイ</summary>
        void OnOfflineModeClicked()
        {
            if(isLock) return;

            isLock = true;
            globalData.isOfflineSinglePlayMode = true;

            // isLock stays set on this path; this class clears it only in the onAdded handler.
            networkService.Disconnect( onForceDisconnected4OfflineMode );
        }

        void OnCreateRoomClicked( string roomName )
        {
            if(isLock) return;

            isLock = true;
            globalData.isOfflineSinglePlayMode = false;
            networkService.CreateRoom(
                roomName
                ,string.Empty
                ,(success)=>
                {
                    // A failure clears the lock so the user can try again. A success keeps the
                    // buttons locked after joining.
                    isLock = success;

                    //　入室完了
                    onJoined.Call(success);
                }
            );
        }

        void OnEnterRoomClicked( string roomName )
        {
            if(isLock) return;

            isLock = true;
            globalData.isOfflineSinglePlayMode = false;
            networkService.JoinRoom(
                roomName
                ,(success)=>
                {
                    // Same rule as for room creation: only a failed join unlocks the buttons.
                    isLock = success;

                    //　入室完了
                    onJoined.Call(success);
                }
            );
        }

        protected void Awake()
        {
            globalData = GlobalData.Instance;
            // Sizes are taken once from the screen size at Awake. On 1920x1080 they give 192x108,
            // and the machine buttons are half that width, 96.
            buttonWidth = Screen.width / 10f;
            buttonHeight = Screen.height / 10f;
            networkService = NetworkService.Instance;
        }

        void OnGUI()
        {
            // GUI.skin is the shared IMGUI skin, so these font sizes affect all controls drawn
            // with it, not just this screen.
            var style = GUI.skin.label;
            var fontSize = 50;

            GUI.skin.textField.fontSize = fontSize;
            GUI.skin.button.fontSize = fontSize;
            GUI.skin.box.fontSize = fontSize;
            style.fontSize = fontSize;



            using(new GUILayout.HorizontalScope())
            {
                // Button labels 1 to 8 are passed directly as the machine id.
                for( int i = 1 ; i <= 8 ; i++ )
                {
                    if(GUILayout.Button(i.ToString(), GUILayout.Width(buttonWidth*.5f), GUILayout.Height(buttonHeight)))
                    {
                        OnUserChanged(i);
                    }
                }
                GUILayout.Label("Player : "+globalData.machineId);
            }



            GUILayout.Label("Total Coin : "+globalData.totalCoin);

            if(GUILayout.Button("Offline Play", GUILayout.Width(Screen.width*.5f)))
            {
                OnOfflineModeClicked();
            }

            if(NetworkService.isConnect)
            {
                // 自分が部屋の外にいる場合は部屋への入室操作可能
                var rooms = MonobitEngine.MonobitNetwork.GetRoomData();
                foreach(var r in rooms)
                {
                    // Closed rooms are shown as plain labels and cannot be joined.
                    if(!r.open)
                    {
                        GUILayout.Label(r.name + " is on playing");
                        continue;
                    }

                    // A maxPlayers of 0 is shown as "-", for example "Enter Room : abc(2/-)".
                    if(GUILayout.Button(
                        "Enter Room : "+r.name+"("+r.playerCount+"/"+(r.maxPlayers == 0?"-":r.maxPlayers.ToString())+")"))
                    {
                        OnEnterRoomClicked(r.name);
                    }
                }

                // The room list appears whenever the client is connected, but room creation is
                // offered only while it is outside a room.
                if(!NetworkService.isInRoom)
                {
                    cacheRoomName = 
                        GUILayout.TextField(
                            cacheRoomName,
                            GUILayout.Width(Screen.width*.5f),
                            GUILayout.Height(buttonHeight)
                        );

                    if(GUILayout.Button("Create Room as a Host"
                            ,GUILayout.Width(Screen.width*.5f)))
                    {
                        OnCreateRoomClicked(cacheRoomName);
                    }
                }
            }
        }
    }
}
