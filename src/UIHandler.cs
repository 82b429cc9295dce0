using UnityEngine;

/// <summary>
/// The race's UI screens by eUI. Push opens the screen's prefab under Prefabs/UI/ (named by the
/// eUI) when there is one.
/// </summary>
public static class UIHandler
{
    public static void Push(eUI ui)
    {
        var prefab = Resources.Load<GameObject>(MySetting.UIPathOnly + ui);
        Debug.Log("UIHandler.Push " + ui);
        if (prefab != null)
        {
            Object.Instantiate(prefab).name = prefab.name;
        }
    }
}
