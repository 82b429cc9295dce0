/*
 * Holds the open UI screens in a list, in opening order, with the top screen last. It also holds a
 * shared set of lock reasons. Screens opened while any reason is held are locked at once. A
 * screen's views receive OnLock only when the first reason is added, and OnUnLock only when the
 * last one is removed. Entries destroyed elsewhere are dropped from the list before it is used.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The stack of open screens: Push opens the screen prefab of an eUI (Prefabs/UI/{eUI}) under the
/// scene's UIRoot, Pop closes the top one and PopAll every one. Lock and UnLock hold the open
/// screens' input locked while any reason ("net", "back", "epit", "pit") is held.
/// </summary>
public static class UIHandler
{
    const string UIRootPath = MySetting.UIPathOnly + "UIRoot";

    static readonly List<GameObject> screens = new List<GameObject>();
    static readonly HashSet<string> lockReasons = new HashSet<string>();

    public static void Push(eUI ui)
    {
        Open(ui);
    }

    public static T Push<T>(eUI ui) where T : Component
    {
        var screen = Open(ui);
        // Gives null when the prefab is missing, or the component found on the new screen's root
        // object.
        return screen == null ? null : screen.GetComponent<T>();
    }

    public static void Pop()
    {
        // Screens destroyed elsewhere are pruned first, so Pop closes the topmost live screen.
        screens.RemoveAll(s => s == null);
        if (screens.Count == 0)
        {
            return;
        }
        var top = screens[screens.Count - 1];
        screens.RemoveAt(screens.Count - 1);
        Object.Destroy(top);
    }

    public static void PopAll()
    {
        foreach (var screen in screens.Where(s => s != null))
        {
            Object.Destroy(screen);
        }
        screens.Clear();
        // The reasons are cleared without calling OnUnLock, because every screen is being
        // destroyed.
        lockReasons.Clear();
    }

    public static void Lock(string reason)
    {
        // HashSet.Add gives false for a reason already held. Calling Lock("net") twice therefore
        // needs only one UnLock("net") to release it.
        if (lockReasons.Add(reason) && lockReasons.Count == 1)
        {
            screens.RemoveAll(s => s == null);
            screens.ForEach(LockScreen);
        }
    }

    public static void UnLock(string reason)
    {
        if (lockReasons.Remove(reason) && lockReasons.Count == 0)
        {
            screens.RemoveAll(s => s == null);
            foreach (var view in screens.SelectMany(s => s.GetComponentsInChildren<UI.UIView>(true)))
            {
                view.OnUnLock();
            }
        }
    }

    static void LockScreen(GameObject screen)
    {
        foreach (var view in screen.GetComponentsInChildren<UI.UIView>(true))
        {
            view.OnLock();
        }
    }

    static GameObject Open(eUI ui)
    {
        var prefab = Resources.Load<GameObject>(MySetting.UIPathOnly + ui);
        if (prefab == null)
        {
            Debug.LogError("no screen for " + ui);
            return null;
        }
        // When the scene has no UIRoot, one is made from its prefab on the first screen opened and
        // then reused.
        var root = Object.FindObjectOfType<UIRoot>();
        if (root == null)
        {
            var rootPrefab = Resources.Load<GameObject>(UIRootPath);
            root = Object.Instantiate(rootPrefab).GetComponent<UIRoot>();
            root.name = rootPrefab.name;
        }
        var screen = Object.Instantiate(prefab, root.transform);
        screen.name = prefab.name;
        screens.Add(screen);
        // A screen opened while locked is locked at once, because Lock calls OnLock only on the
        // first reason.
        if (lockReasons.Count > 0)
        {
            LockScreen(screen);
        }
        return screen;
    }
}
