/*
 * Makes Escape act as a click on this back button. This happens only when no setting in the parent
 * SettingsSection is selected and raycastInterceptor is the topmost UI hit at its own position,
 * which keeps Escape from firing through a panel that covers it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UserInterface
{ 
    /// <summary>   Button specifically for back button with additional escape key control.</summary>
    public class BackButtonNavigation : ButtonNavigation
    {
        public GameObject raycastInterceptor;
        PointerEventData pointerEventData;
        SettingsSection settings;

        protected override void Awake()
        {
            base.Awake();
            pointerEventData = new PointerEventData(EventSystem.current);
            settings = GetComponentInParent<SettingsSection>();
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // With no SettingsSection among the parents, SettingSelected is false and only the
                // raycast test applies.
                if (!SettingSelected)
                {
                    if (IsUIObjectOnTop(raycastInterceptor))
                    {
                        PointerEventData eventData = new PointerEventData(EventSystem.current);
                        // A new PointerEventData has button Left by default, so the click passes
                        // Button's left-button check, invokes onClick and plays the click sound.
                        OnPointerClick(eventData);
                    }
                }
            }
        }

        bool SettingSelected => settings != null && settings.IsSettingSelected;

        bool IsUIObjectOnTop(GameObject objectToTest)
        {
            // The interceptor's world position is used directly as the screen point, which matches
            // only when the canvas maps world position to screen pixels.
            pointerEventData.position = objectToTest.transform.position;

            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerEventData, results);

            if(results.Count > 0)
            {
                // RaycastAll sorts its results front to back, so index 0 is the object drawn on
                // top.
                if (results[0].gameObject == objectToTest) return true;
            }

            return false;
        }
    }
}
