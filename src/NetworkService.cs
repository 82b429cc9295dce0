using System;
using MonobitEngine;
using UnityEngine;

/// <summary>
/// The error windows NetworkService shows; the old lobby passes them as numbers (1 and 2).
/// </summary>
public enum eDebugWindow
{
    ConnectionFailed = 1,
    CreateRoomFailed = 2,
}

/// <summary>
/// The game's side of the network: whether the client is online; connects, makes, joins and leaves
/// rooms, each call reporting success or failure through its callback; shows the error window.
/// </summary>
public class NetworkService : SceneSingletonMonobitBehaviour<NetworkService>
{
    public static bool isConnect
    {
        get { return MonobitEngineBase.MonobitNetwork.isConnect; }
    }

    public static bool isInRoom
    {
        get { return MonobitNetwork.inRoom; }
    }

    /// <summary>
    /// Players in the room, this one included; 0 outside a room.
    /// </summary>
    public static int playerCount
    {
        get { return MonobitNetwork.inRoom ? MonobitNetwork.room.playerCount : 0; }
    }

    /// <summary>
    /// Called when the connection drops without Disconnect being asked for.
    /// </summary>
    public Action onAccidentallyDisconnected;

    private static eDebugWindow? shownWindow;
    private bool wasConnected;

    void Awake()
    {
        wasConnected = isConnect;
    }

    void Update()
    {
        if (wasConnected && !isConnect)
        {
            wasConnected = false;
            onAccidentallyDisconnected.Call();
        }
    }

    public void Connect(Action<bool> onResult)
    {
        wasConnected = MonobitNetwork.ConnectServer();
        onResult.Call(wasConnected);
    }

    public void Disconnect(Action onDisconnected)
    {
        wasConnected = false;
        MonobitNetwork.DisconnectServer();
        onDisconnected.Call();
    }

    /// <summary>
    /// Makes the room, up to MySetting.MaxPlayerCount players, and enters it as its host; fails
    /// when offline or the name is taken.
    /// </summary>
    public void CreateRoom(string roomName, string password, Action<bool> onResult)
    {
        onResult.Call(MonobitNetwork.CreateRoom(roomName, password, MySetting.MaxPlayerCount));
    }

    /// <summary>
    /// Joins the room of that name that has no password.
    /// </summary>
    public void JoinRoom(string roomName, Action<bool> onResult)
    {
        JoinRandomRoom(roomName, string.Empty, onResult);
    }

    /// <summary>
    /// Joins the open room with that name and password; fails when there is none.
    /// </summary>
    public void JoinRandomRoom(string roomName, string password, Action<bool> onResult)
    {
        onResult.Call(MonobitNetwork.JoinRoom(roomName, password));
    }

    /// <summary>
    /// Joins the room with that name and password, or makes it when no room has that name.
    /// </summary>
    public void JoinOrCreateRoom(string roomName, string password, Action<bool> onResult)
    {
        onResult.Call(MonobitNetwork.JoinRoom(roomName, password)
            || MonobitNetwork.CreateRoom(roomName, password, MySetting.MaxPlayerCount));
    }

    public void LeaveRoom(Action onLeft)
    {
        MonobitNetwork.LeaveRoom();
        onLeft.Call();
    }

    /// <summary>
    /// Shows the window until HideDebugWindow, its OK button, or the scene's end.
    /// </summary>
    public static void ShowDebugWindow(eDebugWindow window)
    {
        // The scene's instance, made if there is none, draws the window.
        if (Instance != null)
        {
            shownWindow = window;
        }
    }

    public static void ShowDebugWindow(int window)
    {
        ShowDebugWindow((eDebugWindow)window);
    }

    public static void HideDebugWindow()
    {
        shownWindow = null;
    }

    void OnGUI()
    {
        if (shownWindow != null)
        {
            GUILayout.Label(shownWindow.ToString());
            if (GUILayout.Button("OK"))
            {
                HideDebugWindow();
            }
        }
    }

    void OnDestroy()
    {
        shownWindow = null;
    }
}
