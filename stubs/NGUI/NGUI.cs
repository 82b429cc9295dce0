// Stand-in for NGUI, the part the game calls: the widgets (UILabel, UISprite, UI2DSprite), UIButton
// and UIToggle (run on the OnClick message that a click sends), UIScrollBar, UIGrid (Reposition lays
// the active children out by cell size and maxPerLine), UIPanel and NGUITools.AddChild. Nothing is
// drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    [SerializeField] Color mColor = Color.white;
    public Color color { get => mColor; set => mColor = value; }
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = string.Empty;
    public string text { get => mText; set => mText = value ?? string.Empty; }
}

public class UISprite : UIWidget { }

public class UI2DSprite : UIWidget
{
    public Sprite sprite2D;
    /// <summary>How much of a filled sprite shows, 0 to 1.</summary>
    public float fillAmount = 1f;
}

public class UIPanel : MonoBehaviour
{
    public int depth;
}

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public Color defaultColor = Color.white;

    /// <summary>A disabled button ignores clicks.</summary>
    void OnClick()
    {
        if (enabled) EventDelegate.Execute(onClick);
    }
}

public class UIToggle : MonoBehaviour
{
    [SerializeField] bool mIsActive;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    public bool value
    {
        get => mIsActive;
        set
        {
            if (mIsActive == value) return;
            mIsActive = value;
            EventDelegate.Execute(onChange);
        }
    }

    void OnClick()
    {
        if (enabled) value = !value;
    }
}

public class UIScrollBar : MonoBehaviour
{
    [SerializeField] float mValue;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    /// <summary>0 to 1; a change runs onChange.</summary>
    public float value
    {
        get => mValue;
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue == v) return;
            mValue = v;
            EventDelegate.Execute(onChange);
        }
    }
}

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    /// <summary>Cells a row; 0 puts every child in one row.</summary>
    public int maxPerLine;

    public void Reposition()
    {
        int i = 0;
        foreach (Transform child in transform.Cast<Transform>().Where(c => c.gameObject.activeSelf))
        {
            int column = maxPerLine > 0 ? i % maxPerLine : i;
            int row = maxPerLine > 0 ? i / maxPerLine : 0;
            child.localPosition = new Vector3(column * cellWidth, -row * cellHeight, child.localPosition.z);
            i++;
        }
    }
}

public static class NGUITools
{
    /// <summary>A copy of the prefab under parent, at its origin, on the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        go.layer = parent.layer;
        return go;
    }
}
