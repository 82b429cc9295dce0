/*
 * Looks up the Camera component on its own GameObject in Awake.
 */
using UnityEngine;

public class EmergencyPitEdgeOnCameraAdjust : MonoBehaviour
{
    void Awake()
    {
        var cam = transform.GetComponent<Camera>();
    }
}
