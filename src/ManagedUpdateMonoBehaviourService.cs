using System.Collections.Generic;

/// <summary>
/// Calls the managed update methods of every registered ManagedUpdateMonoBehaviour from one Update,
/// LateUpdate and FixedUpdate. Entries may register or leave while the list is being walked.
/// </summary>
public class ManagedUpdateMonoBehaviourService : SceneSingletonMonoBehaviour<ManagedUpdateMonoBehaviourService>
{
    public List<ManagedUpdateMonoBehaviour> updateList = new List<ManagedUpdateMonoBehaviour>();

    void Update()
    {
        foreach (var entry in updateList.ToArray())
        {
            entry.ManagedUpdate();
        }
    }

    void LateUpdate()
    {
        foreach (var entry in updateList.ToArray())
        {
            entry.ManagedLateUpdate();
        }
    }

    void FixedUpdate()
    {
        foreach (var entry in updateList.ToArray())
        {
            entry.ManagedFixedUpdate();
        }
    }
}
