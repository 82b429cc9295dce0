using System;
using UnityEngine;

/// <summary>
/// Shows one terrain set at a time, made under this object from Prefabs/Terrains/Terrain{n:0000},
/// and relays the chunks that its layers add and release together with the layer's eTerrain.
/// </summary>
public class TerrainManagerSwitcher : MonoBehaviour
{
    public Action<eTerrain, GameObject, Terrain2D> onNewChunkAdded;
    public Action<eTerrain, GameObject> onChunkDeleted;

    public TerrainManager currentManager { get; private set; }

    public void Switch(int terrainAndMapObjectsNumber)
    {
        if (currentManager != null)
        {
            currentManager.WillDestroy();
            Destroy(currentManager.gameObject);
        }

        var prefab = Resources.Load<GameObject>(string.Format(MySetting.TerrainPathFormat, terrainAndMapObjectsNumber));
        currentManager = Instantiate(prefab, transform).GetComponent<TerrainManager>();

        // The layers make their first chunks in Start, so the relays are in place before then.
        foreach (var layer in currentManager.layers)
        {
            var terrain = layer.terrain;
            layer.terrain2D.onNewChunkAdded = (terrain2D, chunk) => onNewChunkAdded.Call(terrain, chunk, terrain2D);
            layer.terrain2D.onChunkReleased = chunk => onChunkDeleted.Call(terrain, chunk);
        }
    }
}
