// Stand-in for Unity's UnityEngine.UI (uGUI package): graphics as plain holders (a RawImage logs the texture it is given); Selectable/Button/Toggle/ToggleGroup/Slider/ScrollRect with real values, events and interactable state.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.CoolSlider { internal static class NamespaceMarker { } }

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour { public Color color = Color.white; }
    public abstract class MaskableGraphic : Graphic { }
    public class Text : MaskableGraphic { public string text = ""; public Font font; }
    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        /// <summary>The texture shown; a change is logged (there is no screen to show it).</summary>
        public Texture texture { get => m_Texture; set { if (m_Texture != value) Debug.Log("RawImage " + name + ": " + (value ? value.name : "none")); m_Texture = value; } }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        private float m_FillAmount = 1;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        /// <summary>
        /// This stub's body is empty, unlike Unity, which resizes the image's rect to the sprite's
        /// native pixel size.
        /// </summary>
        public void SetNativeSize() { }
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, disabledColor;
        public static ColorBlock defaultColorBlock => new ColorBlock { normalColor = Color.white, disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) };
    }

    public class Selectable : UIBehaviour
    {
        private bool m_Interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public virtual bool IsInteractable() => m_Interactable;

        /// <summary>Host hook: a finger pressed and released on this control; false if inactive or not interactable.</summary>
        internal bool Press()
        {
            if (!IsActive() || !IsInteractable()) return false;
            var es = EventSystem.current;
            if (es) es.SetSelectedGameObject(gameObject);
            if (this is IPointerClickHandler h) h.OnPointerClick(new PointerEventData(es));
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) m_OnClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();
        private ToggleGroup m_Group;
        private bool m_IsOn;

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                bool grouped = m_Group && m_Group.IsActive() && IsActive();
                // A group that may not be all off keeps its only lit toggle on.
                if (!value && grouped && !m_Group.allowSwitchOff && !m_Group.AnyOtherOn(this)) return;
                m_IsOn = value;
                if (value && grouped) m_Group.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }

        public ToggleGroup group
        {
            get => m_Group;
            set { if (m_Group) m_Group.Unregister(this); m_Group = value; Join(); }
        }

        void Join() { if (m_Group && IsActive()) { m_Group.Register(this); if (m_IsOn) m_Group.NotifyToggleOn(this); } }
        protected override void OnEnable() => Join();
        protected override void OnDisable() { if (m_Group) m_Group.Unregister(this); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        [NonSerialized] private readonly List<Toggle> _toggles = new List<Toggle>();
        internal void Register(Toggle t) { if (!_toggles.Contains(t)) _toggles.Add(t); }
        internal void Unregister(Toggle t) => _toggles.Remove(t);
        internal bool AnyOtherOn(Toggle t) => _toggles.Exists(o => o != t && o.isOn);
        internal void NotifyToggleOn(Toggle t) { foreach (var o in _toggles.ToArray()) if (o != t) o.isOn = false; }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        private float m_MinValue, m_MaxValue = 1, m_Value;
        public SliderEvent onValueChanged = new SliderEvent();
        public virtual float value
        {
            get => m_Value;
            set { float v = Mathf.Clamp(value, m_MinValue, m_MaxValue); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        /// <summary>
        /// In this stub this is a plain field, so setting it moves nothing, unlike Unity, where
        /// setting the scroll position moves the content.
        /// </summary>
        public Vector2 normalizedPosition;
    }
}
