using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads every sprite of a Resources atlas and hands them out by name; an unknown name gives null.
/// </summary>
public class SpriteLoader : IDisposable
{
    private readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

    public SpriteLoader(string atlasResourcesPath)
    {
        foreach (var sprite in Resources.LoadAll<Sprite>(atlasResourcesPath))
        {
            sprites[sprite.name] = sprite;
        }
    }

    public Sprite GetSprite(string spriteName)
    {
        Sprite sprite;
        sprites.TryGetValue(spriteName, out sprite);
        return sprite;
    }

    public void Dispose()
    {
        sprites.Clear();
    }
}
