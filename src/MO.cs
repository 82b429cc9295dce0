/*
 * Base map object. Start routes every attached collider event to record the other object and raise
 * onCollided with this object, and OnDestroy unhooks those events.
 */
using System;
using MonobitEngine;
using UnityEngine;
using Extention;

public class MO : UnityEngine.MonoBehaviour
{
    public eMapObject mapObjectEnum;

    public Collider2DEvent[] collider2dEvents;
    public float attack;

    [HideInInspector] public GameObject belongingChunkObject;
    [HideInInspector] public int belongingIndex = -1;
    [HideInInspector] public GameObject lastCollidedObject;
    [HideInInspector] public bool isReleasing;

    protected virtual void Start()
    {
        // Any exception while wiring, such as an unset collider2dEvents array, is logged with the
        // object name instead of stopping Start.
        try
        {
            foreach (var collider2d in collider2dEvents)
            {
                collider2d.onCommonEnter = (coll) =>
                {
                    lastCollidedObject = coll.gameObject;
                    onCollided.Call(this);
                };
            }
        }
        catch(Exception e)
        {
            Debug.LogError(e.Message + " @ " + this.name);
        }
    }

    public Action<MO> onCollided;

    protected virtual void OnDestroy()
    {
        onCollided = null;

        // Runs after onCollided is cleared, so a missing array still leaves no subscriber behind.
        if (collider2dEvents == null) return;
        foreach (var collider2d in collider2dEvents)
        {
            collider2d.onCommonEnter = null;
        }
    }
}
