// Stand-in for Unity's asset types (TextAsset, Texture, Texture2D, Sprite, AudioClip): data
// holders only; art and sound are blank placeholders.
using System;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        [SerializeField] Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        public void Apply() { }
    }

    public class Sprite : Object { }

    /// <summary>A placeholder clip: it lasts one second.</summary>
    public class AudioClip : Object
    {
        public float length = 1f;
    }
}
