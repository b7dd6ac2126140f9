/*
 * A TextMeshPro dropdown adapted for menu navigation. Submit records the object that opened the
 * list, and Select hands focus back to it. A deferred pass after opening colours the chosen item,
 * flips the arrow and scrolls the list to centre that item. Pointer clicks open the list only when
 * the parent settings row reports no setting being edited. SetDropdown binds the value to an
 * integer setting wrapper in both directions.
 */
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static TMPro.TMP_Dropdown;
using UnityEngine.EventSystems;

namespace UserInterface
{
    public class TMPDropdownNavigation : TMP_Dropdown
    {
        public Color selectedColor;
        public RectTransform dropdownArrow;

        public UnityEvent onSelect;
        public UnityEvent onDeselect;

        /// <summary>
        /// Object that held focus when the list was opened by submit; it is never cleared, so every
        /// later Select returns focus to it.
        /// </summary>
        private UnityEngine.UI.Selectable initialSelectable;

        private Settings.IntWrapper settingWrapper;

        private MoveScroll m_scroll;
        /// <summary>
        /// Looked up in children on first use and cached once found.
        /// </summary>
        private MoveScroll scroll
        {
            get
            {
                if (m_scroll == null)
                {
                    m_scroll = GetComponentInChildren<MoveScroll>();
                }

                return m_scroll;
            }
        }

        SettingsSelection selection;

        private RectTransform dropdownRect;
        public RectTransform DropdownRect
        {
            get
            {
                if (dropdownRect == null)
                {
                    dropdownRect = GetComponent<RectTransform>();
                }

                return dropdownRect;
            }
        }

        /// <summary>
        /// A y scale of -1 flips the arrow vertically while the list is open; Vector3.one restores
        /// it.
        /// </summary>
        private Vector3 arrowUp = new Vector3(1f, -1f, 1f);

        protected override void Awake()
        {
            base.Awake();
            selection = GetComponentInParent<SettingsSelection>();
        }

        public void SetDropdown(Settings.IntWrapper wrapper)
        {
            settingWrapper = wrapper;

            // The silent set plus Subscribe keep wrapper and dropdown in step without echo. The
            // wrapper value is used as an index into options, so it must be in range.
            SetValueWithoutNotify(wrapper.GetValue());
            onValueChanged.AddListener(wrapper.SetValue);
            wrapper.Subscribe(SetValueWithoutNotify, false);

            captionText.text = options[wrapper.GetValue()].text;
        }

        public override void OnSubmit(BaseEventData eventData)
        {
            // Must be read before the base opens the list, while the submitting object is still
            // the selected one.
            initialSelectable = eventData.selectedObject.GetComponent<UnityEngine.UI.Selectable>();
            base.OnSubmit(eventData);

            if (interactable)
            {
                StartCoroutine(UpdateSelectedItemColor());
            }
        }

        public override void Select()
        {
            // Every Select is treated as the list being done with: focus moves on to
            // initialSelectable, onDeselect is raised and the arrow is reset.
            base.Select();

            if (initialSelectable != null)
            {
                initialSelectable.Select();
                initialSelectable.OnSelect(null);
            }

            onDeselect?.Invoke();

            dropdownArrow.localScale = Vector3.one;
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (interactable)
            {
                // Proceeds when there is no parent row, or when the parent row reports no setting
                // being edited.
                if (selection && !selection.IsSettingSelected || !selection)
                {
                    if (eventData.button == PointerEventData.InputButton.Left)
                    {
                        base.OnPointerClick(eventData);

                        StartCoroutine(UpdateSelectedItemColor());
                    }
                }
            }
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            base.OnDeselect(eventData);

            dropdownArrow.localScale = Vector3.one;
        }

        public void MoveScroll(RectTransform selection, bool moveDown)
        {
            scroll.MoveScrollVerically(selection, moveDown);
        }

        private IEnumerator UpdateSelectedItemColor()
        {
            // Waits until the end of the frame so the list items built by the base when opening
            // exist.
            yield return new WaitForEndOfFrame();

            onSelect?.Invoke();

            RuntimeManager.PlayOneShot(Controllers.AudioController.UISoundsDictionary[UISounds.onClick]);

            dropdownArrow.localScale = arrowUp;

            var components = transform.GetComponentsInChildren<DropdownItem>();
            RectTransform dropdownItem = null;
            for (int i = 0; i < components.Length; i++)
            {
                // The item whose toggle is on gets selectedColor; all others go white.
                if (components[i].toggle.isOn)
                {
                    components[i].text.color = selectedColor;
                    dropdownItem = components[i].rectTransform;
                }
                else
                {
                    components[i].text.color = Color.white;
                }
            }

            float scrollPosition = 0;
            // Example: content height 700, item y 140, item height 70 and viewport 280 give 700 -
            // 140 - 70 - 105 = 385. The last term offsets by half of the viewport space around the
            // item, which centres it.
            scrollPosition = scroll.scroll.content.rect.height - dropdownItem.anchoredPosition.y - dropdownItem.rect.height - ((scroll.scroll.viewport.rect.height - dropdownItem.rect.height) / 2f);
            scroll.SetScrollPosition(scrollPosition);
        }

        public void ResetSelection()
        {
            // Does nothing until SetDropdown has bound a wrapper. The silent set does not call
            // onValueChanged listeners, so wrapper.SetValue is not called again.
            if (settingWrapper != null)
            {
                settingWrapper.Reset();
                SetValueWithoutNotify(settingWrapper.GetValue());
            }
        }
    }
}
