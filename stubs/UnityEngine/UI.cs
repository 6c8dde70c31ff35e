// Stand-in for UnityEngine.UI (Unity engine): components keeping real state — Text with a measured
// preferred size, Image, Selectable/Button/Toggle/ToggleGroup, ScrollRect, InputField, Dropdown —
// and the canvas and layout components the scripts configure.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }

        /// <summary>Fades the CanvasRenderer alpha from its current value over duration seconds.</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            var r = canvasRenderer;
            float from = r.alpha, t = 0f;
            Action<float, float> tick = null;
            tick = (dt, udt) =>
            {
                t += ignoreTimeScale ? udt : dt;
                if (!r)
                {
                    Engine.Ticked -= tick;
                    return;
                }
                r.alpha = duration <= 0f ? alpha : Mathf.Lerp(from, alpha, t / duration);
                if (t >= duration)
                {
                    Engine.Ticked -= tick;
                }
            };
            Engine.Ticked += tick;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public Sprite sprite;
        public Type type;
        public float fillAmount = 1f;
    }

    public class Text : MaskableGraphic
    {
        public string m_Text = "";
        public int fontSize = 14;
        public TextAnchor alignment;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        static string Plain(string s)
        {
            return Regex.Replace(s, "<[^>]*>", "");
        }

        /// <summary>Width of the longest line, half the font size a character.</summary>
        public virtual float preferredWidth
        {
            get { return Plain(text).Split('\n').Max(l => l.Length) * fontSize * 0.5f; }
        }

        /// <summary>Lines wrapped at the rect's width, 1.15 font sizes a line.</summary>
        public virtual float preferredHeight
        {
            get
            {
                var w = rectTransform != null ? rectTransform.rect.width : 0f;
                int perLine = w > 0f ? Math.Max(1, (int)(w / (fontSize * 0.5f))) : int.MaxValue;
                int lines = Plain(text).Split('\n').Sum(l => Math.Max(1, (l.Length + perLine - 1) / perLine));
                return lines * fontSize * 1.15f;
            }
        }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsActive() && m_Interactable && EventSystem.current)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable)
            {
                m_OnClick.Invoke();
            }
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            OnPointerClick(null);
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        public bool m_IsOn;
        public ToggleGroup m_Group;

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null)
                {
                    m_Group.UnregisterToggle(this);
                }
                m_Group = value;
                if (m_Group != null && IsActive())
                {
                    m_Group.RegisterToggle(this);
                    if (m_IsOn)
                    {
                        m_Group.NotifyToggleOn(this);
                    }
                }
            }
        }

        void OnEnable()
        {
            group = m_Group;
        }

        void OnDisable()
        {
            if (m_Group != null)
            {
                m_Group.UnregisterToggle(this);
            }
        }

        /// <summary>A change raises onValueChanged; turning on switches the group's others off.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                if (m_Group != null && IsActive())
                {
                    if (m_IsOn || !m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)
                    {
                        m_IsOn = true;
                        m_Group.NotifyToggleOn(this);
                    }
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable)
            {
                isOn = !isOn;
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        internal List<Toggle> __toggles = new List<Toggle>();

        public void RegisterToggle(Toggle toggle)
        {
            if (!__toggles.Contains(toggle))
            {
                __toggles.Add(toggle);
            }
        }

        public void UnregisterToggle(Toggle toggle)
        {
            __toggles.Remove(toggle);
        }

        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in __toggles.ToArray())
            {
                if (t != toggle && t)
                {
                    t.isOn = false;
                }
            }
        }

        public bool AnyTogglesOn()
        {
            return __toggles.Any(t => t && t.isOn);
        }
    }

    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set { m_NormalizedPosition = value; }
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        /// <summary>Moves the normalized position by the drag over the scrollable extent.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            var view = viewport != null ? viewport.rect.size : ((RectTransform)transform).rect.size;
            var size = content != null ? content.rect.size : view;
            if (horizontal)
            {
                m_NormalizedPosition.x = Mathf.Clamp01(m_NormalizedPosition.x - eventData.delta.x / Mathf.Max(1f, size.x - view.x));
            }
            if (vertical)
            {
                m_NormalizedPosition.y = Mathf.Clamp01(m_NormalizedPosition.y - eventData.delta.y / Mathf.Max(1f, size.y - view.y));
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }

        public virtual void OnScroll(PointerEventData eventData)
        {
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public string m_Text = "";
        public Text textComponent;
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (value != m_Text)
                {
                    m_Text = value;
                    if (textComponent != null)
                    {
                        textComponent.text = value;
                    }
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text = "";
            public Sprite image;
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        public List<OptionData> options = new List<OptionData>();
        public Text captionText;
        public int m_Value;
        public DropdownEvent onValueChanged = new DropdownEvent();

        public int value
        {
            get { return m_Value; }
            set
            {
                value = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1));
                if (value != m_Value)
                {
                    m_Value = value;
                    RefreshShownValue();
                    onValueChanged.Invoke(m_Value);
                }
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (var o in options)
            {
                this.options.Add(new OptionData { text = o });
            }
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
            {
                captionText.text = m_Value < options.Count ? options[m_Value].text : "";
            }
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScreenMatchMode
        {
            MatchWidthOrHeight,
            Expand,
            Shrink
        }

        public Vector2 referenceResolution = new Vector2(800f, 600f);
        public float matchWidthOrHeight;
        public ScreenMatchMode screenMatchMode;
    }

    public class GraphicRaycaster : UIBehaviour
    {
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        public FitMode horizontalFit;
        public FitMode verticalFit;
    }

    public class LayoutElement : UIBehaviour
    {
        public float m_PreferredWidth = -1f;
        public float m_PreferredHeight = -1f;

        public virtual float preferredWidth
        {
            get { return m_PreferredWidth; }
            set { m_PreferredWidth = value; }
        }

        public virtual float preferredHeight
        {
            get { return m_PreferredHeight; }
            set { m_PreferredHeight = value; }
        }
    }
}
