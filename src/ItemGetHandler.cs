using System;
using UniRx;
using UnityEngine;

/// <summary>
/// Shows a stolen item: its icon flies from the machine that dropped it to the one that takes it,
/// then goes back to the pool. Without an active handler in the scene nothing is shown.
/// </summary>
public class ItemGetHandler : MonoBehaviour
{
    const float AbsorbDuration = 0.5f;

    [SerializeField]
    private GameObject prefabItemIcon;

    static ItemGetHandler instance;

    /// <summary>
    /// The absorber takes the item from the other machine: the icon flies from that one to it.
    /// </summary>
    public static void Absorb(Transform absorber, Transform from, int itemId)
    {
        if (instance == null || absorber == null || from == null)
        {
            return;
        }
        instance.internalAbsorb(from.position, absorber, itemId);
    }

    void internalAbsorb(Vector3 from, Transform to, int itemId)
    {
        var objectPoolService = ObjectPoolService.Instance;
        var icon = objectPoolService.ReSpawnGameObjectFromPrefab(prefabItemIcon, true);
        icon.transform.parent = transform;
        icon.GetComponent<SpriteRenderer>().sprite = GameSceneData.Instance.dropItemSpriteLoader
            .GetSprite(string.Format(MySetting.DropItemSpriteNameFormat, itemId));
        icon.transform.position = from;
        icon.transform.SetZPos(transform.position.z);

        IDisposable flight = null;
        // The icon closes in on where the taker is now; it ends on arrival or when the taker goes.
        flight = Util.RxElapsedUpdate().Subscribe(elapsed =>
        {
            if (to == null || elapsed >= AbsorbDuration)
            {
                flight.Dispose();
                objectPoolService.ReleaseGameObject(icon);
                return;
            }
            icon.transform.position = Vector3.Lerp(from, to.position, elapsed / AbsorbDuration);
            icon.transform.SetZPos(transform.position.z);
        }).AddTo(gameObject);
    }

    void OnEnable()
    {
        instance = this;
    }

    void OnDisable()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
