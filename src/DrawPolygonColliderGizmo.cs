using UnityEngine;

public class DrawPolygonColliderGizmo : MonoBehaviour
{
    void Awake()
    {
        Debug.LogWarning(this.GetType().Name + " is fps consuming");
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(1f, 1f, 1f, 0.5f);
        PolygonCollider2D collider = gameObject.GetComponent<PolygonCollider2D>();
        int pathCount = collider.pathCount;
        // Walks the paths from last to first and builds one mesh per path.
        while (--pathCount >= 0)
        {
            // Allocates a new mesh for each path on every gizmo draw, which is the cost the Awake
            // warning refers to; it is destroyed once drawn.
            Mesh mesh = new Mesh();
            Vector2[] path = collider.GetPath(pathCount);
            Vector3[] vert3 = new Vector3[path.Length];

            for (int i = 0; i < path.Length; i++)
            {
                vert3[i] = new Vector3(path[i].x + transform.position.x, path[i].y + transform.position.y, 0);
            }

            // Triangle indices refer to positions in path, so vert3 must keep the same order and
            // length.
            Triangulator tr = new Triangulator(path);
            int[] triangle = tr.Triangulate();

            mesh.vertices = vert3;
            mesh.triangles = triangle;
            mesh.RecalculateNormals();
            Gizmos.DrawMesh(mesh);
            DestroyImmediate(mesh);
        }
    }
}
