/*
 * Load first destroys the objects of the previous map, then builds one object per JSON entry that
 * has a prefab, pairing each with its entry. The entry stays the record of where the object
 * belongs. Picked-up objects are only switched off, so DeployFirstObjects can bring back the same
 * instances.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The hand-placed map objects of one map: Load(n) makes the objects listed in
/// Json/MapObjectData{n:0000} under this object, each from Prefabs/MapObjects/{kind}, and
/// DeployFirstObjects puts every one of them back in place, taken or not.
/// </summary>
public class EditableMapObjectManager : EntityMapObjectManager
{
    private readonly List<KeyValuePair<MO, MapObjectModel.ObjectModel>> placedObjects = new List<KeyValuePair<MO, MapObjectModel.ObjectModel>>();

    public IEnumerable<MO> mapObjects
    {
        get { return placedObjects.Select(p => p.Key); }
    }

    public void Load(int terrainAndMapObjectsNumber)
    {
        foreach (var placed in placedObjects)
        {
            Destroy(placed.Key.gameObject);
        }
        placedObjects.Clear();

        var mapObjectModel = JsonUtilityWrapper.LoadFromJson<MapObjectModel>(string.Format(MySetting.MapObjectJsonPathFormat, terrainAndMapObjectsNumber));
        // The old objects are already gone here, so a model without a list leaves the map empty.
        if (mapObjectModel.objectModels == null)
        {
            Debug.LogWarning("no map objects for map " + terrainAndMapObjectsNumber);
            return;
        }
        for (int i = 0; i < mapObjectModel.objectModels.Length; i++)
        {
            var model = mapObjectModel.objectModels[i];
            var prefab = Resources.Load<GameObject>(MySetting.MapObjectsPathOnly + model.mapObjectEnum);
            if (prefab == null)
            {
                Debug.LogWarning("no prefab for " + model.mapObjectEnum);
                continue;
            }
            var mo = Instantiate(prefab, transform).GetComponent<MO>();
            // This is the entry's position in the JSON list, so skipped entries still count.
            mo.belongingIndex = i;
            mo.onCollided = Collided;
            placedObjects.Add(new KeyValuePair<MO, MapObjectModel.ObjectModel>(mo, model));
        }
        DeployFirstObjects();
    }

    public void DeployFirstObjects()
    {
        foreach (var placed in placedObjects)
        {
            var t = placed.Key.transform;
            t.position = placed.Value.position;
            // Only x scale comes from the entry; y and z keep the prefab's.
            t.localScale = new Vector3(placed.Value.scalex, t.localScale.y, t.localScale.z);
            t.localEulerAngles = new Vector3(0f, 0f, placed.Value.eulerz);
            // Clearing the flag lets Collided take hits on this object again.
            placed.Key.isReleasing = false;
            placed.Key.gameObject.SetActive(true);
        }
    }

    protected override void ReleaseMapObject(MO mapObject)
    {
        // The object is only switched off and stays in placedObjects, so the next
        // DeployFirstObjects shows it again.
        mapObject.gameObject.SetActive(false);
    }
}
