using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// Reads JSON models from Resources (paths with or without ".json"), keeping each file's text until
/// UnloadAllCachedLoadJsons; every call parses a fresh model. A missing file gives the default.
/// </summary>
public static class JsonUtilityWrapper
{
    private static readonly Dictionary<string, string> cachedJsons = new Dictionary<string, string>();

    /// <summary>
    /// JsonUtility reads only objects, so a top-level array is read as the field of a wrapper.
    /// </summary>
    [Serializable]
    private class ArrayWrapper<T>
    {
        public T[] array;
    }

    public static T LoadFromJson<T>(string resourcesPath)
    {
        string json = LoadText(resourcesPath);
        return json == null ? default(T) : JsonUtility.FromJson<T>(json);
    }

    public static T[] LoadFromJsonArray<T>(string resourcesPath)
    {
        string json = LoadText(resourcesPath);
        return json == null ? null : getJsonArray<T>(json);
    }

    /// <summary>
    /// Parses JSON text whose top level is an array, e.g. "[{...},{...}]".
    /// </summary>
    public static T[] getJsonArray<T>(string jsonText)
    {
        return JsonUtility.FromJson<ArrayWrapper<T>>("{\"array\":" + jsonText + "}").array;
    }

    public static IEnumerator LoadFromJsonAsync<T>(string resourcesPath, Action<T> onLoaded)
    {
        onLoaded(LoadFromJson<T>(resourcesPath));
        yield break;
    }

    public static IObservable<T> LoadFromJsonAsyncObservable<T>(string resourcesPath)
    {
        return Observable.Return(LoadFromJson<T>(resourcesPath));
    }

    public static void UnloadAllCachedLoadJsons()
    {
        cachedJsons.Clear();
    }

    private static string LoadText(string resourcesPath)
    {
        string path = resourcesPath.EndsWith(".json") ? resourcesPath.Substring(0, resourcesPath.Length - ".json".Length) : resourcesPath;
        string json;
        if (!cachedJsons.TryGetValue(path, out json))
        {
            TextAsset textAsset = Resources.Load<TextAsset>(path);
            json = textAsset == null ? null : textAsset.text;
            if (json != null)
            {
                cachedJsons[path] = json;
            }
        }
        return json;
    }
}
