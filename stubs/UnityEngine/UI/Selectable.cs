// Stand-in for UnityEngine.UI's selectables (Unity UI package; Unity can't run here): Selectable with its
// navigation, Button, Toggle and ToggleGroup, Slider, ScrollRect, the legacy InputField and Dropdown. Values are
// kept and their events fire as in Unity; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A Toggle joins its ToggleGroup's list only while enabled, so the group's one-on rules reach
    /// only those toggles; every selection change goes through EventSystem.current.
    /// </summary>
    [Serializable]
    public struct Navigation
    {
        public enum Mode { None = 0, Automatic = 3, Explicit = 4 }

        [SerializeField] private Mode m_Mode;
        [SerializeField] private Selectable m_SelectOnUp, m_SelectOnDown, m_SelectOnLeft, m_SelectOnRight;

        public Mode mode { get => m_Mode; set => m_Mode = value; }
        public Selectable selectOnUp { get => m_SelectOnUp; set => m_SelectOnUp = value; }
        public Selectable selectOnDown { get => m_SelectOnDown; set => m_SelectOnDown = value; }
        public Selectable selectOnLeft { get => m_SelectOnLeft; set => m_SelectOnLeft = value; }
        public Selectable selectOnRight { get => m_SelectOnRight; set => m_SelectOnRight = value; }
    }

    /// <summary>Base of the interactive UI elements. Keyboard navigation follows the explicit links only.</summary>
    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private Navigation m_Navigation = new Navigation { mode = Navigation.Mode.Automatic };
        [SerializeField] private bool m_Interactable = true;
        public Graphic targetGraphic;

        public Image image
        {
            get => targetGraphic as Image;
            set => targetGraphic = value;
        }

        public Navigation navigation
        {
            get => m_Navigation;
            set => m_Navigation = value;
        }

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                m_Interactable = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
            }
        }

        /// <summary>Interactable, and not blocked by a CanvasGroup above it.</summary>
        public virtual bool IsInteractable()
        {
            CanvasGroup.Combine(gameObject, out _, out bool groupsAllow, out _);
            return m_Interactable && groupsAllow;
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting)
                return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>Moves the selection along the explicit navigation link of that direction, if any.</summary>
        public virtual void OnMove(AxisEventData eventData)
        {
            if (m_Navigation.mode != Navigation.Mode.Explicit)
                return;
            // Any other direction, MoveDirection.None included, takes the down link here; Unity
            // moves nowhere for None.
            Selectable next = eventData.moveDir switch
            {
                MoveDirection.Left => m_Navigation.selectOnLeft,
                MoveDirection.Right => m_Navigation.selectOnRight,
                MoveDirection.Up => m_Navigation.selectOnUp,
                _ => m_Navigation.selectOnDown
            };
            if (next != null && next.IsActive())
                eventData.selectedObject = next.gameObject;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable() && m_Navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }

        // Colour transitions are not drawn here, so the remaining pointer and selection messages do nothing.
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

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        private void Press()
        {
            if (IsActive() && IsInteractable())
                m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
                Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set => Set(value, true);
        }

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                SetToggleGroup(value);
                if (m_Group != null && m_IsOn && IsActive())
                    m_Group.NotifyToggleOn(this);
            }
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        private void SetToggleGroup(ToggleGroup newGroup)
        {
            m_Group?.UnregisterToggle(this);
            m_Group = newGroup;
            if (newGroup != null && IsActive())
                newGroup.RegisterToggle(this);
        }

        /// <summary>As in Unity: in a group that can't be all off, the last toggle on stays on (and still reports).</summary>
        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
                return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive() && (m_IsOn || !m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, sendCallback);
            }
            if (sendCallback)
                onValueChanged.Invoke(m_IsOn);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(m_Group);
        }

        protected override void OnDisable()
        {
            m_Group?.UnregisterToggle(this);
            base.OnDisable();
        }

        private void InternalToggle()
        {
            if (IsActive() && IsInteractable())
                isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
                InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData) => InternalToggle();
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        private readonly List<Toggle> toggles = new List<Toggle>();

        protected override void Start()
        {
            base.Start();
            EnsureValidState();
        }

        /// <summary>Leaves one toggle on when the group can't be all off, and never more than one.</summary>
        public void EnsureValidState()
        {
            if (!allowSwitchOff && !AnyTogglesOn() && toggles.Count > 0)
                toggles[0].isOn = true;
            Toggle first = null;
            foreach (Toggle t in ActiveToggles().ToList())
                if (first == null)
                    first = t;
                else
                    t.isOn = false;
        }

        public void RegisterToggle(Toggle toggle)
        {
            if (!toggles.Contains(toggle))
                toggles.Add(toggle);
        }

        public void UnregisterToggle(Toggle toggle) => toggles.Remove(toggle);

        /// <summary>
        /// There is no membership check here: Unity throws an ArgumentException when the toggle is
        /// null or not registered, while this stub just turns off every other registered toggle.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle t in toggles.ToArray())
                if (t != toggle)
                {
                    if (sendCallback)
                        t.isOn = false;
                    else
                        t.SetIsOnWithoutNotify(false);
                }
        }

        public bool AnyTogglesOn() => toggles.Exists(t => t.isOn);

        public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t.isOn);

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool old = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle t in toggles.ToArray())
                if (sendCallback)
                    t.isOn = false;
                else
                    t.SetIsOnWithoutNotify(false);
            allowSwitchOff = old;
        }
    }

    /// <summary>
    /// Moves only follow navigation links here; Unity's slider steps its value when a move along
    /// its axis has no link that way.
    /// </summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue, m_MaxValue = 1f, m_Value;
        public bool wholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue
        {
            get => m_MinValue;
            set
            {
                m_MinValue = value;
                Set(m_Value, true);
            }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                m_MaxValue = value;
                Set(m_Value, true);
            }
        }

        public virtual float value
        {
            get => wholeNumbers ? MathF.Round(m_Value) : m_Value;
            set => Set(value, true);
        }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (wholeNumbers)
                v = MathF.Round(v);
            if (m_Value == v)
                return;
            m_Value = v;
            if (sendCallback)
                onValueChanged.Invoke(v);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public RectTransform viewport;

        /// <summary>0 at the bottom of the content, 1 at its top, from the content's place in the viewport.</summary>
        public float verticalNormalizedPosition
        {
            get
            {
                Bounds(out float contentMin, out float contentSize, out float viewMin, out float viewSize);
                if (contentSize <= viewSize)
                    return viewMin > contentMin ? 1f : 0f;
                return (viewMin - contentMin) / (contentSize - viewSize);
            }
            set
            {
                if (content == null)
                    return;
                Bounds(out float contentMin, out float contentSize, out float viewMin, out float viewSize);
                float newMin = viewMin - value * (contentSize - viewSize);
                content.anchoredPosition += new Vector2(0f, newMin - contentMin);
            }
        }

        private void Bounds(out float contentMin, out float contentSize, out float viewMin, out float viewSize)
        {
            RectTransform view = viewport != null ? viewport : transform as RectTransform;
            Rect viewRect = view != null ? view.rect : default(Rect);
            viewMin = viewRect.yMin;
            viewSize = viewRect.height;
            contentMin = viewMin;
            contentSize = 0f;
            if (content == null || view == null)
                return;
            Rect r = content.rect;
            contentMin = view.InverseTransformPoint(content.TransformPoint(new Vector3(0f, r.yMin, 0f))).y;
            contentSize = r.height;
        }
    }

    /// <summary>The legacy input field: its text; the UIInput hooks type into it.</summary>
    public class InputField : Selectable
    {
        [SerializeField] protected string m_Text = "";

        /// <summary>
        /// Setting the text only stores it; Unity's setter also applies the character limit and
        /// sends onValueChanged.
        /// </summary>
        public string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }

        /// <summary>Typing after focus replaces the old text (selected on focus).</summary>
        internal bool Type(string input)
        {
            if (!IsActive() || !IsInteractable())
                return false;
            Select();
            text = input;
            return true;
        }
    }

    /// <summary>The legacy dropdown: options and the chosen value; its list is never opened here.</summary>
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public OptionData(string text) => m_Text = text;

            public string text { get => m_Text; set => m_Text = value; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        public DropdownEvent onValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get => m_Options;
            set => m_Options = value;
        }

        public int value
        {
            get => m_Value;
            set => SetValue(value, true);
        }

        public void SetValueWithoutNotify(int input) => SetValue(input, false);

        private void SetValue(int input, bool sendCallback)
        {
            if (input == m_Value || m_Options.Count == 0)
                return;
            m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
            if (sendCallback)
                onValueChanged.Invoke(m_Value);
        }
    }
}
