using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The map objects of the map shown: the hand-placed ones of the map number and the random ones
/// made per terrain chunk. Their hits come out, by category, through onGetItem, onGetTreasure,
/// onHitObstacle and onHitReserve.
/// </summary>
public class MapObjectManagerSwitcher : MonoBehaviour
{
    public Action<MO> onGetItem;
    public Action<MO> onGetTreasure;
    public Action<MO> onHitObstacle;
    public Action<MO> onHitReserve;

    public EditableMapObjectManager editableMapObjectManager;
    [SerializeField] private RandomMapObjectManager randomMapObjectManager;

    private void Awake()
    {
        foreach (EntityMapObjectManager manager in new EntityMapObjectManager[] { editableMapObjectManager, randomMapObjectManager })
        {
            manager.onGetItem = mo => onGetItem.Call(mo);
            manager.onGetTreasure = mo => onGetTreasure.Call(mo);
            manager.onHitObstacle = mo => onHitObstacle.Call(mo);
            manager.onHitReserve = mo => onHitReserve.Call(mo);
        }
    }

    public void Switch(int terrainAndMapObjectsNumber)
    {
        randomMapObjectManager.Clear();
        editableMapObjectManager.Load(terrainAndMapObjectsNumber);
    }

    /// <summary>
    /// Where the red pipes of this map stand (the pipes that a map change comes out of), or null
    /// when it has none.
    /// </summary>
    public IEnumerable<Vector3> GetRedDocanPositions()
    {
        var positions = editableMapObjectManager.mapObjects
            .Where(mo => mo.mapObjectEnum == eMapObject.obstacle_two)
            .Select(mo => mo.transform.position)
            .ToArray();
        return positions.Length > 0 ? positions : null;
    }

    public void GenerateRandomObjects(RandomMapObjectManager.Parameter parameter)
    {
        randomMapObjectManager.GenerateObjects(parameter);
    }

    public void DeleteRandomObjects(GameObject chunk)
    {
        randomMapObjectManager.DeleteObjects(chunk);
    }
}
