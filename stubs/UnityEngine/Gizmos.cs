// Stand-in for Unity's Gizmos: nothing is drawn; the meshes that OnDrawGizmos draws are recorded with
// the colour set at the time, and the host runs the editor's gizmo pass.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Gizmos
    {
        static readonly List<KeyValuePair<Mesh, Color>> drawn = new List<KeyValuePair<Mesh, Color>>();

        public static Color color { get; set; } = Color.white;

        /// <summary>The meshes drawn in the last gizmo pass, each with its colour.</summary>
        public static IReadOnlyList<KeyValuePair<Mesh, Color>> Drawn => drawn;

        public static void DrawMesh(Mesh mesh) => drawn.Add(new KeyValuePair<Mesh, Color>(mesh, color));

        /// <summary>Host API: the editor's gizmo pass, OnDrawGizmos on every active object.</summary>
        public static void DrawAll()
        {
            drawn.Clear();
            color = Color.white;
            PlayerLoop.SendToAll("OnDrawGizmos");
        }
    }
}
