/*
 * Null-tolerant wrappers for common GameObject, component, collection and tween calls, plus a
 * recursive tag and layer setter. Each checks its target and does nothing, or returns null, when
 * the target is missing.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;

public static class SafeExtention
{
    /// <summary>
    /// The comparison uses Unity's overloaded null check, so destroyed objects are skipped too.
    /// SetActive is called only when the state would actually change.
    /// </summary>
    public static void SafeSetActive(this GameObject self, bool isactive)
    {
        if (self != null && self.activeSelf != isactive)
        {
            self.SetActive(isactive);
        }
    }

    /// <summary>
    /// Returns the existing component when present, or adds one. A null GameObject gives null
    /// instead of throwing.
    /// </summary>
    public static T SafeGetOrAddComponent<T>(this GameObject self) where T : Component
    {
        if (self == null)
        {
            return null;
        }

        T t = self.GetComponent<T>();
        if (t == null)
        {
            t = self.AddComponent<T>();
        }
        return t;
    }

    /// <summary>
    /// Works like the GameObject overload, but logs a message before returning null.
    /// </summary>
    public static T SafeGetOrAddComponent<T>(this Transform self) where T : Component
    {
        if (self == null)
        {
            Debug.Log("self == null");
            return null;
        }

        T t = self.GetComponent<T>();
        if (t == null)
        {
            t = self.gameObject.AddComponent<T>();
        }
        return t;
    }

    public static void SafeClear<TKey, TValue>(this Dictionary<TKey, TValue> self)
    {
        if (self != null)
        {
            self.Clear();
        }
    }

    public static void SafeClear<T>(this List<T> self)
    {
        if (self != null)
        {
            self.Clear();
        }
    }

    /// <summary>
    /// Keeps the list free of duplicates: an item already present, by Contains equality, is not
    /// added again.
    /// </summary>
    public static void SafeAdd<T>(this List<T> self,T add)
    {
        if(self != null && !self.Contains(add))
        {
            self.Add(add);
        }
    }

    /// <summary>
    /// Remove deletes only the first equal item, so any duplicates after it stay in the list.
    /// </summary>
    public static void SafeRemove<T>(this List<T> self, T remove)
    {
        if (self != null && self.Contains(remove))
        {
            self.Remove(remove);
        }
    }

    /// <summary>
    /// Sets the tag and layer on trans and then on every descendant, depth first. Unity throws if
    /// the tag is not defined in the project.
    /// </summary>
    public static void SetTagLayersRecursively(this Transform trans,string tag ,int layer)
    {
        trans.gameObject.layer = layer;
        trans.gameObject.tag = tag;

        foreach (Transform child in trans)
        {
            SetTagLayersRecursively(child, tag, layer);
        }
    }

    /// <summary>
    /// A static method, not an extension; a null tweener is ignored.
    /// </summary>
    public static void SafePlay(Tweener tweener)
    {
        if (tweener != null)
        {
            tweener.Play();
        }
    }
}
