using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Missiles from a pool. Shoot launches one from its shooter toward a target; onHit and onTimedOut
/// report how its flight ended, and it then goes back to the pool. Without a handler in the scene
/// nothing is launched.
/// </summary>
public class MissileHandler : MonoBehaviour
{
    public enum eMissile
    {
        m01,
    }

    [Serializable]
    public class Model
    {
        public eMissile missileEnum;
        public GameObject prefab;
    }

    public static Action<EntityMissile> onHit;
    public static Action<EntityMissile> onTimedOut;

    [SerializeField]
    private Model[] models;

    static MissileHandler instance;
    private ObjectPoolService objectPoolService;
    private readonly List<EntityMissile> flyingMissiles = new List<EntityMissile>();
    private readonly Dictionary<eMissile, GameObject> enum2PrefabDictionary = new Dictionary<eMissile, GameObject>();

    /// <summary>
    /// The missile is given its shooter, target and velocity before it is switched on, since its
    /// flight starts from them. Returns null without a handler or a prefab for missileEnum.
    /// </summary>
    public static EntityMissile Shoot(eMissile missileEnum, Vector2 velocity, EntityCharacter src, EntityCharacter dst, float scaleX)
    {
        GameObject prefab;
        if (instance == null || !instance.enum2PrefabDictionary.TryGetValue(missileEnum, out prefab))
        {
            return null;
        }
        var missileObject = instance.objectPoolService.ReSpawnGameObjectFromPrefab(prefab, false);
        missileObject.transform.parent = instance.transform;
        missileObject.transform.localScale = Vector3.one * scaleX;
        missileObject.GetComponent<Rigidbody2D>().velocity = velocity;

        var missile = missileObject.GetComponent<EntityMissile>();
        missile.srcEntityCharacter = src;
        missile.dstEntityCharacter = dst;
        missile.onHit = () =>
        {
            onHit.Call(missile);
            instance.Release(missile);
        };
        missile.onTimedOutOrDestinationOrSrcOut = () =>
        {
            onTimedOut.Call(missile);
            instance.Release(missile);
        };
        instance.flyingMissiles.Add(missile);
        missileObject.SetActive(true);
        return missile;
    }

    /// <summary>
    /// Takes every flying missile back without reporting it.
    /// </summary>
    public static void Clear()
    {
        if (instance == null)
        {
            return;
        }
        foreach (var missile in instance.flyingMissiles.ToArray())
        {
            instance.Release(missile);
        }
    }

    /// <summary>
    /// The end callbacks are dropped first, so that a second contact in the same step does not
    /// report the missile again.
    /// </summary>
    void Release(EntityMissile missile)
    {
        missile.onHit = null;
        missile.onTimedOutOrDestinationOrSrcOut = null;
        flyingMissiles.Remove(missile);
        objectPoolService.ReleaseGameObject(missile.gameObject);
    }

    void Awake()
    {
        instance = this;
        foreach (var model in models)
        {
            enum2PrefabDictionary[model.missileEnum] = model.prefab;
        }
        objectPoolService = SceneSingletonMonoBehaviour<ObjectPoolService>.Instance;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
