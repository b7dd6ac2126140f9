/*
 * Wraps a profile dropdown in a selectable section. The icon, arrow and texts switch between black
 * and white, and the background and bar fade opposite ways. SetDropdown wires the dropdown's
 * select, deselect and value events. UpdateProfilesDropdown fills it from the save manager's
 * profiles. The handlers for hover, press, select and deselect keep the section highlighted while
 * the dropdown list is open or the cursor is still over it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UserInterface
{ 
    public class GameLoadProfileDropdown : Selectable, ISubmitHandler
    {
        [SerializeField]
        Image profileIcon;
        [SerializeField]
        Image dropdownArrow;
        [SerializeField]
        Image sectionBG;
        [SerializeField]
        Image sectionBar;
        [SerializeField]
        TextMeshProUGUI profileName;
        [SerializeField]
        TextMeshProUGUI dropdownLabel;
        [SerializeField]
        GameObject blocker;
        [SerializeField]
        TMPDropdownNavigation profilesDropdown;

        Color colorSelected = Color.black;
        Color colorDeselected = Color.white;

        protected override void OnEnable()
        {
            base.OnEnable();
            blocker.SetActive(false);
            ChangeColor(false);
        }

        public void SetDropdown(UnityAction<int> updateProfiles, UnityAction deselect)
        {
            // Listeners are removed before they are added, so calling SetDropdown again replaces
            // the handlers instead of stacking them.
            profilesDropdown.onSelect.RemoveAllListeners();
            profilesDropdown.onSelect.AddListener(() => ShowDropdownBlocker(true));

            profilesDropdown.onDeselect.RemoveAllListeners();
            profilesDropdown.onDeselect.AddListener(() => ShowDropdownBlocker(false));
            // The caller's deselect handler runs after the blocker is hidden.
            profilesDropdown.onDeselect.AddListener(deselect);

            profilesDropdown.onValueChanged.RemoveAllListeners();
            profilesDropdown.onValueChanged.AddListener(updateProfiles);
        }

        public void UpdateProfilesDropdown()
        {
            // The dropdown is hidden when there is no profile. It is interactive only with two or
            // more, because a single profile leaves nothing to switch to.
            profilesDropdown.gameObject.SetActive(SaveLoadManager.INSTANCE.IsProfile);
            profilesDropdown.interactable = (SaveLoadManager.INSTANCE.profiles.Count > 1);
            profilesDropdown.options.Clear();
            // value stays -1 if no profile name matches the current profile.
            int value = -1;

            for (int i = 0; i < SaveLoadManager.INSTANCE.profiles.Count; i++)
            {
                profilesDropdown.options.Add(new TMP_Dropdown.OptionData { text = SaveLoadManager.INSTANCE.profiles[i].profileName });
                if (SaveLoadManager.INSTANCE.IsCurrentProfile(SaveLoadManager.INSTANCE.profiles[i].profileName))
                {
                    // With profiles A, B and C and B current, value becomes 1. If several names
                    // matched, the last match would win.
                    value = i;
                }
            }
            profilesDropdown.value = value;
        }

        void ShowDropdownBlocker(bool show)
        {
            // When the dropdown is not interactable, the blocker is never changed here. OnEnable
            // still hides it.
            if (profilesDropdown.interactable)
            {
                blocker.SetActive(show);
            }            
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            ChangeColor(true);
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);

            // The highlight is kept while the list is expanded or the mouse is still inside the
            // background rect, so leaving a child graphic does not clear it.
            if (profilesDropdown.IsExpanded == false && IsCursorInSelectionRect == false)
            {
                ChangeColor(false);
            }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);

            if (IsCursorInSelectionRect)
            {
                ChangeColor(true);
            }
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ChangeColor(true);
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            // Deselect is ignored while the list is open, which keeps this section highlighted and
            // selected in its own state while the list has focus.
            if (profilesDropdown.IsExpanded == false)
            {
                base.OnDeselect(eventData);
                ChangeColor(false);
            }
        }

        public void OnSubmit(BaseEventData eventData)
        {
            // Submitting on this section is passed to the dropdown, so keyboard or gamepad submit
            // acts on the list.
            profilesDropdown.OnSubmit(eventData);
        }

        public void ChangeColor(bool selected)
        {
            profileIcon.color = selected ? colorSelected : colorDeselected;
            dropdownArrow.color = selected ? colorSelected : colorDeselected;
            profileName.color = selected ? colorSelected : colorDeselected;
            dropdownLabel.color = selected ? colorSelected : colorDeselected;

            Color temp = sectionBG.color;
            // The background is fully opaque when selected and the bar is fully transparent, and
            // the reverse when deselected.
            temp.a = selected ? 1 : 0;
            sectionBG.color = temp;

            temp = sectionBar.color;
            temp.a = selected ? 0 : 1;
            sectionBar.color = temp;
        }

        bool IsCursorInSelectionRect => IsCursorInRect(sectionBG.rectTransform);

        bool IsCursorInRect(RectTransform rect)
        {
            // No camera is passed, so the mouse position is tested as a point on a screen-space
            // overlay.
            return RectTransformUtility.RectangleContainsScreenPoint(rect, Input.mousePosition);
        }
    }
}
