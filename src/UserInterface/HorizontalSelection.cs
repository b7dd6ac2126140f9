/*
 * A left/right option picker for one setting. A localized label shows the current option, a row of
 * pooled bars (one per option) shows its position, and optional arrow buttons step the value.
 * Values come from SettingData option keys, an IntWrapper saved setting, bar clicks, or left/right
 * navigation. User changes go through UpdateSelection, which redraws and fires OnValueChanged, and
 * that writes to the wrapper. Changes to the wrapper made elsewhere come back through
 * SetValueWithoutNotify, so they redraw without firing again.
 */
using FMODUnity;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UserInterface
{
    /// <summary> Selection consist out of name and left/ right selection area arrows</summary>
    public class HorizontalSelection : Selectable, ICancelHandler
    {
        [SerializeField]
        private Localize selectionNameLocalize = null;
        [SerializeField]
        private TextMeshProUGUI selectionName = null;
        [SerializeField]
        private GameObject colorBarPrefab = null;
        [SerializeField]
        private RectTransform colorBarsParent = null;
        [SerializeField]
        private HorizontalButtonArea btnPrev = null;
        [SerializeField]
        private HorizontalButtonArea btnNext = null;
        /// <summary>
        /// Set on select and cleared 0.15 s after deselect.
        /// </summary>
        public bool IsSelected { get; private set; } = false;
        public bool IsHoovered { get; private set; } = false;
        private Selectable initialSelectable;
        private ComponentPool<HorizontalSelectionBar> horizontalSelectionBarsPool;
        /// <summary>
        /// Measured in realtime seconds, so the delay still runs while the time scale is zero.
        /// </summary>
        private float deselectDelay = 0.15f;

        private int currentSelectedIndex;
        /// <summary>
        /// The number of options; valid indices run from 0 to maxSelectedIndex - 1.
        /// </summary>
        private int maxSelectedIndex;
        private SettingData settingData;
        private bool showArrows;

        private readonly List<HorizontalSelectionBar> selectionBars = new List<HorizontalSelectionBar>();

        private UnityEvent<int> onValueChanged = new UnityEvent<int>();
        public UnityEvent<int> OnValueChanged { get => onValueChanged; set => onValueChanged = value; }
        protected override void Awake()
        {
            base.Awake();
            selection = GetComponentInParent<SettingsSelection>();
            horizontalSelectionBarsPool = new ComponentPool<HorizontalSelectionBar>(colorBarPrefab);
        }
        /// <summary>Set prev selected selectable and create selection bars</summary>
        /// <param name="previousSelectable">Selectable to saved as prev selected.</param>
        /// <param name="data">Settings data for setting name and amount of selection steps</param>
        public void SetSelection(Selectable previousSelectable, SettingData data)
        {
            initialSelectable = previousSelectable;
            settingData = data;
            // Clears earlier listeners, including the wrapper's, so a wrapper bound before this
            // overload loses its listener.
            onValueChanged.RemoveAllListeners();

            // One bar per option key.
            maxSelectedIndex = data.dropdownOptionsLocKeys.Count;
            ShowSelectionBars(maxSelectedIndex);
            // No listener is attached at this point, so the invoke inside only redraws.
            UpdateSelection();
        }

        // Settings
        private Settings.IntWrapper settingWrapper;
        private SettingsSelection selection;
        public void SetSelection(Settings.IntWrapper wrapper)
        {
            settingWrapper = wrapper;
            // Redraws from the saved value without firing, then listens both ways: picks write to
            // the wrapper, and wrapper changes redraw.
            SetValueWithoutNotify(wrapper.GetValue());
            onValueChanged.AddListener(wrapper.SetValue);
            wrapper.Subscribe(SetValueWithoutNotify, false);
            // Fires once with the loaded value, which writes that same value back to the wrapper.
            UpdateSelection();
        }
        /// <summary>
        /// While true, UpdateSelection does nothing, so the custom label stays until a value is
        /// picked or set without notify.
        /// </summary>
        private bool isValueOverriden = false;
        public void SetSelectionCustom()
        {
            isValueOverriden = true;
            selectionNameLocalize.SetTerm("MAIN_MENU_UI/L_SETTINGS_QUALITY_CUSTOM");
            colorBarsParent.gameObject.SetActive(false);
        }

        public void SetValueWithoutNotify(int value)
        {
            currentSelectedIndex = value;
            SetSelection();
        }
        public void SetValue(int value)
        {
            settingWrapper.SetValue(value);
        }

        private void ShowSelectionBars(int amount)
        {
            // Covers a call that comes before Awake has created the pool.
            if (horizontalSelectionBarsPool == null)
            {
                horizontalSelectionBarsPool = new ComponentPool<HorizontalSelectionBar>(colorBarPrefab);
            }
            // Hides every pooled bar first, then takes exactly amount bars back out, in order.
            horizontalSelectionBarsPool.SetPooledActive(false);
            selectionBars.Clear();
            for (int i = 0; i < amount; ++i)
            {
                HorizontalSelectionBar hSelect = horizontalSelectionBarsPool.GetObj(colorBarsParent);
                // Clicking bar i calls SelectSetting with i.
                hSelect.SetHorizontalBar(i, SelectSetting);
                selectionBars.Add(hSelect);
            }
        }
        private void UpdateSelection()
        {
            if (!isValueOverriden)
            {
                SetSelection();
                onValueChanged?.Invoke(currentSelectedIndex);
            }
        }

        private void SetSelection()
        {
            // Undoes the hidden bars left by SetSelectionCustom.
            colorBarsParent.gameObject.SetActive(true);
            if (settingData == null)
            {
                Debug.LogError("Set selection no data!");
                return;
            }
            if (settingData.dropdownOptionsLocKeys == null)
            {
                Debug.LogError("Set selection no options for " + settingData.nameLocKey + "!");
                return;
            }
            // Out-of-range indices are logged and clamped: with 3 options, 5 becomes 2 and -1
            // becomes 0.
            if (currentSelectedIndex >= settingData.dropdownOptionsLocKeys.Count)
            {
                Debug.LogError($"Set selection index out of range! {settingData.nameLocKey}: {currentSelectedIndex}!");
                currentSelectedIndex = Mathf.Clamp(currentSelectedIndex, 0, settingData.dropdownOptionsLocKeys.Count - 1);
            }
            else if (currentSelectedIndex < 0)
            {
                Debug.LogError($"Set selection negative index! {settingData.nameLocKey}: {currentSelectedIndex}!");
                currentSelectedIndex = Mathf.Clamp(currentSelectedIndex, 0, settingData.dropdownOptionsLocKeys.Count - 1);
            }

            selectionNameLocalize.SetTerm(settingData.dropdownOptionsLocKeys[currentSelectedIndex]);
            UpdateButtons();
            ChangeEntryColors(IsSelected);
        }
        private void UpdateButtons()
        {
            btnPrev.SetButtonActive(showArrows && currentSelectedIndex > 0);
            // Each arrow shows only when arrows are enabled and another option exists in its
            // direction.
            btnNext.SetButtonActive(showArrows && currentSelectedIndex < maxSelectedIndex - 1);
        }
        public void ChangeEntryColors(bool isSelected)
        {
            for (int i = 0; i < selectionBars.Count; ++i)
                selectionBars[i].ChangeEntryColors(currentSelectedIndex, isSelected || selection.IsSelected);
        }
        public override void OnSelect(BaseEventData eventData)
        {
            // SetSelectedGameObject below starts a new selection. This guard skips the body while
            // the event system is already selecting, so that call cannot re-enter.
            if (!EventSystem.current.alreadySelecting)
            {
                IsSelected = true;
                UpdateSelection();
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
                base.OnSelect(eventData);
                RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.onClick]);
            }
        }
        public override void OnMove(AxisEventData eventData)
        {
            base.OnMove(eventData);
            // Up and down are left to base navigation; left and right step the value.
            switch (eventData.moveDir)
            {
                case MoveDirection.Left:
                    GetPreviousSettingValue();
                    break;
                case MoveDirection.Right:
                    GetNextSettingValue();
                    break;
            }
        }
        public void OnCancel(BaseEventData eventData)
        {
            // Cancel returns focus to the selectable passed in along with the setting data.
            if (initialSelectable != null)
            {
                initialSelectable.Select();
                initialSelectable.OnSelect(eventData);
            }
        }
        public override void OnDeselect(BaseEventData eventData)
        {
            base.OnDeselect(eventData);
            // Redraws while IsSelected is still true, since it is cleared only after the delay.
            UpdateSelection();
            StartCoroutine(DelayedDeselectInputGroup(eventData));
        }
        private IEnumerator DelayedDeselectInputGroup(BaseEventData eventData)
        {
            yield return new WaitForSecondsRealtime(deselectDelay);
            IsSelected = false;
            // The parent selection is reset only after the delay.
            selection.ResetSelection(eventData);
        }
        public override void OnPointerEnter(PointerEventData eventData)
        {
            StartCoroutine(ChangeIfSelectionSelected(eventData));
        }
        private IEnumerator ChangeIfSelectionSelected(PointerEventData eventData)
        {
            // Hover is checked at the end of the frame and accepted only while the parent
            // selection is selected.
            yield return new WaitForEndOfFrame();
            if (selection.IsSelected)
            {
                base.OnPointerEnter(eventData);
                IsHoovered = true;
                UpdateSelection();
            }
        }
        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            IsHoovered = false;
            UpdateSelection();
        }
        /// <summary>Deselect horizontal selection and set selected and hooveres to false.</summary>
        public void DeselectSelection()
        {
            IsHoovered = false;
            IsSelected = false;
        }
        /// <summary>Go to previous selected value and play sound effect</summary>
        public void GetPreviousSettingValue()
        {
            // Does nothing at the first option. Otherwise plays a sound and clears the custom
            // state, so the new value is applied and fired.
            if (currentSelectedIndex > 0)
            {
                RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.onValueChanged]);
                currentSelectedIndex--;
                isValueOverriden = false;
                UpdateSelection();
            }
        }
        /// <summary>Get next selected value and play sound effect</summary>
        public void GetNextSettingValue()
        {
            // Stops at the last option, maxSelectedIndex - 1.
            if (currentSelectedIndex < maxSelectedIndex - 1)
            {
                RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.onValueChanged]);
                currentSelectedIndex++;
                isValueOverriden = false;
                UpdateSelection();
            }
        }
        private void SelectSetting(int index)
        {
            currentSelectedIndex = index;
            isValueOverriden = false;
            UpdateSelection();
        }
        /// <summary>Reset selection to default option, also resets saved settings.</summary>
        public void ResetSelection()
        {
            // Resets the saved setting, then reads its value back and redraws without firing
            // OnValueChanged.
            settingWrapper.Reset();
            currentSelectedIndex = settingWrapper.GetValue();
            SetSelection();
        }
        public void EnableArrows(bool enable)
        {
            // Recomputes arrow visibility straight away for the current index.
            showArrows = enable;
            UpdateButtons();
        }
    }
}
