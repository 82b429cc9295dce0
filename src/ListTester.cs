/*
 * A component exposing array fields of several element types, beside one int.
 */
using UnityEngine;

public class ListTester: MonoBehaviour
{
    public int[] integers;
    public Vector3[] vectors;
    public ColorPoint[] colorPoints;
    public Transform[] objects;
    public int notAList;
}
