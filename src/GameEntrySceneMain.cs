/*
 * Runs the room lobby scene. Start registers static callbacks on GameEntryCharacter, so each
 * networked entry character that appears is placed in a row under this object and added to the
 * multi-user panel, and then spawns the local player's own character over the network. Each frame,
 * Update goes back to the Select scene once the connection or room is lost, or on to the Game
 * scene once the room is closed. OnGUI offers Leave Room and, for the host only, Game Start. Game
 * Start just closes the room and lets Update do the scene change.
 */
using MonobitEngine;
using UnityEngine;

public class GameEntrySceneMain : UnityEngine.MonoBehaviour
{
    private UI.UIMultiUserDataViewManager multiUserDataManager = null;
    private readonly Vector3 RenderModelPositionOffset = new Vector3(20, 0, 0);
    private NetworkService networkService;
    private GameObject selfEntryCharacterObject;
    /// <summary>
    /// Set by either OnGUI button and never cleared, so after the first press both buttons ignore
    /// further presses for the rest of the scene.
    /// </summary>
    private bool isLock = false;
    private GameEntryCharacter cacheGameEntryCharacter;

    private void Awake()
    {
        networkService = SceneSingletonMonobitBehaviour<NetworkService>.Instance;
    }

    private void Start()
    {
        this.multiUserDataManager = UIHandler.Push<UI.UIMultiUserDataViewManager>(eUI.menu_multi_userdata);
        if (NetworkService.isConnect == true && NetworkService.isInRoom == true)
        {
           
            this.multiUserDataManager.roomName.text = MonobitNetwork.room.name;
          
        }
        // Static callbacks that outlive this scene object, which is why OnDestroy clears them.
        GameEntryCharacter.onAdded = (chara) =>
        {
            Debug.LogWarning("onadded" + chara.monobitView.viewID);
            // The position is read before re-parenting, so the last child is the previously added
            // character: the first lands at (0,0,0), the next at (20,0,0), the third at (40,0,0),
            // as long as none has moved.
            chara.transform.position = this.transform.childCount == 0 ? Vector3.zero : this.transform.GetChild(this.transform.childCount - 1).position + RenderModelPositionOffset;
            chara.transform.parent = this.transform;
            chara.transform.SetAsLastSibling();

            if (this.multiUserDataManager != null)
            {
                this.multiUserDataManager.AddUserInfo(chara.gameObject, chara.characterModel, chara.name, chara.renderTexture);
            }
        };
        GameEntryCharacter.onRemoved = (chara) =>
        {
            Debug.LogWarning("onRemoved" + chara.monobitView.viewID);
            // 退出時に画面から削除
            if (this.multiUserDataManager != null)
            {
                this.multiUserDataManager.RemoveUserInfo(chara.gameObject);
            }
        };

        // The machine id and player name travel as instantiation data, so every client builds the
        // same character.
        object[] param = new object[] { GlobalData.Instance.machineId, GlobalData.Instance.PlayerName };
        selfEntryCharacterObject = MonobitNetwork.Instantiate(
            path: "Prefabs/Machines/GameEntryCharacter",
            position: Vector3.zero,
            rotation: Quaternion.identity,
            group: 0,
            instantiationData: param);

        SafeExtention.SafeGetOrAddComponent<GameEntryCharacter>(selfEntryCharacterObject);
        GlobalData.Instance.LoadCoin();
    }

    private void Update()
    {
        if (NetworkService.isConnect == false || NetworkService.isInRoom == false)
        {
            // The local networked character is destroyed before the scene changes.
            MonobitNetwork.Destroy(selfEntryCharacterObject);
            SceneManagerWrapper.LoadScene((int)eSceneID.Select);
            return;
        }

        // A closed room is the start signal, whether it was closed by this host's Game Start
        // button or seen from another client.
        if (MonobitNetwork.room.open == false)
        {
            MonobitNetwork.Destroy(selfEntryCharacterObject);
            SceneManagerWrapper.LoadScene((int)eSceneID.Game);
            return;
        }

        // ホストが退室した後にUIのDisp更新
        for (int i = 0; i < this.transform.childCount; i++)
        {
            this.cacheGameEntryCharacter = this.transform.GetChild(i)
                                               .GetComponent<GameEntryCharacter>();
            // Runs every frame, so the host marker follows when host duties pass to another
            // player; each child is expected to carry a GameEntryCharacter.
            if (this.cacheGameEntryCharacter.monobitView.ownerId == MonobitNetwork.host.ID)
            {
                this.multiUserDataManager.SpecifyHost(this.cacheGameEntryCharacter.gameObject);
            }

        }
    }


    private void OnDestroy()
    {
        // Without clearing these, later spawns would call into this destroyed scene object.
        GameEntryCharacter.onAdded = null;
        GameEntryCharacter.onRemoved = null;

        UIHandler.PopAll();
    }

    private void OnGUI()
    {
        GUIStyle labelStyle = GUI.skin.label;
        const int SCALE = 50;
        // These are the shared skin styles, so the size 50 applies to every IMGUI control drawn
        // afterwards.
        GUI.skin.button.fontSize = SCALE;
        GUI.skin.box.fontSize = SCALE;
        GUI.skin.label.fontSize = SCALE;

        if (GUILayout.Button("Leave Room"))
        {
            if(this.isLock)
            {
                return;
            }
            
            isLock = true;
            networkService.LeaveRoom(null);
        }

        if (NetworkService.isConnect && MonobitNetwork.isHost && GUILayout.Button("Game Start"))
        {
            if (this.isLock)
            {
                return;
            }
            isLock = true;
                                    
            // Only closes the room; Update notices the closed room on a following frame and loads
            // the Game scene.
            MonobitNetwork.room.open = false;
            
        }


    }


}
