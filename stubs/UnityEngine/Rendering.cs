// Stand-in for Unity's renderers, TextMesh and cameras: data holders only, nothing is drawn; a camera maps
// viewport points to the world by its orthographic projection.
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];

        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set => sharedMaterials = new[] { value };
        }

        /// <summary>Sets the renderer's material (no per-renderer copy is made here).</summary>
        public Material material { set => sharedMaterial = value; }

        internal MaterialPropertyBlock propertyBlock;

        public void SetPropertyBlock(MaterialPropertyBlock properties) => propertyBlock = properties;
    }

    /// <summary>Shader values by property id, kept for the renderer it is set on.</summary>
    public class MaterialPropertyBlock
    {
        internal readonly System.Collections.Generic.Dictionary<int, Vector4> vectors = new System.Collections.Generic.Dictionary<int, Vector4>();

        public void SetVector(int nameID, Vector4 value) => vectors[nameID] = value;
    }

    public static class Shader
    {
        static readonly System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();

        /// <summary>One id per property name.</summary>
        public static int PropertyToID(string name)
        {
            if (!names.Contains(name)) names.Add(name);
            return names.IndexOf(name);
        }
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>Orthographic: a viewport point (0..1 across, z the distance ahead) in the world.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 p) => transform.position + transform.rotation * new Vector3((p.x - 0.5f) * 2f * orthographicSize * aspect, (p.y - 0.5f) * 2f * orthographicSize, p.z);

        /// <summary>Orthographic: a world point in pixels from the bottom left, z its distance ahead.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((local.x / (2f * orthographicSize * aspect) + 0.5f) * Screen.width, (local.y / (2f * orthographicSize) + 0.5f) * Screen.height, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z));

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
    }

    public enum RenderTextureFormat { ARGB32 }
    public enum RenderTextureReadWrite { Default }

    /// <summary>A texture that a camera renders into; holds its size only.</summary>
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            this.width = width;
            this.height = height;
        }
    }
}
