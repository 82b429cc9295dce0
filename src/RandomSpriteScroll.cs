using UnityEngine;

/// <summary>
/// Scrolls the child sprites to the left at speed units a second; a child that passes minX comes
/// back at maxX at a random height between minY and maxY.
/// </summary>
public class RandomSpriteScroll : MonoBehaviour
{
    [SerializeField]
    private float speed = 1.0f;

    [SerializeField]
    private float minX = -10.0f;

    [SerializeField]
    private float maxX = 10.0f;

    [SerializeField]
    private float minY = 0.0f;

    [SerializeField]
    private float maxY = 1.0f;

    void Update()
    {
        foreach (Transform child in transform)
        {
            Vector3 pos = child.localPosition;
            pos.x -= speed * Time.deltaTime;
            if (pos.x < minX)
            {
                pos.x = maxX;
                pos.y = Random.Range(minY, maxY);
            }
            child.localPosition = pos;
        }
    }
}
