using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps each added transform on its parent's position, turned by the parent's z angle plus its
/// offset, without parenting it.
/// </summary>
public class Constraint2DService : SceneSingletonMonoBehaviour<Constraint2DService>
{
    class Constraint
    {
        public Transform self;
        public Transform parent;
        public float zOffset;
    }

    readonly List<Constraint> constraints = new List<Constraint>();

    /// <param name="zOffset">angle in radians, 0 to Pi</param>
    public void Add(Transform self, Transform parent, float zOffset)
    {
        constraints.Add(new Constraint { self = self, parent = parent, zOffset = zOffset });
    }

    void LateUpdate()
    {
        constraints.RemoveAll(c => c.self == null || c.parent == null);
        foreach (var c in constraints)
        {
            c.self.position = c.parent.position;
            c.self.eulerAngles = new Vector3(0f, 0f, c.parent.eulerAngles.z + c.zOffset * Mathf.Rad2Deg);
        }
    }
}
