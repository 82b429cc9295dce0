/*
 * Connects the player to the network on entry, opens the user data menu and leaves for the game
 * entry scene or the offline game scene based on that menu's callbacks. Awake caches the network
 * service, which OnDestroy needs when it clears every hook and closes the UI stack.
 */
using UI;

public class PlayerSceneMain : MonobitEngine.MonoBehaviour
{
    const int DefaultPlayerId = 5;

    UISingleUserDataController userDataManager;
    NetworkService cacheNetworkService;

    void Awake()
    {
        cacheNetworkService = SceneSingletonMonobitBehaviour<NetworkService>.Instance;
        UnityEngine.Debug.Log(GameSceneData.Instance.selectedMachineId);
        // A machine id of 0 is treated as unset and becomes 5.
        if (GlobalData.Instance.machineId == 0)
        {
            GlobalData.Instance.machineId = DefaultPlayerId;
        }
        GlobalData.Instance.LoadCoin();
    }

    void Start()
    {
        // Entering this scene while still connected and inside a room stops setup with an
        // exception.
        if (NetworkService.isConnect && MonobitEngineBase.MonobitNetwork.inRoom)
        {
            throw new UnityEngine.UnityException("already in the room " + MonobitEngineBase.MonobitNetwork.room.name);
        }

        UnityEngine.Debug.Log(GetType().Name + ".Start()");

        // Set before Connect so the connection uses the stored player name.
        MonobitEngineBase.MonobitNetwork.playerName = GlobalData.Instance.PlayerName;
        cacheNetworkService.Connect((isconnected) =>
        {
            if (!isconnected)
            {
                NetworkService.ShowDebugWindow(eDebugWindow.ConnectionFailed);
            }
        });
        cacheNetworkService.onAccidentallyDisconnected = () =>
        {
            NetworkService.ShowDebugWindow(eDebugWindow.ConnectionFailed);
        };

        // The menu is pushed on the UI stack, and OnDestroy pops the whole stack.
        userDataManager = UIHandler.Push<UISingleUserDataController>(eUI.menu_userdata);
        userDataManager.onJoined = (isjoin) =>
        {
            if (isjoin)
            {
                SceneManagerWrapper.LoadScene(UnityConstants.Scenes.GameEntryScene);
            }
            else
            {
                NetworkService.ShowDebugWindow(eDebugWindow.CreateRoomFailed);
            }
        };
        userDataManager.onForceDisconnected4OfflineMode = () =>
        {
            SceneManagerWrapper.LoadScene((int)eSceneID.Game);
        };
    }

    void OnDestroy()
    {
        // The callbacks are cleared so the menu cannot load a scene after this object is gone.
        if (userDataManager != null)
        {
            userDataManager.onJoined = null;
            userDataManager.onForceDisconnected4OfflineMode = null;
        }
        NetworkService.HideDebugWindow();
        cacheNetworkService.onAccidentallyDisconnected = null;
        UIHandler.PopAll();
    }
}
