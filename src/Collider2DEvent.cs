/*
 * Relays a 2D collider's trigger and collision messages to assignable callbacks. Both kinds feed
 * shared enter, stay and exit callbacks and a contact counter, so callers can ask whether anything
 * touches this collider. Collision messages then also fire their own callbacks, after the shared
 * ones.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class Collider2DEvent : MonoBehaviour
{
    public bool IsTrigger { get { return mycollider.isTrigger; } set { mycollider.isTrigger = value; } }
    /// <summary>
    /// True while at least one enter has not yet been matched by an exit, counting triggers and
    /// collisions alike.
    /// </summary>
    public bool IsColliding { get { return commonEnterCount > 0; } }
    public Collider2D mycollider { get; private set; }

    int commonEnterCount = 0;

    public System.Action<Collider2D>
    onCommonEnter, onCommonStay, onCommonExit;

    public System.Action<Collision2D>
    onCollisionEnter, onCollisionStay, onCollisionExit;

    /// <summary>
    /// Drops every subscriber; OnDestroy runs it too, so the delegates stop referencing outside
    /// objects.
    /// </summary>
    public void ClearCallBackReference()
    {
        onCommonEnter = onCommonStay = onCommonExit = null;
        onCollisionEnter = onCollisionStay = onCollisionExit = null;
    }

    private void OnDestroy()
    {
        ClearCallBackReference();
    }

    void Awake()
    {
        // Set in Awake, so IsTrigger and mycollider cannot be used before then.
        mycollider = transform.GetComponent<Collider2D>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        OnCommonEnter2D(other);
    }

    void OnTriggerStay2D(Collider2D other)
    {
        OnCommonStay2D(other);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        OnCommonExit2D(other);
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        OnCommonEnter2D(coll.collider);

        onCollisionEnter.Call(coll);
    }

    void OnCollisionStay2D(Collision2D coll)
    {
        OnCommonStay2D(coll.collider);

        onCollisionStay.Call(coll);
    }

    void OnCollisionExit2D(Collision2D coll)
    {
        OnCommonExit2D(coll.collider);

        onCollisionExit.Call(coll);
    }

    void OnCommonEnter2D(Collider2D other)
    {
        commonEnterCount++;

        onCommonEnter.Call(other);
    }

    void OnCommonStay2D(Collider2D other)
    {
        onCommonStay.Call(other);
    }

    void OnCommonExit2D(Collider2D other)
    {
        // One exit a contact, so IsColliding stays true while another contact goes on.
        commonEnterCount--;

        onCommonExit.Call(other);
    }
}
