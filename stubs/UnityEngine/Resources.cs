// Stand-in for UnityEngine.Resources: reads the Resources folder of the build output. A .prefab
// file gives a GameObject (PrefabReader), .json/.txt a TextAsset, .png a blank Sprite or Texture2D,
// .wav a placeholder AudioClip, .mat a blank Material; a .atlas file lists the sprite names of an
// atlas, one a line.
// Loaded assets are cached, so a path gives the same object each time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        static string[] Extensions(Type type)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return new[] { ".prefab" };
            if (type == typeof(TextAsset)) return new[] { ".json", ".txt" };
            if (typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite)) return new[] { ".png" };
            if (type == typeof(AudioClip)) return new[] { ".wav" };
            if (type == typeof(Material)) return new[] { ".mat" };
            // Other types try only these five extensions, in this order, so a .mat asset is not
            // found. Unity instead returns whatever asset sits at the path when loading a general
            // type.
            return new[] { ".prefab", ".json", ".txt", ".png", ".wav" };
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            foreach (string ext in Extensions(type))
            {
                string file = Path.Combine(Root, path + ext);
                if (!File.Exists(file)) continue;
                string key = file + "|" + (ext == ".png" ? type.Name : ext);
                if (!cache.TryGetValue(key, out Object asset))
                {
                    asset = Read(file, ext, type);
                    asset.name = Path.GetFileNameWithoutExtension(file);
                    cache[key] = asset;
                }
                return typeof(Component).IsAssignableFrom(type) ? ((GameObject)asset).GetComponent(type) : asset;
            }
            return null;
        }

        static Object Read(string file, string ext, Type type)
        {
            switch (ext)
            {
                case ".prefab": return PrefabReader.Read(file);
                case ".json":
                case ".txt": return new TextAsset(File.ReadAllText(file));
                case ".wav": return new AudioClip();
                case ".mat": return new Material();
                default: return type == typeof(Sprite) ? new Sprite() : (Object)new Texture2D(1, 1);
            }
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string atlas = Path.Combine(Root, path + ".atlas");
            if (typeof(T) == typeof(Sprite) && File.Exists(atlas))
            {
                string key = atlas + "|all";
                if (!cache.ContainsKey(key)) cache[key] = new TextAsset(File.ReadAllText(atlas));
                // Each call makes fresh Sprite objects that carry only a name, unlike Unity, where
                // the sprites come from the loaded atlas with their texture and rect.
                return ((TextAsset)cache[key]).text.Split('\n').Select(n => n.Trim()).Where(n => n.Length > 0)
                    .Select(n => (T)(Object)new Sprite { name = n }).ToArray();
            }
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load<T>(Path.ChangeExtension(Path.GetRelativePath(Root, f), null).Replace('\\', '/')))
                .Where(a => a != null).Distinct().ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest { asset = Load<T>(path) };
        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest { asset = Load(path, type) };

        internal static void ClearCache() => cache.Clear();
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
