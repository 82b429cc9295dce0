// Stand-in for the community Triangulator script (outside code): cuts a simple polygon into
// triangles by ear clipping and gives their corners as indices into the points given.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Triangulator
{
    readonly Vector2[] points;

    public Triangulator(Vector2[] points)
    {
        this.points = points;
    }

    public int[] Triangulate()
    {
        var triangles = new List<int>();
        List<int> left = Enumerable.Range(0, points.Length).ToList();
        // Counter-clockwise order, so that a convex corner turns left.
        if (Area() < 0f) left.Reverse();
        int i = 0, misses = 0;
        while (left.Count > 2 && misses < left.Count)
        {
            int count = left.Count;
            int a = left[(i + count - 1) % count], b = left[i % count], c = left[(i + 1) % count];
            if (IsEar(a, b, c, left))
            {
                triangles.AddRange(new[] { a, b, c });
                left.RemoveAt(i % count);
                misses = 0;
            }
            else
            {
                i = (i + 1) % count;
                misses++;
            }
        }
        return triangles.ToArray();
    }

    float Area()
    {
        float area = 0f;
        for (int i = 0; i < points.Length; i++) area += Cross(Vector2.zero, points[i], points[(i + 1) % points.Length]);
        return area / 2f;
    }

    static float Cross(Vector2 o, Vector2 p, Vector2 q) => (p.x - o.x) * (q.y - o.y) - (p.y - o.y) * (q.x - o.x);

    bool IsEar(int a, int b, int c, List<int> left)
    {
        Vector2 pa = points[a], pb = points[b], pc = points[c];
        if (Cross(pa, pb, pc) < 0f) return false;
        // No other corner may lie inside the triangle or on its edges.
        return !left.Any(k => points[k] != pa && points[k] != pb && points[k] != pc
            && Cross(pa, pb, points[k]) >= 0f && Cross(pb, pc, points[k]) >= 0f && Cross(pc, pa, points[k]) >= 0f);
    }
}
