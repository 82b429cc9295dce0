using UnityEngine;

/// <summary>
/// A Terrain2D of random hills: it starts from one point at a random height and adds curves of
/// random length and height as the camera moves on, with mirrored handles at each joint.
/// </summary>
public class RandomTerrain2D : Terrain2D
{
    /// <summary>Layer of the edge collider along the curves, or -1 for none.</summary>
    [SerializeField]
    private int edgeColliderLayer = -1;

    private void Awake()
    {
        OnAwake();
    }

    private void Start()
    {
        OnStart();
    }

    private void Update()
    {
        OnUpdate();
    }

    public override void OnStart()
    {
        if (edgeColliderLayer >= 0)
        {
            CreateEdgeCollider(edgeColliderLayer);
        }
        ControlPoints.Add(new Vector3(0f, Random.Range(minCurveHeight, maxCurveHeight), 0f));
        GenerateControlPointsForChunk(0);
        AddCurve(0);
    }
}
