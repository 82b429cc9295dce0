using System;
using UniRx;
using UnityEngine;

/// <summary>
/// Nets from a pool. UseNet lays a net where its user is; the first other machine to touch it is
/// caught (onHitCharacter) and the net goes, or it goes after its time on the terrain.
/// PlaceNetAsFx shows a net in its capture look on a captured character, following it;
/// UnPlaceNetAsFx gives it back to the pool. Without a handler in the scene there is
/// no net to show.
/// </summary>
public class NetHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject prefabNet;

    public static Action<Net, EntityCharacter> onHitCharacter;

    static NetHandler instance;
    private ObjectPoolService objectPoolService;

    /// <summary>
    /// The net lies under this handler (where the NPCs' survey looks for nets) at the user's
    /// position, scaled as the user's model.
    /// </summary>
    public static Net UseNet(EntityCharacter src, Vector3 position, float scaleX)
    {
        if (instance == null)
        {
            return null;
        }
        var net = instance.objectPoolService.ReSpawnGameObjectFromPrefab(instance.prefabNet, true).GetComponent<Net>();
        net.transform.parent = instance.transform;
        net.transform.position = position;
        net.transform.localScale = Vector3.one * scaleX;
        net.mode = 0;
        net.srcEntityCharacter = src;
        net.disposable = Observable.Timer(TimeSpan.FromSeconds(MySetting.NetTimePlacedOnTerrain))
            .Subscribe(_ => instance.ReleaseNet(net));
        // A machine's colliders sit two levels under it, as the missiles and obstacles read them.
        net.onHit = collider2d =>
        {
            var character = collider2d.transform.parent == null || collider2d.transform.parent.parent == null
                ? null : collider2d.transform.parent.parent.GetComponent<EntityCharacter>();
            if (character == null || character == net.srcEntityCharacter)
            {
                return;
            }
            onHitCharacter.Call(net, character);
            instance.ReleaseNet(net);
        };
        return net;
    }

    void ReleaseNet(Net net)
    {
        net.onHit = null;
        net.disposable.SafeDispose();
        objectPoolService.ReleaseGameObject(net.gameObject);
    }

    public static Net PlaceNetAsFx(Transform on)
    {
        if (instance == null)
        {
            return null;
        }
        var net = instance.objectPoolService.ReSpawnGameObjectFromPrefab(instance.prefabNet, true).GetComponent<Net>();
        net.mode = 1;
        net.transform.position = on.position;
        net.disposable = Observable.EveryUpdate()
            .Subscribe(_ => net.transform.position = on.position)
            .AddTo(on.gameObject);
        return net;
    }

    public static void UnPlaceNetAsFx(Net net)
    {
        if (net == null || instance == null)
        {
            return;
        }
        instance.ReleaseNet(net);
    }

    void Awake()
    {
        instance = this;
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
