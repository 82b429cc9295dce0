/*
 * Spawns pooled obstacle prefabs for terrain chunks and records which spawned objects belong to
 * which chunk. Awake builds a lookup from terrain to its valid model array. GenerateObjects rolls
 * each model's probability, places each hit near the chunk position, and stores the hits under the
 * chunk. DeleteObjects and Clear return a chunk's objects, or all of them, to the pool.
 * ReleaseMapObject returns a single object and drops it from its chunk's list.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;

public class RandomMapObjectManager : EntityMapObjectManager
{
    [Serializable]
    public class ObjectModels
    {
        public eTerrain terrain;
        public ObjectModel[] obstableModels;
    }

    [Serializable]
    public class ObjectModel
    {
        public GameObject prefab;
        /// <summary>
        /// Compared against UnityEngine.Random.value, so 1 always spawns.
        /// </summary>
        [Range(0, 1)]
        public float probability;
        public float offsety;
    }

    [SerializeField]
    private ObjectModels[] obstacleModelsArray = new ObjectModels[0];
    /// <summary>
    /// Built in Awake from the filtered inspector array.
    /// </summary>
    private Dictionary<eTerrain, ObjectModel[]> terrain2ObjectModelsDictionary;
    /// <summary>
    /// Only chunks that received at least one object get an entry.
    /// </summary>
    private readonly Dictionary<GameObject, List<GameObject>> chunk2GameObjectsDictionary = new Dictionary<GameObject, List<GameObject>>();

    private ObjectPoolService myObjectPoolService;

    /// <summary>
    /// Scratch fields reused by each GenerateObjects call.
    /// </summary>
    private ObjectModel[] myObjectModels;
    private Vector3 myPosition;

    public void Clear()
    {
        // Each object goes back to the pool and each list is emptied before the dictionary itself
        // is cleared.
        chunk2GameObjectsDictionary.Select(kvp => kvp.Value).Do(itemlist =>
        {
            foreach (var item in itemlist)
            {
                myObjectPoolService.ReleaseGameObject(item);
            }
            itemlist.Clear();
        });
        chunk2GameObjectsDictionary.Clear();
    }
    public void GenerateObjects(Parameter parameter)
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        // Terrains removed by the Awake filter, or never configured, spawn nothing.
        if (!terrain2ObjectModelsDictionary.TryGetValue(parameter.terrain, out myObjectModels))
        {
            return;
        }

        var itemList = new List<GameObject>();

        foreach (var obstacleModel in myObjectModels)
        {
            // Each model is rolled independently, so one chunk can receive several objects.
            if (UnityEngine.Random.value <= obstacleModel.probability)
            {
                myPosition = parameter.position;
                // Random x offset of 0 to 10 units from the chunk position. z comes from this
                // manager, so all objects share its depth.
                myPosition.x += UnityEngine.Random.Range(0f, 10f);
                myPosition.y += obstacleModel.offsety;
                myPosition.z = transform.position.z;
                var obstacleObject = myObjectPoolService.ReSpawnGameObjectFromPrefab(obstacleModel.prefab, true);
                // Parented without keeping world position; the world position is assigned right
                // after.
                obstacleObject.transform.SetParent(transform, false);
                obstacleObject.transform.position = myPosition;
                var mo = obstacleObject.GetComponent<MO>();
                // The chunk reference lets ReleaseMapObject find the list this object sits in.
                mo.belongingChunkObject = parameter.chunkObject;
                mo.onCollided = Collided;
                itemList.Add(obstacleObject);
            }
        }

        if (itemList.Count > 0)
        {
            // Generating twice for the same chunk without DeleteObjects in between throws, since
            // Dictionary.Add rejects a duplicate key.
            chunk2GameObjectsDictionary.Add(parameter.chunkObject, itemList);
        }
    }
    public void DeleteObjects(GameObject chunkobj)
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        List<GameObject> gameObjects = null;
        if (chunk2GameObjectsDictionary.TryGetValue(chunkobj, out gameObjects))
        {
            foreach (var gameObj in gameObjects)
            {
                myObjectPoolService.ReleaseGameObject(gameObj);
            }
            gameObjects.Clear();
            chunk2GameObjectsDictionary.Remove(chunkobj);
        }
    }

    protected override void ReleaseMapObject(MO mapObject)
    {
        List<GameObject> gameObjectsList = null;
        // Objects whose chunk entry is gone are neither released nor removed; only a warning is
        // logged.
        if (!chunk2GameObjectsDictionary.TryGetValue(mapObject.belongingChunkObject, out gameObjectsList))
        {
            Debug.LogWarning(mapObject.belongingChunkObject + " does not exist!");
            return;
        }

        myObjectPoolService.ReleaseGameObject(mapObject.gameObject);
        gameObjectsList.Remove(mapObject.gameObject);
    }

    public struct Parameter
    {
        public eTerrain terrain;
        public Vector3 position;
        public GameObject chunkObject;
    }

    private void Awake()
    {
        myObjectPoolService = SceneSingletonMonoBehaviour<ObjectPoolService>.Instance;

        // Drops entries whose terrain is none, whose array is empty or which contain any null
        // prefab. A duplicate terrain among the remaining entries makes ToDictionary throw.
        terrain2ObjectModelsDictionary = obstacleModelsArray.Where(m =>
        {
            return m.terrain != eTerrain.none &&
                m.obstableModels.Length > 0 &&
                 m.obstableModels.Count(m2 => m2.prefab == null) == 0;
        }).ToDictionary(m => m.terrain, m => m.obstableModels);
    }
    /// <summary>
    /// Releases all tracked objects to the pool before clearing the lookup.
    /// </summary>
    private void OnDestroy()
    {
        Clear();
        terrain2ObjectModelsDictionary.SafeClear();
    }
}
