using UnityEngine;

/// <summary>
/// Fix-up on the WW model: holds the part at the world rotation it started with, so it does not
/// tilt with the machine. The lobby preview turns it off, as it spins the model.
/// </summary>
public class BugFixWW : MonoBehaviour
{
    private Quaternion startRotation;

    void Start()
    {
        startRotation = transform.rotation;
    }

    void LateUpdate()
    {
        transform.rotation = startRotation;
    }
}
