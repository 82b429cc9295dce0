/*
 * Capture net: its first child's collider events are forwarded through onHit, mode switches the
 * child sprite, and onReset fires once per disable before being cleared.
 */
using UnityEngine;
using System;
using UniRx;
using Extention;

public class Net : MonoBehaviour
{
    [SerializeField] private Sprite sprite_default = null;
    [SerializeField] private Sprite sprite_hokaku = null;

    private SpriteRenderer spriteRenderer = null;

    [HideInInspector] public Action<Collider2D> onHit;
    [HideInInspector] public Action onReset;
    [HideInInspector] public EntityCharacter srcEntityCharacter = null;
    [HideInInspector] public IDisposable disposable;

    public int mode
    {
        // 0 selects sprite_default; any other value selects sprite_hokaku.
        set { spriteRenderer.sprite = value == 0 ? sprite_default : sprite_hokaku; }
    }

    void Awake()
    {
        // Child 0 must carry both the SpriteRenderer and the Collider2DEvent.
        spriteRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
        transform.GetChild(0).GetComponent<Collider2DEvent>().onCommonEnter = (collider2d) => {
            onHit.Call(collider2d);
        };
    }

    void OnDisable()
    {
        onReset.Call();
        onReset = null;
    }

    void OnDestroy()
    {
        transform.GetChild(0).GetComponent<Collider2DEvent>().onCommonEnter = null;
        // Also disposes whatever subscription a caller stored in disposable.
        this.disposable.SafeDispose();
        onHit = null;
    }
}
