/*
 * Two-level dictionary from a first key to an inner dictionary keyed by a second key. Reading the
 * indexer adds an empty inner dictionary for an absent first key.
 */
using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    public Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (!ContainsKey(key))
                Add(key, new Dictionary<T2, T3>());
            Dictionary<T2, T3> result;
            TryGetValue(key, out result);
            return result;
        }
    }

    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> result;
        TryGetValue(key1, out result);
        // An absent first key leaves result null, so the answer is false.
        if (result == null)
        {
            return false;
        }
        else
        {
            return result.ContainsKey(key2);
        }
    }
}
