// Stand-in for NGUI's scroll views, render-texture widget and root: UIScrollView moves its content
// by Scroll, UICenterOnChild snaps the child nearest the view's centre onto it, UIDragScrollView
// names the view that a drag moves, UITexture shows a texture and UIRoot holds the UI's height.
using System.Linq;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    /// <summary>Units the content moves a unit of Scroll delta.</summary>
    public float scrollWheelFactor = 100f;

    /// <summary>Moves the content (the children) by delta, downward for a positive delta as a wheel does.</summary>
    public void Scroll(float delta)
    {
        foreach (Transform child in transform) child.localPosition += new Vector3(0f, -delta * scrollWheelFactor, 0f);
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public GameObject centeredObject { get; private set; }

    /// <summary>Moves the content so that the active grandchild nearest the centre sits on it.</summary>
    public void Recenter()
    {
        Transform nearest = transform.Cast<Transform>().SelectMany(c => c.Cast<Transform>())
            .Where(t => t.gameObject.activeSelf)
            .OrderBy(t => Mathf.Abs(transform.worldToLocalMatrix.MultiplyPoint3x4(t.position).y)).FirstOrDefault();
        if (nearest == null) return;
        float offset = transform.worldToLocalMatrix.MultiplyPoint3x4(nearest.position).y;
        foreach (Transform child in transform) child.localPosition -= new Vector3(0f, offset, 0f);
        centeredObject = nearest.gameObject;
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
    public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

public class UIRoot : MonoBehaviour
{
    public int minimumHeight = 750;
}
