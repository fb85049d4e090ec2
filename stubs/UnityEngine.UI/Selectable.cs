// Stand-in for Unity's UI controls (UnityEngine.UI.Selectable, ColorBlock, Button, Toggle,
// Slider, InputField): they hold their values and invoke their listeners when a value changes or
// they are clicked; pointer presses run the state transition. Nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        [SerializeField]
        private Color m_NormalColor;
        [SerializeField]
        private Color m_DisabledColor;

        public Color normalColor
        {
            get { return m_NormalColor; }
            set { m_NormalColor = value; }
        }

        public Color disabledColor
        {
            get { return m_DisabledColor; }
            set { m_DisabledColor = value; }
        }
    }

    // A control sits on a RectTransform, as its graphic does in every scene.
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public enum Transition
        {
            None,
            ColorTint
        }

        protected enum SelectionState
        {
            Normal,
            Pressed,
            Disabled
        }

        [SerializeField]
        private bool m_Interactable = true;
        [SerializeField]
        private Transition m_Transition = Transition.ColorTint;
        /// <summary>
        /// Here the disabled colour is opaque mid-grey. Unity's default colour block uses a
        /// lighter, half-transparent grey.
        /// </summary>
        [SerializeField]
        private ColorBlock m_Colors = new ColorBlock { normalColor = Color.white, disabledColor = Color.gray };
        private Graphic m_TargetGraphic;

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value)
                {
                    return;
                }
                // Unlike Unity, turning this off while the object is selected does not clear the
                // event system's selection.
                m_Interactable = value;
                DoStateTransition(value ? SelectionState.Normal : SelectionState.Disabled, false);
            }
        }

        public Transition transition
        {
            get { return m_Transition; }
            set { m_Transition = value; }
        }

        public ColorBlock colors
        {
            get { return m_Colors; }
            set { m_Colors = value; }
        }

        // The graphic that a scene would wire: the Image on the same object, added when missing.
        public Image image
        {
            get
            {
                if (m_TargetGraphic == null)
                {
                    m_TargetGraphic = GetComponent<Image>() ?? gameObject.AddComponent<Image>();
                }
                return m_TargetGraphic as Image;
            }
            set { m_TargetGraphic = value; }
        }

        /// <summary>
        /// Only the control's own flag counts here. Unity also gives false when a parent
        /// CanvasGroup does not allow interaction.
        /// </summary>
        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }

        public virtual void Select()
        {
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }

        /// <summary>
        /// The body is empty here, so no state ever tints anything. In Unity, with the ColorTint
        /// transition, it tints the target graphic with the colour block's colour for that state.
        /// </summary>
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
        }

        /// <summary>
        /// Any pointer button starts a press here. Unity reacts only to the left button, and it
        /// also selects the control on press.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                DoStateTransition(SelectionState.Pressed, false);
            }
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (IsActive())
            {
                DoStateTransition(IsInteractable() ? SelectionState.Normal : SelectionState.Disabled, false);
            }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                m_OnClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();

        [SerializeField]
        private bool m_IsOn;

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
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public class Slider : Selectable
    {
        [SerializeField]
        private float m_MinValue;
        [SerializeField]
        private float m_MaxValue = 1f;
        [SerializeField]
        private float m_Value;

        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                m_MinValue = value;
                this.value = m_Value;
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
                this.value = m_Value;
            }
        }

        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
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
        private string m_Text = string.Empty;
        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField]
        private SubmitEvent m_OnEndEdit = new SubmitEvent();
        private Graphic m_Placeholder;

        public string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? string.Empty;
                if (m_Text == newText)
                {
                    return;
                }
                m_Text = newText;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        // The hint text that a scene would wire: a child object with a Text, made when missing.
        public Graphic placeholder
        {
            get
            {
                if (m_Placeholder == null)
                {
                    GameObject child = new GameObject("Placeholder");
                    child.transform.SetParent(transform, false);
                    m_Placeholder = child.AddComponent<Text>();
                }
                return m_Placeholder;
            }
            set { m_Placeholder = value; }
        }
    }
}
