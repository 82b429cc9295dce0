using System;
using UniRx;
using UnityEngine;

public static class Util
{
    /// <summary>
    /// Each frame, the seconds of game time since this was called.
    /// </summary>
    public static IObservable<float> RxElapsedUpdate()
    {
        float startTime = Time.time;
        return Observable.EveryUpdate().Select(_ => Time.time - startTime);
    }

    /// <summary>
    /// A black texture of the given size whose alpha is alpha0to255 / 255.
    /// </summary>
    public static Texture2D NewTransparentTexture2D(int width, int height, int alpha0to255)
    {
        var texture = new Texture2D(width, height);
        var color = new Color(0f, 0f, 0f, alpha0to255 / 255f);
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                texture.SetPixel(x, y, color);
            }
        }
        texture.Apply();
        return texture;
    }
}
