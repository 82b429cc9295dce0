/*
 * Each type-and-path pair is read from Resources once and then served from a static dictionary.
 * LoadAsync runs the same synchronous load, so its callback fires on the coroutine's first step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Resources.Load with a cache of what it has loaded, kept until ClearAllCaches.
/// </summary>
public static class ResourcesWrapper
{
    private static readonly Dictionary<string, UnityEngine.Object> caches = new Dictionary<string, UnityEngine.Object>();

    public static T Load<T>(string path) where T : UnityEngine.Object
    {
        string key = typeof(T).Name + ":" + path;
        UnityEngine.Object asset;
        if (!caches.TryGetValue(key, out asset))
        {
            asset = Resources.Load<T>(path);
            // A missing asset is cached as null, so later calls return null without trying again
            // until ClearAllCaches.
            caches[key] = asset;
        }
        return (T)asset;
    }

    public static IEnumerator LoadAsync<T>(string path, Action<T> onLoaded) where T : UnityEngine.Object
    {
        onLoaded(Load<T>(path));
        yield break;
    }

    public static void ClearAllCaches()
    {
        caches.Clear();
    }
}
