using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using UnityEngine;

/// <summary>
/// One segment of the ground's collider strip: colliderWidth wide from its transform to the right
/// and colliderHeight deep below it. Holes are cut from it and filled back as circles of
/// holeVerticesCount sides; the cuts and fills wait for OnUpdate, which rebuilds the
/// PolygonCollider2D, leaving out outline points closer than distanceThreshold to the one before.
/// </summary>
[RequireComponent(typeof(PolygonCollider2D))]
public class PhysicsHole : MonoBehaviour
{
    /// <summary>Clipper works on integers: one unit is this many of its steps.</summary>
    private const float ClipperScale = 1000f;

    private float distanceThreshold;
    private int holeVerticesCount;
    private float colliderWidth;
    private float colliderHeight;
    private PolygonCollider2D polygonCollider2D;
    private List<List<IntPoint>> shape = new List<List<IntPoint>>();
    private readonly List<KeyValuePair<ClipType, List<IntPoint>>> pendingClips = new List<KeyValuePair<ClipType, List<IntPoint>>>();

    public void Init(float distanceThreshold, int holeVerticesCount, float colliderWidth, float colliderHeight)
    {
        this.distanceThreshold = distanceThreshold;
        this.holeVerticesCount = holeVerticesCount;
        this.colliderWidth = colliderWidth;
        this.colliderHeight = colliderHeight;
        polygonCollider2D = GetComponent<PolygonCollider2D>();
        ClearHole();
    }

    public void MakeHoleOnUpdate(Vector3 worldPos, float radius)
    {
        pendingClips.Add(new KeyValuePair<ClipType, List<IntPoint>>(ClipType.ctDifference, Circle(worldPos, radius)));
    }

    /// <summary>
    /// The fill never reaches past the strip's own rectangle.
    /// </summary>
    public void FillHoleOnUpdate(Vector3 worldPos, float radius)
    {
        pendingClips.Add(new KeyValuePair<ClipType, List<IntPoint>>(ClipType.ctUnion, Circle(worldPos, radius)));
        pendingClips.Add(new KeyValuePair<ClipType, List<IntPoint>>(ClipType.ctIntersection, Rectangle()));
    }

    /// <summary>
    /// Back to the whole rectangle, dropping cuts and fills not yet applied.
    /// </summary>
    public void ClearHole()
    {
        pendingClips.Clear();
        shape = new List<List<IntPoint>> { Rectangle() };
        ApplyShape();
    }

    public void OnUpdate()
    {
        if (pendingClips.Count == 0)
        {
            return;
        }
        foreach (var pendingClip in pendingClips)
        {
            var clipper = new Clipper();
            clipper.AddPolygons(shape, PolyType.ptSubject);
            clipper.AddPolygon(pendingClip.Value, PolyType.ptClip);
            var solution = new List<List<IntPoint>>();
            clipper.Execute(pendingClip.Key, solution, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
            shape = solution;
        }
        pendingClips.Clear();
        ApplyShape();
    }

    private List<IntPoint> Rectangle()
    {
        return new List<IntPoint>
        {
            ToIntPoint(0f, 0f), ToIntPoint(colliderWidth, 0f), ToIntPoint(colliderWidth, -colliderHeight), ToIntPoint(0f, -colliderHeight),
        };
    }

    private List<IntPoint> Circle(Vector3 worldPos, float radius)
    {
        var center = worldPos - transform.position;
        return Enumerable.Range(0, holeVerticesCount)
            .Select(i => i * 2f * Mathf.PI / holeVerticesCount)
            .Select(angle => ToIntPoint(center.x + radius * Mathf.Cos(angle), center.y + radius * Mathf.Sin(angle)))
            .ToList();
    }

    private static IntPoint ToIntPoint(float x, float y)
    {
        return new IntPoint(Mathf.RoundToInt(x * ClipperScale), Mathf.RoundToInt(y * ClipperScale));
    }

    private void ApplyShape()
    {
        polygonCollider2D.pathCount = shape.Count;
        for (var i = 0; i < shape.Count; ++i)
        {
            var points = new List<Vector2>();
            foreach (var intPoint in shape[i])
            {
                var point = new Vector2(intPoint.X / ClipperScale, intPoint.Y / ClipperScale);
                if (points.Count == 0 || Vector2.Distance(points[points.Count - 1], point) >= distanceThreshold)
                {
                    points.Add(point);
                }
            }
            polygonCollider2D.SetPath(i, points.ToArray());
        }
    }
}
