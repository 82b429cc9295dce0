/*
 * A component exposing single and array fields of ColorPoint and Vector3.
 */
using UnityEngine;

public class ColorPointTester: MonoBehaviour
{
    public ColorPoint point;
    public ColorPoint[] points;

    public Vector3 vector;
    public Vector3[] vectors;
}
