/// <summary>
/// Same registration pattern as ManagedUpdateMonoBehaviour, but built on the MonobitEngine base
/// with ManagedUpdateMonobitBehaviourService. Instances join updateList when enabled and leave it
/// when disabled. Awake must run first so the service field is set, and there is no late-update
/// hook.
/// </summary>
public abstract class ManagedUpdateMonobitBehaviour : MonobitEngine.MonoBehaviour
{
    ManagedUpdateMonobitBehaviourService managedUpdateBehaviourService;

    protected virtual void Awake()
    {
        managedUpdateBehaviourService = ManagedUpdateMonobitBehaviourService.Instance;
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

    public virtual void ManagedFixedUpdate()
    {
    }
}
