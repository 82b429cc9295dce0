using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-prefab pools: ReSpawnGameObjectFromPrefab hands out a released instance of the prefab, or a
/// new one; ReleaseGameObject deactivates an instance and keeps it under the pool for reuse. Terrain
/// chunks have a pool of their own (ReSpawnChunkObject, ReleaseChunkObject).
/// </summary>
public class ObjectPoolService : SceneSingletonMonoBehaviour<ObjectPoolService>
{
    public static bool isLog = true;

    private readonly Dictionary<GameObject, GameObject> instance2Prefab = new Dictionary<GameObject, GameObject>();
    private readonly Dictionary<GameObject, List<GameObject>> inUse = new Dictionary<GameObject, List<GameObject>>();
    private readonly Dictionary<GameObject, Stack<GameObject>> released = new Dictionary<GameObject, Stack<GameObject>>();
    private readonly Stack<GameObject> releasedChunks = new Stack<GameObject>();

    public GameObject ReSpawnGameObjectFromPrefab(GameObject prefab, bool setActive)
    {
        if (!inUse.ContainsKey(prefab))
        {
            inUse[prefab] = new List<GameObject>();
            released[prefab] = new Stack<GameObject>();
        }

        GameObject instance = null;
        while (instance == null && released[prefab].Count > 0)
        {
            instance = released[prefab].Pop();
        }
        if (instance == null)
        {
            instance = Instantiate(prefab, transform);
            instance2Prefab[instance] = prefab;
        }
        inUse[prefab].Add(instance);
        instance.SetActive(setActive);

        if (isLog)
        {
            Debug.Log("ReSpawn " + instance.name + " (" + inUse[prefab].Count + " in use)");
        }
        return instance;
    }

    /// <summary>
    /// An object that no pool made, or that is already released, is left alone.
    /// </summary>
    public void ReleaseGameObject(GameObject instance)
    {
        GameObject prefab;
        if (instance == null || !instance2Prefab.TryGetValue(instance, out prefab) || !inUse[prefab].Remove(instance))
        {
            return;
        }
        instance.SetActive(false);
        instance.transform.SetParent(transform, false);
        released[prefab].Push(instance);
    }

    /// <summary>
    /// Releases every instance of the prefab that is in use.
    /// </summary>
    public void ReleaseGameObjects(GameObject prefab)
    {
        List<GameObject> instances;
        if (inUse.TryGetValue(prefab, out instances))
        {
            foreach (var instance in instances.ToArray())
            {
                ReleaseGameObject(instance);
            }
        }
    }

    /// <summary>
    /// A released terrain chunk, or a new one: a GameObject with a child "Mesh" that holds a
    /// MeshFilter, a MeshRenderer and a MeshCollider.
    /// </summary>
    public GameObject ReSpawnChunkObject()
    {
        GameObject chunk = null;
        while (chunk == null && releasedChunks.Count > 0)
        {
            chunk = releasedChunks.Pop();
        }
        if (chunk == null)
        {
            chunk = new GameObject("Chunk");
            new GameObject("Mesh", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider)).transform.SetParent(chunk.transform, false);
        }
        chunk.SetActive(true);
        return chunk;
    }

    public void ReleaseChunkObject(GameObject chunk)
    {
        chunk.SetActive(false);
        chunk.transform.SetParent(transform, false);
        releasedChunks.Push(chunk);
    }
}
