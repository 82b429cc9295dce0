using System;
using UnityEngine;

/// <summary>
/// One terrain set: its soil layers, each a Terrain2D whose chunks reach from the surface (this
/// object's height) down to its curve, set one behind another, so the nearest chunk met along +z
/// from a point is the soil there.
/// </summary>
public class TerrainManager : MonoBehaviour
{
    [Serializable]
    public class Layer
    {
        public eTerrain terrain;
        public Terrain2D terrain2D;
    }

    public Layer[] layers;

    /// <summary>How far below the surface a point still counts as close to the ground.</summary>
    [SerializeField]
    private float closeDistance = 1f;

    private RaycastHit cacheHit;

    /// <summary>
    /// The soil at the point, or none where no layer's chunk lies behind it.
    /// </summary>
    public eTerrain TerrainEnum(Vector3 worldPos)
    {
        if (!Physics.Raycast(worldPos, Vector3.forward, out cacheHit, Mathf.Infinity, UnityConstants.Layers.TerrainMask | UnityConstants.Layers.TerrainMagmaMask))
        {
            return eTerrain.none;
        }
        var terrain2D = cacheHit.collider.GetComponentInParent<Terrain2D>();
        foreach (var layer in layers)
        {
            if (layer.terrain2D == terrain2D)
            {
                return layer.terrain;
            }
        }
        return eTerrain.none;
    }

    public bool IsCloseOrAboveGround(Vector3 worldPos)
    {
        return worldPos.y >= transform.position.y - closeDistance;
    }

    /// <summary>
    /// Hands every layer's chunks back to the pool before this set is destroyed.
    /// </summary>
    public void WillDestroy()
    {
        foreach (var layer in layers)
        {
            layer.terrain2D.WillDestroy();
        }
    }
}
