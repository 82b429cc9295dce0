/*
 * LINQ-style helpers for any sequence: indexing items into a Hashtable, returning a shuffled
 * array, running a callback over every item, and keeping one item per selected key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public static class IEnumerableExtension
{
    /// <summary>
    /// Keys are the positions 0 to n-1 and values the items in enumeration order, so {a, b} becomes
    /// {0: a, 1: b}.
    /// </summary>
    public static Hashtable ToHashTable<T>(this IEnumerable<T> source)
    {
        Hashtable ht = new Hashtable();

        for (int i = 0; i < source.Count(); ++i)
            ht.Add(i, source.ElementAt(i));

        return ht;
    }

    /// <summary>
    /// A Fisher–Yates shuffle on a copied array, with a new Random made on every call. For three
    /// items, n goes 2, then 1, swapping each slot with a random slot at or below it.
    /// </summary>
    public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source)
    {
        System.Random rng = new System.Random();

        int n = source.Count();

        T[] list = source.ToArray();

        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
        return list;
    }

    /// <summary>
    /// Runs the callback over the whole source right away, then returns the same source.
    /// Enumerating the result again enumerates the source again.
    /// </summary>
    public static IEnumerable<T> Do<T>(this IEnumerable<T> source, Action<T> callback)
    {
        foreach (T item in source)
        {
            callback(item);
        }
        return source;
    }

    /// <summary>
    /// The first item seen for each key is kept, and later items with an equal key are dropped.
    /// </summary>
    public static IEnumerable<T> Distinct<T, TR>(this IEnumerable<T> source, Func<T, TR> selector)
    {
        var keys = new Dictionary<TR, T>();

        foreach (T item in source)
        {
            var key = selector(item);

            if (!keys.ContainsKey(key))
                keys.Add(key, item);
        }

        return keys.Select(kvp => kvp.Value);
    }
}
