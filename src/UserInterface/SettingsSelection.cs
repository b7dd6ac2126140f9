/*
 * One row of a settings menu that hosts one of four editors (dropdown, slider, key-binding inputs
 * or horizontal selector), shows only that editor, and keeps the row's highlight in step with
 * pointer and keyboard or controller navigation. A SetSelection overload must run first, since it
 * gives the row its owning SettingsSection, which the row queries on every pointer event and every
 * frame; the SetSlider, SetDropdown and SetHorizontalSelection methods then bind the editor to a
 * setting wrapper. Hover selects the row, and Submit forwards to the editor and sets staySelected.
 * Deselection is deferred to the end of the frame, and that flag, the editor's own engaged state
 * and the cursor position decide whether the highlight is cleared.
 */
using FMODUnity;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UserInterface
{
    public class SettingsSelection : Selectable, ISubmitHandler
    {
        /// <summary>
        /// none shows no editor, because EnableSelection switches off all four containers for it.
        /// </summary>
        public enum SelectionType { none, dropdown, slider, input, horizontal }

        public RectTransform SelectionRect { get; private set; }

        public Image selectionBackground;

        public Localize selectionNameLocalize;
        public TextMeshProUGUI selectionName;
        public TextMeshProUGUI dropdownValue;
        public TextMeshProUGUI sliderValue;
        public TextMeshProUGUI horizontalSelectionLabel;

        public InputKeySelector defaultInput;
        public InputKeySelector alternativeInput;

        public Image[] selectionImages;

        public TMPDropdownNavigation dropdownNavigation;
        public SliderNavigation sliderNavigation;
        public InputsGroup inputsGroup;
        public HorizontalSelection horizontalSelection;

        public GameObject selectionDropdown;
        public GameObject selectionsSlider;
        public GameObject selectionInput;
        public GameObject selectionHorizontal;

        /// <summary>
        /// Receives the setting's description localization key each time the row is highlighted.
        /// </summary>
        private Action<string> onHoover;

        private SettingData settingData;

        private SelectionType selectionType;

        /// <summary>
        /// Text and icon colours for highlighted and normal rows; ChangeEntryColor applies them to
        /// every label and image in selectionImages.
        /// </summary>
        private Color colorHighlighted = Color.black;
        private Color colorNormal = Color.white;

        /// <summary>
        /// Width of the name label; input rows use a label 240 units narrower than the other types.
        /// </summary>
        private float defaultNameWidth = 1292;
        private float inputNameWidth = 1052;

        private SettingsSection settingsWindow;

        /// <summary>
        /// Once set, the deferred deselect leaves the highlight in place. Submit and a mouse press
        /// over the dropdown set it; OnSelect, ResetSelection and OnDisable clear it.
        /// </summary>
        private bool staySelected;

        protected override void Awake()
        {
            base.Awake();
            SelectionRect = GetComponent<RectTransform>();
        }

        /// <summary>
        /// Clears highlight and flags so a row that is enabled again starts unhighlighted instead
        /// of keeping the state it had when hidden.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            ChangeEntryColor(false);
            staySelected = false;
            isHoovered = false;
            isSelected = false;
        }

        /// <summary>
        /// Each container is compared with the type, so at most one is active.
        /// </summary>
        private void EnableSelection(SelectionType type)
        {
            selectionDropdown.SetActive(type == SelectionType.dropdown);
            selectionsSlider.SetActive(type == SelectionType.slider);
            selectionInput.SetActive(type == SelectionType.input);
            selectionHorizontal.SetActive(type == SelectionType.horizontal);
        }

        /// <summary>
        /// Changes the navigation of selectableFrom, which need not be this row. Navigation is a
        /// struct, so the copy is edited and assigned back; switching to Explicit keeps the copied
        /// targets for the other directions. Any direction other than the four listed only changes
        /// the mode.
        /// </summary>
        public void SetNavigation(Selectable selectableFrom, Selectable selectableTo, MoveDirection direction)
        {
            Navigation nav = selectableFrom.navigation;
            nav.mode = Navigation.Mode.Explicit;

            switch (direction)
            {
                case MoveDirection.Right: nav.selectOnRight = selectableTo; break;
                case MoveDirection.Left: nav.selectOnLeft = selectableTo; break;
                case MoveDirection.Up: nav.selectOnUp = selectableTo; break;
                case MoveDirection.Down: nav.selectOnDown = selectableTo; break;
            }

            selectableFrom.navigation = nav;
        }

        /// <summary>
        /// While no setting is being edited, hovering makes this the event system's selected row,
        /// so mouse and keyboard share one highlight.
        /// </summary>
        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);

            if (!IsSettingSelected)
            {
                RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.onEnterSetting]);

                isHoovered = true;
                ChangeEntryColor(true);
                // Select sends no event if this row is already the selected object, so OnSelect is
                // called directly to set the flag and colours in that case too.
                Select();
                OnSelect(null);
            }
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);

            // The highlight stays while the row's editor is engaged or the cursor is still inside
            // the background rect, for example when it has moved onto a child element.
            if (!IsEntrySelected)
            {
                if (!IsCursorInSelectionRect)
                {
                    isHoovered = false;
                    ChangeEntryColor(false);
                }
            }
        }

        public override void OnSelect(BaseEventData eventData)
        {
            // While another setting is being edited, the row's visuals stay unchanged.
            // staySelected is cleared either way.
            if (!IsSettingSelected)
            {
                base.OnSelect(eventData);
                ChangeEntryColor(true);
                isSelected = true;
            }
            staySelected = false;
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            // Deferred so that a submit or dropdown click in the same frame can set staySelected
            // first, and the editor's state is current when IsEntrySelected is read.
            StartCoroutine(Delay(eventData));
        }

        private IEnumerator Delay(BaseEventData eventData)
        {
            yield return new WaitForEndOfFrame();

            if (!staySelected)
            {
                base.OnDeselect(eventData);
                if (!IsEntrySelected)
                {
                    // Called for every row type, not only horizontal rows.
                    horizontalSelection.DeselectSelection();

                    isSelected = false;
                    isHoovered = false;
                    ChangeEntryColor(false);
                }
            }
        }

        /// <summary>
        /// Clears all flags and the highlight, but only when the cursor is outside the background
        /// rect.
        /// </summary>
        public void ResetSelection(BaseEventData eventData)
        {
            if (!IsCursorInSelectionRect)
            {
                staySelected = false;
                isSelected = false;
                isHoovered = false;
                ChangeEntryColor(false);
            }
        }

        public void OnSubmit(BaseEventData eventData)
        {
            // Set before forwarding, so that focus moving into the editor does not clear this
            // row's highlight in the deferred deselect.
            staySelected = true;

            switch (selectionType)
            {
                case SelectionType.dropdown:
                    // The dropdown gets Submit and opens its list, while the other editors get
                    // OnSelect, which moves focus into them.
                    dropdownNavigation.OnSubmit(eventData);
                    break;
                case SelectionType.slider:
                    sliderNavigation.OnSelect(eventData);
                    break;
                case SelectionType.input:
                    inputsGroup.OnSelect(eventData);
                    break;
                case SelectionType.horizontal:
                    horizontalSelection.OnSelect(eventData);
                    break;
            }
        }

        public override void OnMove(AxisEventData eventData)
        {
            // The base moves the selection first, then the owning section scrolls relative to this
            // row. The second argument is true for Down and false for Up, and Left or Right do not
            // scroll.
            base.OnMove(eventData);

            switch (eventData.moveDir)
            {
                case MoveDirection.Up:
                    RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.onEnterSetting]);
                    settingsWindow.MoveScroll(this, false); break;
                case MoveDirection.Down:
                    RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.onEnterSetting]);
                    settingsWindow.MoveScroll(this, true);
                    break;
            }
        }

        private void Update()
        {
            // Reads dropdownNavigation every frame whatever the row type, so that reference must
            // be set on every row.
            if (!IsSettingSelected && IsCursorInRect(dropdownNavigation.DropdownRect))
            {
                if (Input.GetKeyDown(KeyCode.Mouse0))
                {
                    // A press on the dropdown would otherwise deselect the row and let the
                    // deferred deselect clear its highlight while the list opens.
                    staySelected = true;
                }
            }
        }

        public bool IsSettingSelected
        {
            get
            {
                // Whether any setting in the owning section is being edited; settingsWindow must
                // already be set by a SetSelection overload.
                return settingsWindow.IsSettingSelected;
            }
        }

        /// <summary>
        /// Recolours every editor whatever the row type. The slider and the horizontal selector are
        /// skipped while the pointer is over them, so their own hover colours stay. The description
        /// callback fires only when the row is highlighted.
        /// </summary>
        private void ChangeEntryColor(bool isHoover)
        {
            var txtCol = isHoover ? colorHighlighted : colorNormal;

            selectionName.color = txtCol;
            dropdownValue.color = txtCol;
            sliderValue.color = txtCol;
            horizontalSelectionLabel.color = txtCol;
            for (int i = 0; i < selectionImages.Length; i++)
            {
                selectionImages[i].color = txtCol;
            }

            if (isHoover)
            {
                onHoover?.Invoke(settingData.descriptionLocKey);
            }

            ChangeImageAlpha(selectionBackground, isHoover);

            if (!sliderNavigation.IsHoovered)
            {
                sliderNavigation.ChangeEntryColor(isHoover, false);
            }

            inputsGroup.SetInputHighlighted(isHoover);

            if (!horizontalSelection.IsHoovered)
            {
                horizontalSelection.ChangeEntryColors(isHoover);
            }

            horizontalSelection.EnableArrows(isHoover);
        }

        private void ChangeImageAlpha(Image image, bool enabled)
        {
            Color col = image.color;
            // Only alpha changes, so the background's tint stays as set in the scene.
            col.a = enabled ? 1 : 0;
            image.color = col;
        }

        private bool isHoovered;
        private bool isSelected;

        public bool IsSelected
        {
            // A row selected by keyboard only counts while the cursor is inside it, unless it is
            // hovered or its editor is engaged. Example: isSelected true with the mouse elsewhere
            // and the editor idle gives false.
            get { return (isSelected && IsCursorInSelectionRect) || isHoovered || IsEntrySelected; }
        }

        public bool IsEntrySelected
        {
            get
            {
                switch (selectionType)
                {
                    case SelectionType.dropdown:
                        // For a dropdown, engaged means its list is open.
                        return dropdownNavigation.IsExpanded;
                    case SelectionType.slider:
                        return sliderNavigation.IsSelected;
                    case SelectionType.input:
                        return inputsGroup.IsSelected;
                    case SelectionType.horizontal:
                        return horizontalSelection.IsSelected;
                    default:
                        return false;
                }
            }
        }

        private bool IsCursorInSelectionRect
        {
            get
            {
                return IsCursorInRect(selectionBackground.rectTransform);
            }
        }

        private bool IsCursorInRect(RectTransform rect)
        {
            // No camera is passed, which suits a screen-space overlay canvas.
            return RectTransformUtility.RectangleContainsScreenPoint(rect, Input.mousePosition);
        }

        /// <summary>
        /// Configures a key-binding row. The name comes from the default method's localization key,
        /// and both methods plus the key-pick callback go to the inputs group with this row as
        /// owner.
        /// </summary>
        public void SetSelection(SettingsSection settings, InputAxis.InputMethod defaultInputMethod, InputAxis.InputMethod alternativeInputMethod, Action<InputKeySelector> onInputKeySelected)
        {
            settingsWindow = settings;

            selectionType = SelectionType.input;
            SetNameWidth(selectionType);
            EnableSelection(selectionType);

            selectionNameLocalize.SetTerm(defaultInputMethod.LocKeyUIName);
            inputsGroup.SetInputs(defaultInputMethod, alternativeInputMethod, onInputKeySelected, this);

            ChangeEntryColor(false);
        }

        /// <summary>
        /// Sets only the owner. settingData stays unset, so IsSettingType and the description
        /// callback need the SettingData overload.
        /// </summary>
        public void SetSelection(SettingsSection settings)
        {
            settingsWindow = settings;
        }

        public void SetSelection(SettingsSection settings, SettingData data)
        {
            settingData = data;
            settingsWindow = settings;

            // Name, type, visible editor and label width are set before the editor is filled.
            selectionNameLocalize.SetTerm(data.nameLocKey);
            selectionType = data.selectionType;
            EnableSelection(selectionType);
            SetNameWidth(selectionType);

            switch (selectionType)
            {
                case SelectionType.dropdown:

                    dropdownNavigation.options.Clear();
                    for (int i = 0; i < data.dropdownOptionsLocKeys.Count; i++)
                    {
                        // Options are translated once, at setup time.
                        dropdownNavigation.options.Add(new TMP_Dropdown.OptionData { text = LocalizationManager.GetTranslation(data.dropdownOptionsLocKeys[i]) });
                    }
                    dropdownNavigation.captionText.text = LocalizationManager.GetTranslation(data.dropdownOptionsLocKeys[0]);

                    var size = dropdownNavigation.template.sizeDelta;
                    // 70 units per option, clamped to 70–630. Example: 4 options give 280, while
                    // 12 give 840, which is clamped to 630 (nine rows).
                    size.y = data.dropdownOptionsLocKeys.Count * 70;
                    size.y = Mathf.Clamp(size.y, 70, 630);
                    dropdownNavigation.template.sizeDelta = size;
                    break;

                case SelectionType.slider:

                    sliderNavigation.SetSlider(data.sliderMinValue, data.sliderMaxValue, data.valueDisplayMultiplier);
                    break;

                case SelectionType.horizontal:

                    horizontalSelection.SetSelection(this, data);
                    break;

                case SelectionType.input:
                    break;
            }

            // Starts unhighlighted; with false, the description callback is not fired.
            ChangeEntryColor(false);
        }

        private void SetNameWidth(SelectionType type)
        {
            var size = selectionName.rectTransform.sizeDelta;

            if (type == SelectionType.input)
            {
                size.x = inputNameWidth;
            }
            else
            {
                size.x = defaultNameWidth;
            }

            selectionName.rectTransform.sizeDelta = size;
        }

        public void SetSlider(Settings.FloatWrapper wrapper)
        {
            sliderNavigation.SetSlider(wrapper);
        }

        public void SetDropdown(Settings.IntWrapper wrapper)
        {
            dropdownNavigation.SetDropdown(wrapper);
        }

        public void SetHorizontalSelection(Settings.IntWrapper wrapper)
        {
            horizontalSelection.SetSelection(wrapper);
        }

        public void SetDropdownValueChange(UnityEngine.Events.UnityAction<int> onValueChange, int currentValue)
        {
            // A negative index becomes 0, so -1 shows the first option.
            if (currentValue < 0)
            {
                currentValue = 0;
            }

            // The value is set before the listener is added, so this initial assignment does not
            // call onValueChange. The caption is then written explicitly.
            dropdownNavigation.value = currentValue;

            dropdownNavigation.captionText.text = dropdownNavigation.options[currentValue].text;

            dropdownNavigation.onValueChanged.AddListener(onValueChange);
        }

        public void SetHorizontalSelectionValueChange(UnityEngine.Events.UnityAction<int> onValueChange)
        {
            horizontalSelection.OnValueChanged.AddListener(onValueChange);
        }

        /// <summary>
        /// Sets the owner plus the callback that receives description keys on highlight.
        /// </summary>
        public void SetSelection(SettingsSection settings, Action<string> onHoover)
        {
            SetSelection(settings);
            this.onHoover = onHoover;
        }

        public void SetToHorizontalSel(int value)
        {
            horizontalSelection.SetValue(value);
        }

        public void ResetSetting()
        {
            switch (selectionType)
            {
                case SelectionType.slider:
                    sliderNavigation.ResetSelection();
                    break;
                case SelectionType.dropdown:
                    dropdownNavigation.ResetSelection();
                    break;
                case SelectionType.horizontal:
                    horizontalSelection.ResetSelection();
                    break;
                case SelectionType.input:
                    inputsGroup.ResetInputs();
                    break;
            }
        }

        public void SetHorizontalSelectionAsCustom()
        {
            horizontalSelection.SetSelectionCustom();
        }

        public void SetHorizontalValue(int value)
        {
            horizontalSelection.SetValue(value);
        }

        public bool IsSettingType(SettingType type)
        {
            // Reads settingData, which only the SettingData overload of SetSelection assigns.
            return settingData.settingType == type;
        }

        public bool IsKeyUsed(KeyCode key, out InputAxis.InputMethod method)
        {
            // Delegates to the inputs group, which reports through method the input method already
            // using the key.
            return inputsGroup.IsKeyUsed(key, out method);
        }

        public bool IsAxisUsed(string axisName, float axisValue, out InputAxis.InputMethod method)
        {
            return inputsGroup.IsAxisUsed(axisName, axisValue, out method);
        }
    }
}
