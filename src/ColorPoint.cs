/*
 * Serializable data holding a colour together with a position vector.
 */
using System;
using UnityEngine;

[Serializable]
public class ColorPoint
{
    public Color color;
    public Vector3 position;
}
