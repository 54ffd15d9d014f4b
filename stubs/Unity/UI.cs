// Stand-in for Unity's UI (UnityEngine.UI) and UnityEvent (UnityEngine.Events): the components keep
// their state and raise their events as Unity does (setting Slider.value, Toggle.isOn or
// InputField.text to a new value raises onValueChanged; toggles of a ToggleGroup turn each other
// off). Nothing is drawn; a ScrollRect moves its content and nothing else is laid out.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        public void Invoke() { foreach (UnityAction a in m_Calls.ToArray()) a(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in m_Calls.ToArray()) a(arg0); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
        public Font font { get; set; }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public Image image { get; set; }
        public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white };
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> m_Toggles = new List<Toggle>();

        internal void Register(Toggle t) { if (!m_Toggles.Contains(t)) m_Toggles.Add(t); }
        internal void Unregister(Toggle t) { m_Toggles.Remove(t); }
        internal bool AnyOtherOn(Toggle t) { return m_Toggles.Exists(o => o != t && o.isOn); }

        /// <summary>Turns every other toggle of the group off, each raising its own event.</summary>
        internal void NotifyToggleOn(Toggle t)
        {
            foreach (Toggle o in m_Toggles.ToArray()) if (o != t) o.isOn = false;
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        bool m_IsOn;
        ToggleGroup m_Group;

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                m_Group?.Unregister(this);
                m_Group = value;
                m_Group?.Register(this);
                if (m_Group != null && m_IsOn) m_Group.NotifyToggleOn(this);
            }
        }

        /// <summary>A new value raises onValueChanged; in a group, turning one on turns the others off,
        /// and the last one on stays on.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                if (!value && m_Group != null && !m_Group.AnyOtherOn(this)) return;
                m_IsOn = value;
                if (value) m_Group?.NotifyToggleOn(this);
                onValueChanged.Invoke(m_IsOn);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        float m_Value;
        public float maxValue { get; set; } = 1f;

        /// <summary>Clamped to 0..maxValue; a change raises onValueChanged.</summary>
        public virtual float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, 0f, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        string m_Text = "";
        /// <summary>A new text raises onValueChanged.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (v == m_Text) return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        Vector2 m_Normalized;
        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;

        /// <summary>Where the content is scrolled to, 0..1 on each axis (x 0 = left end, y 1 = top end);
        /// setting it moves the content within the view.</summary>
        public Vector2 normalizedPosition
        {
            get { return m_Normalized; }
            set
            {
                m_Normalized = value;
                if (content == null || !(transform is RectTransform view)) return;
                Vector3 p = content.localPosition;
                if (horizontal) p.x = -value.x * Mathf.Max(0f, content.rect.width - view.rect.width);
                if (vertical) p.y = (1f - value.y) * Mathf.Max(0f, content.rect.height - view.rect.height);
                content.localPosition = p;
            }
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>The base of the UI components; Awake is virtual so a component can extend it.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        /// <summary>A UI object has a RectTransform, as Unity's UI components require.</summary>
        protected virtual void Awake()
        {
            if (!(transform is RectTransform)) gameObject.AddComponent<RectTransform>();
        }
    }
}
