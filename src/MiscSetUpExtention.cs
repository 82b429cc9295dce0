/*
 * Sprite alpha helper plus a wrapper that registers a parent constraint with the scene's
 * Constraint2DService. SetUp must run before ConstraintParent is used, or the stored service is
 * still null.
 */
using UnityEngine;
public static class MiscSetUpExtention 
{
    /// <summary>
    /// A single static colour shared by every SetAlpha call, edited and written back because
    /// SpriteRenderer.color returns a copy.
    /// </summary>
    static Color cacheColor;

    static Constraint2DService constraint2dservice;

    public static void SetUp()
    {
        constraint2dservice = SceneSingletonMonoBehaviour<Constraint2DService>.Instance;
    }

    public static void SetAlpha(this SpriteRenderer self,float alpha)
    {
        cacheColor = self.color;
        cacheColor.a = alpha;
        self.color = cacheColor;
    }

    /// <summary>
    /// Transform 이 부모의 offset에  zOffset(Angle)만큼 떨어진다.
    /// </summary>
    /// <param name="zOffset"> zOffset angle >> 0~ Pi(3.14F) </param>
    public static void ConstraintParent(this Transform self,Transform parent, float zOffset)
    {
        // Only registers the pair with the service, which keeps its own list of constraints.
        constraint2dservice.Add(self, parent, zOffset);
    }
}
