/*
 * Extension helpers for Unity objects, strings, lists, delegates, transforms and disposables. Each
 * method is self-contained and shares no state with the others.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

public static class MiscExtention
{

    /// <summary>
    /// Each key and value is cast to K and V. An entry of another type throws InvalidCastException.
    /// </summary>
    public static Dictionary<K, V> ToDictionary<K, V>(this Hashtable table)
    {
        return table
          .Cast<DictionaryEntry>()
          .ToDictionary(kvp => (K)kvp.Key, kvp => (V)kvp.Value);
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so the component is still present for
    /// the rest of this frame.
    /// </summary>
    public static void RemoveComponent<T>(this GameObject self) where T : Component
    {
        GameObject.Destroy(self.GetComponent<T>());
    }

    /// <summary>
    /// Reset zeroes the elapsed time and stops the watch, and Start then begins timing again from
    /// zero.
    /// </summary>
    public static void ReStart(this Stopwatch stopwatch)
    {
        stopwatch.Reset();
        stopwatch.Start();
    }

    /// <summary>
    /// Null, an empty string and a one-character string all return an empty string. "abc" returns
    /// "ab".
    /// </summary>
    public static string RemoveLastChar(this string self)
    {
        if (self == null || self.Length <= 1)
        {
            return string.Empty;
        }
        return self.Remove(self.Length - 1);
    }

    /// <summary>
    /// Besides null and "", any text that starts with "null" in any case, or with "{}", counts as
    /// empty. Both "NULL" and "{}x" return true.
    /// </summary>
    public static bool IsNullOrEmpty(this string self)
    {
        if (self == null)
        {
            return true;
        }
        if (self == string.Empty)
        {
            return true;
        }
        if (self.StartsWith("null", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        if (self.StartsWith("{}", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Uses the same rules as the string overload, applied to the asset's text.
    /// </summary>
    public static bool IsNullOrEmpty(this TextAsset self)
    {
        if (self.text == null)
        {
            return true;
        }
        if (self.text == string.Empty)
        {
            return true;
        }
        if (self.text.StartsWith("null", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        if (self.text.StartsWith("{}", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        return false;
    }

    //---------------------
    // List ext
    //---------------------
    public static float MinimumDifference(this List<float> numbers)
    {
        float difference = numbers[1] - numbers[0];

        for (int i = 1; i < numbers.Count - 1; ++i)
        {
            if (numbers[i + 1] - numbers[i] < difference)
                difference = numbers[i + 1] - numbers[i];
        }
        return difference;
    }

    /// <summary>
    /// Mirrors MinimumDifference but keeps the largest neighbour gap: for [1, 4, 6] the result is
    /// 3.
    /// </summary>
    public static float MaxDifference(this List<float> numbers)
    {
        float difference = numbers[1] - numbers[0];

        for (int i = 1; i < numbers.Count - 1; ++i)
        {
            if (numbers[i + 1] - numbers[i] > difference)
                difference = numbers[i + 1] - numbers[i];
        }
        return difference;
    }

    /// <summary>
    /// If self is not in the list, IndexOf gives -1, so the first element is returned when the list
    /// is not empty. If self is the last item, the result is default(T).
    /// </summary>
    public static T GetNextFrom<T>(this T self,List<T> list)
    {
        int index = list.IndexOf(self);

        if (index + 1 < list.Count)
        {
            return list[index + 1];
        }

        return default(T);
    }

    /// <summary>
    /// If self is first, or not in the list (index -1 gives -2), the result is default(T).
    /// </summary>
    public static T GetPrevFrom<T>(this T self, List<T> list)
    {
        int index = list.IndexOf(self);

        if (index - 1 >= 0)
        {
            return list[index - 1];
        }

        return default(T);
    }

    /// <summary>
    /// GetComponentsInChildren includes self's own transform, so self can match. The first
    /// transform in that order whose name matches wins.
    /// </summary>
    public static GameObject FindGameObjectInChildren(this GameObject self, string name, bool includeInactive = true)
    {
        Transform[] trsChildren = self.GetComponentsInChildren<Transform>(includeInactive);
        foreach (Transform tr in trsChildren)
        {
            if (tr.name == name)
                return tr.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Transform.Find takes a slash-separated path relative to self, such as "A/B", and returns
    /// null when nothing matches.
    /// </summary>
    public static GameObject FindGameObject(this GameObject self, string path)
    {
        Transform resultTransform = self.transform.Find(path);

        return resultTransform != null ? resultTransform.gameObject : null;
    }

    public static void Call(this Action self)
    {
        self?.Invoke();
    }

    public static void Call<T>(this Action<T> self, T param)
    {
        self?.Invoke(param);
    }

    public static void Call<T1, T2>(this Action<T1, T2> self, T1 param1, T2 param2)
    {
        self?.Invoke(param1, param2);
    }

    public static void Call<T1, T2, T3>(this Action<T1, T2, T3> self, T1 param1, T2 param2, T3 param3)
    {
        self?.Invoke(param1, param2, param3);
    }

    public static void Reset(this Transform self)
    {
        self.localPosition = Vector3.zero;
        self.localEulerAngles = Vector3.zero;
        self.localScale = Vector3.one;
    }

    /// <summary>
    /// Children are copied into an array first, because reparenting removes them from self and
    /// changes the child indices during the loop. A null moveto moves them to the scene root.
    /// </summary>
    public static void RemoveChildren(this Transform self, Transform moveto = null)
    {
        Transform[] children = new Transform[self.childCount];
        for (int i = 0; i < children.Length; ++i)
            children[i] = self.GetChild(i);

        foreach (Transform child in children)
        {
            child.parent = moveto;
        }
    }

    /// <summary>
    /// SetParent with worldPositionStays false, followed by Reset, puts the object at the parent's
    /// origin with no rotation and unit scale. The optional position is then applied as a local
    /// position.
    /// </summary>
    public static T On<T>(this T self, Transform parent, Vector3? position = null) where T : MonoBehaviour
    {
        self.transform.SetParent(parent, false);
        Reset(self.transform);

        if (position.HasValue) self.transform.localPosition = position.Value;

        return self;
    }

    /// <summary>
    /// Transform.localPosition returns a struct copy, so the copy is edited and written back. The
    /// same pattern repeats in the setters below.
    /// </summary>
    public static void SetLocalXPos(this Transform self, float posx)
    {
        Vector3 pos = self.localPosition;
        pos.x = posx;
        self.localPosition = pos;
    }

    public static void SetLocalYPos(this Transform self, float posy)
    {
        Vector3 pos = self.localPosition;
        pos.y = posy;
        self.localPosition = pos;
    }

    public static void SetLocalZPos(this Transform self, float posz)
    {
        Vector3 pos = self.localPosition;
        pos.z = posz;
        self.localPosition = pos;
    }

    public static void SetXPos(this Transform self, float posx)
    {
        Vector3 pos = self.position;
        pos.x = posx;
        self.position = pos;
    }

    public static void SetYPos(this Transform self, float posy)
    {
        Vector3 pos = self.position;
        pos.y = posy;
        self.position = pos;
    }

    public static void SetZPos(this Transform self, float posz)
    {
        Vector3 pos = self.position;
        pos.z = posz;
        self.position = pos;
    }

    /// <summary>
    /// Only one euler component changes; the other two are the values read back from the transform.
    /// </summary>
    public static void SetEulerX(this Transform self, float eulerx)
    {
        Vector3 eulerangles = self.eulerAngles;
        eulerangles.x = eulerx;
        self.eulerAngles = eulerangles;
    }

    public static void SetEulerY(this Transform self, float eulery)
    {
        Vector3 eulerangles = self.eulerAngles;
        eulerangles.y = eulery;
        self.eulerAngles = eulerangles;
    }

    public static void SetEulerZ(this Transform self, float eulerz)
    {
        Vector3 eulerangles = self.eulerAngles;
        eulerangles.z = eulerz;
        self.eulerAngles = eulerangles;
    }

    public static void SafeDispose(this IDisposable self)
    {
        if (self != null)
        {
            self.Dispose();
        }
    }

    /// <summary>
    /// Only the pool is null-checked; the component's gameObject is read without a check.
    /// </summary>
    public static void ReleaseGameObject<T>(this ObjectPoolService self,T monobehaviour) where T : MonoBehaviour
    {
        if (self != null)
        {
            self.ReleaseGameObject(monobehaviour.gameObject);
        }
    }
}
