using UniRx;
using UnityEngine;

/// <summary>
/// Nets from a pool. PlaceNetAsFx shows a net in its capture look on a captured character,
/// following it; UnPlaceNetAsFx gives it back to the pool. Without a handler in the scene there is
/// no net to show.
/// </summary>
public class NetHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject prefabNet;

    static NetHandler instance;
    private ObjectPoolService objectPoolService;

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
        net.disposable.SafeDispose();
        instance.objectPoolService.ReleaseGameObject(net.gameObject);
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
