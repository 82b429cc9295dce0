/*
 * Base class for components driven by ManagedUpdateMonoBehaviourService. Each instance sits in the
 * service's updateList while enabled and removes itself when disabled. Subclasses override the
 * managed update, late-update and fixed-update hooks.
 */
using UnityEngine;

public abstract class ManagedUpdateMonoBehaviour : MonoBehaviour
{
    ManagedUpdateMonoBehaviourService managedUpdateBehaviourService;

    /// <summary>
    /// Subclasses that override Awake must call base.Awake; otherwise the service field is null
    /// when OnEnable runs.
    /// </summary>
    protected virtual void Awake()
    {
        managedUpdateBehaviourService = ManagedUpdateMonoBehaviourService.Instance;
    }

    protected virtual void OnEnable()
    {
        managedUpdateBehaviourService.updateList.Add(this);
    }

    protected virtual void OnDisable()
    {
        managedUpdateBehaviourService.updateList.Remove(this);
    }

    protected virtual void OnDestroy()
    {
    }

    public virtual bool ManagedUpdate()
    {
        return true;
    }

    public virtual void ManagedLateUpdate()
    {
    }

    public virtual void ManagedFixedUpdate()
    {
    }
}
