// Stand-in for uGUI (UnityEngine.UI): Image, RawImage, Text, Button, Toggle, Slider, InputField,
// Dropdown and the Canvas. Nothing is drawn; their events fire as Unity's do when the host clicks,
// types, chooses or slides.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public Color color { get => m_Color; set => m_Color = value; }
    }

    /// <summary>
    /// Has no sprite, unlike uGUI's Image, which draws an assigned Sprite.
    /// </summary>
    public class Image : Graphic { }

    public class RawImage : Graphic
    {
        [SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);
        public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = string.Empty;
        public string text { get => m_Text; set => m_Text = value ?? string.Empty; }
    }

    /// <summary>
    /// Has no interactable flag, transition or navigation, unlike uGUI's Selectable.
    /// </summary>
    public class Selectable : MonoBehaviour { }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => m_OnClick;
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get => m_Value;
            set
            {
                // The value is stored as given, unlike uGUI, whose Slider clamps it to its
                // minValue and maxValue (0 to 1 by default) and rounds it when wholeNumbers is
                // set.
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = string.Empty;
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get => m_Text;
            set
            {
                string v = value ?? string.Empty;
                if (m_Text == v) return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] int m_Value;
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();

        public int value
        {
            get => m_Value;
            set
            {
                int v = Mathf.Clamp(value, 0, Mathf.Max(options.Count - 1, 0));
                if (m_Value == v) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
        }

        public void AddOptions(List<string> texts)
        {
            options.AddRange(texts.Select(t => new OptionData(t)));
        }
    }
}

namespace UnityEngine
{
    /// <summary>uGUI's Canvas (UnityEngine namespace): the camera-space plane distance is only held.</summary>
    public class Canvas : Behaviour
    {
        public float planeDistance = 100f;
    }
}
