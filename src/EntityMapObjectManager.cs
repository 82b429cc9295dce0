using System;
using UnityEngine;

/// <summary>
/// Base of the map-object managers: Collided sorts a hit by its eMapObject category to the item,
/// treasure, obstacle and reserve listeners, and releases what is picked up.
/// </summary>
public abstract class EntityMapObjectManager : MonoBehaviour
{
    public Action<MO> onGetItem;
    public Action<MO> onGetTreasure;
    public Action<MO> onHitObstacle;
    public Action<MO> onHitReserve;

    protected abstract void ReleaseMapObject(MO mapObject);

    public void Collided(MO mapObject)
    {
        // An object already being released ignores any further hits in the same step.
        if (mapObject.isReleasing)
        {
            return;
        }
        switch (mapObject.mapObjectEnum.GetCategory())
        {
            case eMapObject.item:
                onGetItem.Call(mapObject);
                Release(mapObject);
                break;
            case eMapObject.treasure:
                onGetTreasure.Call(mapObject);
                Release(mapObject);
                break;
            case eMapObject.obstacle:
                onHitObstacle.Call(mapObject);
                break;
            case eMapObject.reserve:
                onHitReserve.Call(mapObject);
                Release(mapObject);
                break;
            case eMapObject.bonus:
                // The bonus box is opened: it goes, and its sub-items come out one by one.
                Release(mapObject);
                break;
        }
    }

    void Release(MO mapObject)
    {
        // Only a character's pickup takes the object away.
        if (mapObject.lastCollidedObject != null && !IsCharacter(mapObject.lastCollidedObject.tag))
        {
            return;
        }
        mapObject.isReleasing = true;
        ReleaseMapObject(mapObject);
    }

    static bool IsCharacter(string tag)
    {
        return tag == "Player" || tag == "NPC" || tag == "NetworkPlayer";
    }
}
