using UnityEngine;

/// <summary>
/// Fix-up on the TNK model: holds the part zOffset ahead in depth, so it draws in front of the
/// rest of the model. The lobby preview sets its own offset.
/// </summary>
public class BugFixTNK : MonoBehaviour
{
    public float zOffset;

    void LateUpdate()
    {
        var position = transform.localPosition;
        position.z = zOffset;
        transform.localPosition = position;
    }
}
