/*
 * Turns this ground's scrolling sprite layers on and off together, and on Awake clones an optional
 * day-night controller prefab as a child.
 */
using UnityEngine;

public class Ground : MonoBehaviour
{

    [SerializeField]
    private MultiChildSpritesScroll[] multiChileSpriteScrolls = null;

    [SerializeField]
    private RandomSpriteScroll[] randomSpriteScrolls = null;

    [SerializeField]
    private GameObject dayNightControllerPrefab = null;


    public void StartScroll()
    {
        // Both serialized arrays must be assigned; every listed scroll component is enabled, so
        // its per-frame work starts.
        for (int i = 0; i < multiChileSpriteScrolls.Length; i++)
        {
            multiChileSpriteScrolls[i].enabled = true;
        }

        for (int i = 0; i < randomSpriteScrolls.Length; i++)
        {
            randomSpriteScrolls[i].enabled = true;
        }
    }

    public void StopScroll()
    {
        for (int i = 0; i < multiChileSpriteScrolls.Length; i++)
        {
            multiChileSpriteScrolls[i].enabled = false;
        }

        for (int i = 0; i < randomSpriteScrolls.Length; i++)
        {
            randomSpriteScrolls[i].enabled = false;
        }
    }

    void Awake()
    {
        if (dayNightControllerPrefab != null)
        {
            var go = Instantiate(dayNightControllerPrefab);
            Debug.Log(go);
            // Passing false keeps the clone's local transform values relative to this ground.
            go.transform.SetParent(transform, false);
        }
    }



}
