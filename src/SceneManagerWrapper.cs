using UnityEngine.SceneManagement;

/// <summary>
/// Scene ids as build indices (UnityConstants.Scenes). Select is the old menu, PreLoad the lobby
/// that a room leads to.
/// </summary>
public enum eSceneID
{
    Title = UnityConstants.Scenes.TitleScene,
    Player = UnityConstants.Scenes.PlayerSceneNew,
    Select = UnityConstants.Scenes.PlayerScene,
    Game = UnityConstants.Scenes.GameScene,
    PreLoad = UnityConstants.Scenes.GameEntrySceneNew,
    Option = UnityConstants.Scenes.OptionScene,
}

/// <summary>
/// Every scene change passes through the bridge scene: LoadScene(id) keeps the id and opens the
/// bridge, whose start calls LoadScene() to open the kept scene.
/// </summary>
public static class SceneManagerWrapper
{
    static int pendingSceneId = (int)eSceneID.Title;

    public static void LoadScene(int sceneId)
    {
        pendingSceneId = sceneId;
        SceneManager.LoadScene(UnityConstants.Scenes.SceneBridgeScene);
    }

    public static void LoadScene()
    {
        SceneManager.LoadScene(pendingSceneId);
    }
}
