// Stand-in for UnityEngine.UI's controls (Selectable, Button, Toggle, ToggleGroup, Slider, Scrollbar, InputField):
// plain stand-in of the Unity engine, written from the game's callers. PointerInput sends them the player's pointer events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color pressedColor;

        public static ColorBlock defaultColorBlock
        {
            get { return new ColorBlock { normalColor = Color.white, pressedColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 1f) }; }
        }
    }

    public class Selectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;

        /// <summary>Interactable, and no enabled CanvasGroup above it says otherwise.</summary>
        public bool IsInteractable()
        {
            if (!interactable)
                return false;
            // Unity stops this climb at a CanvasGroup with ignoreParentGroups set; this stub
            // checks the CanvasGroups of every ancestor.
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Unity acts only on the left button, skips selection when the navigation mode is None and
        /// starts the pressed colour transition; this stub selects on any button and changes no
        /// colour.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsInteractable())
                EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>
        /// Empty here; Unity clears its pointer-down state and updates the colour transition on
        /// release.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// Unity's Button and Toggle ignore clicks from any but the left button; this stub's Button
        /// and Toggle do not check which button it was.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable())
                onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        bool m_IsOn;
        public ToggleGroup group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>Setting a new value fires onValueChanged; in a group, turning one on turns the others off, and the
        /// last one on stays on unless the group allows switching off.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                    return;
                bool grouped = group != null && group.isActiveAndEnabled && isActiveAndEnabled;
                if (!value && grouped && !group.allowSwitchOff && !group.Members().Any(t => t != this && t.isOn))
                    return;
                m_IsOn = value;
                if (value && grouped)
                {
                    foreach (Toggle other in group.Members().Where(t => t != this).ToList())
                        other.isOn = false;
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable())
                isOn = !isOn;
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        public bool allowSwitchOff;

        /// <summary>The active and enabled toggles in the scene whose group is this one.</summary>
        internal IEnumerable<Toggle> Members()
        {
            return Engine.AllSceneObjects().SelectMany(go => go.GetComponents<Toggle>()).Where(t => t.group == this && t.isActiveAndEnabled);
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        public float minValue;
        public float maxValue = 1f;
        [SerializeField]
        float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();

        /// <summary>Clamped to [minValue, maxValue]; a change fires onValueChanged.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (m_Value == v)
                    return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        float m_Value;
        public ScrollEvent onValueChanged = new ScrollEvent();

        /// <summary>Clamped to [0, 1]; a change fires onValueChanged.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (m_Value == v)
                    return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        string m_Text = string.Empty;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();

        /// <summary>A change fires onValueChanged, also when set by code.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (m_Text == v)
                    return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
