using UnityEngine;

/// <summary>
/// Scrolls a row of child sprites, each width apart, to the left at speed units a second; a child
/// that has moved a width past the left end comes back at the right end of the row.
/// </summary>
public class MultiChildSpritesScroll : MonoBehaviour
{
    [SerializeField]
    private float speed = 1.0f;

    [SerializeField]
    private float width = 1.0f;

    void Update()
    {
        float rowWidth = width * transform.childCount;
        foreach (Transform child in transform)
        {
            Vector3 pos = child.localPosition;
            pos.x -= speed * Time.deltaTime;
            if (pos.x < -width)
            {
                pos.x += rowWidth;
            }
            child.localPosition = pos;
        }
    }
}
