// Stand-in for NGUI's UICamera: it sits on the camera that draws the UI; fallThrough is the object
// that gets the touches that no widget takes.
using System.Linq;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static GameObject fallThrough;

    public static Camera mainCamera => FindObjectsOfType<UICamera>().Select(c => c.GetComponent<Camera>()).FirstOrDefault(c => c != null);
}
