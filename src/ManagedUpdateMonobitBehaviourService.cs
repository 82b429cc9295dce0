using System.Collections.Generic;

/// <summary>
/// Calls the managed update methods of every registered ManagedUpdateMonobitBehaviour from one Update
/// and FixedUpdate. Entries may register or leave while the list is being walked.
/// </summary>
public class ManagedUpdateMonobitBehaviourService : SceneSingletonMonoBehaviour<ManagedUpdateMonobitBehaviourService>
{
    public List<ManagedUpdateMonobitBehaviour> updateList = new List<ManagedUpdateMonobitBehaviour>();

    void Update()
    {
        foreach (var entry in updateList.ToArray())
        {
            entry.ManagedUpdate();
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
