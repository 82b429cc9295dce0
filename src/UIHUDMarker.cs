/*
 * Exposes the text and colour of a UILabel on the child named "MogMeter", which Awake looks up.
 * Using either property before Awake has run fails, because the label is still null.
 */
using UnityEngine;

public class UIHUDMarker : MonoBehaviour
{
    UILabel label;

    public string text
    {
        get { return label.text; }
        set { label.text = value; }
    }

    public Color textColor
    {
        get { return label.color; }
        set { label.color = value; }
    }

    void Awake()
    {
        label = transform.Find( "MogMeter" ).GetComponent<UILabel>();
    }
}
