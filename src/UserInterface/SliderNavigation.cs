/*
 * A slider for a float setting that shows its value as text, colours itself for normal, hovered
 * and editing states, and changes its value by held left and right moves. When a SettingsSelection
 * row forwards its submit, OnSelect takes focus from the row and remembers it, so Cancel or
 * pointer release returns focus there. SetSlider binds the slider to a setting wrapper in both
 * directions without echoing changes back.
 */
using FMODUnity;
using I2.Loc;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UserInterface
{
    public class SliderNavigation : Slider, ICancelHandler
    {
        public bool IsSelected { get; private set; }
        public bool IsHoovered { get; private set; }

        public TextMeshProUGUI valueDisplay;
        public Image background;
        public Image fill;
        public Color backgroundColorNormal;
        public Color backgroundColorHoovered;
        public Color backgroundColorSelected;
        public Color fillColorNormal;
        public Color fillColorHoovered;
        public Color fillColorSelected;

        private Selectable initialSelectable;

        /// <summary>
        /// Value change per second of held movement; SetSlider replaces it with five times the
        /// maximum.
        /// </summary>
        private float changeSpeed = 50f;
        /// <summary>
        /// Scales the value only for display, never for the stored value.
        /// </summary>
        private float multiplier = 1f;

        /// <summary>
        /// Real-time seconds IsSelected stays true after deselection.
        /// </summary>
        private float deselectDelay = .15f;

        private Settings.FloatWrapper settingWrapper;

        protected override void Awake()
        {
            base.Awake();

            // Keeps the text in step with every notified change; silent changes need an explicit
            // DisplayValue call.
            onValueChanged.AddListener(DisplayValue);
        }

        public void SetSlider(float min, float max, float mulitplier)
        {
            this.minValue = min;
            this.maxValue = max;
            this.multiplier = mulitplier;

            // Example: a maximum of 1 gives 5 units per second, so at 60 frames per second one
            // move adds about 0.083.
            changeSpeed = max * 5;
        }

        public void SetSlider(Settings.FloatWrapper wrapper)
        {
            settingWrapper = wrapper;

            // The silent set plus Subscribe let wrapper and slider update each other without a
            // feedback loop. The silent set does not refresh the text, hence the explicit
            // DisplayValue.
            SetValueWithoutNotify(wrapper.GetValue());
            onValueChanged.AddListener(wrapper.SetValue);
            wrapper.Subscribe(SetValueWithoutNotify, false);

            DisplayValue(value);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            // The event system sets alreadySelecting while it delivers select events itself, so
            // this body runs only for direct calls such as a row's submit. The
            // SetSelectedGameObject call below then re-enters here and is skipped.
            if (!EventSystem.current.alreadySelecting)
            {
                GameObject selectedObject;
                if (eventData != null)
                {
                    selectedObject = eventData.selectedObject;
                }
                else
                {
                    // Without event data, the parent settings row is taken as the object to return
                    // focus to.
                    selectedObject = GetComponentInParent<SettingsSelection>().gameObject;
                }
                initialSelectable = selectedObject.GetComponent<Selectable>();

                EventSystem.current.SetSelectedGameObject(gameObject, eventData);

                ChangeEntryColor(true, true);
                IsSelected = true;

                base.OnSelect(eventData);

                RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.onClick]);
            }
        }

        public void OnCancel(BaseEventData eventData)
        {
            // Focus returns to the object that handed it over, and its OnSelect runs directly so
            // it refreshes its highlight.
            if (initialSelectable != null)
            {
                initialSelectable.Select();
                initialSelectable.OnSelect(null);
            }

            // Leaves the slider in its hovered colours, not the editing ones.
            ChangeEntryColor(true, false);
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            base.OnDeselect(eventData);

            StartCoroutine(DelayedDeselectInputGroup());
        }

        private IEnumerator DelayedDeselectInputGroup()
        {
            // Real-time, so it completes even when Time.timeScale is 0; for this short span,
            // checks such as the row's IsEntrySelected still see the slider as engaged.
            yield return new WaitForSecondsRealtime(deselectDelay);
            IsSelected = false;
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            IsHoovered = true;
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            IsHoovered = false;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            ChangeEntryColor(true, true);
            RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.onClick]);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            // Releasing the pointer ends editing the same way Cancel does.
            OnCancel(eventData);
            RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.onValueChanged]);
        }

        public override void OnMove(AxisEventData eventData)
        {
            if (eventData.moveDir == MoveDirection.Left)
            {
                // Each move event changes the value by speed times frame time; the slider clamps
                // the result to its range and notifies listeners.
                value -= (changeSpeed * Time.deltaTime);
                RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.onValueChanging]);
            }
            if (eventData.moveDir == MoveDirection.Right)
            {
                value += (changeSpeed * Time.deltaTime);
                RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.onValueChanging]);
            }
        }

        private void DisplayValue(float currentValue)
        {
            // Example: 0.42 with multiplier 100 shows "42", while 3 with multiplier 1 shows "3.0".
            valueDisplay.text = (currentValue * multiplier).ToString(multiplier > 1f ? "F0" : "F1");
        }

        public void ChangeEntryColor(bool isHoovered, bool isSelected)
        {
            // Not hovered gives the normal colours regardless of isSelected; hovered gives the
            // selected colours only when isSelected is also true.
            background.color = isHoovered ? isSelected ? backgroundColorSelected : backgroundColorHoovered : backgroundColorNormal;
            fill.color = isHoovered ? isSelected ? fillColorSelected : fillColorHoovered : fillColorNormal;
        }

        public void ResetSelection()
        {
            // The silent set does not call wrapper.SetValue again or update the text, so
            // DisplayValue follows.
            settingWrapper.Reset();
            SetValueWithoutNotify(settingWrapper.GetValue());
            DisplayValue(value);
        }
    }
}
