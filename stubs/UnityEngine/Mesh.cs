// Stand-in for Unity's meshes (Mesh, CombineInstance, MeshFilter, MeshRenderer, Material): data
// holders only, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];
        }

        /// <summary>Normals are not kept: nothing is lit.</summary>
        public void RecalculateNormals() { }

        /// <summary>Makes this mesh the meshes given, each moved by its transform.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes)
        {
            var v = new List<Vector3>();
            var t = new List<int>();
            var u = new List<Vector2>();
            foreach (CombineInstance c in combine)
            {
                foreach (int i in c.mesh.triangles) t.Add(v.Count + i);
                foreach (Vector3 p in c.mesh.vertices) v.Add(c.transform.MultiplyPoint3x4(p));
                u.AddRange(c.mesh.uv);
            }
            vertices = v.ToArray();
            triangles = t.ToArray();
            uv = u.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class MeshRenderer : Renderer { }
}
