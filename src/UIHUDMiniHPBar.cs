/*
 * Wraps three children found by name in Awake: the "Mini-HpBar" sprite whose fill is read and set,
 * a text label and a ranking label. The two labels can only be written.
 */
using UnityEngine;

public class UIHUDMiniHPBar : MonoBehaviour
{
    UILabel label;
    UILabel rankingLabel;
    UI2DSprite sprite;

    public string text
    {
        set { label.text = value; }
    }

    public int ranking
    {
        // The rank is stored as text, so 3 shows as "3".
        set { rankingLabel.text = value.ToString(); }
    }

    public float fillAmount
    {
        get { return sprite.fillAmount; }
        set { sprite.fillAmount = value; }
    }

    void Awake()
    {
        sprite = transform.Find( "Mini-HpBar" ).GetComponent<UI2DSprite>();
        label = transform.Find( "Label-Mini-HpBar" ).GetComponent<UILabel>();
        rankingLabel = transform.Find( "Label-Ranking" ).GetComponent<UILabel>();
    }
}
