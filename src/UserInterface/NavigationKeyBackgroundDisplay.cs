/*
 * Shows a navigation hint made of a localized description plus key labels. SetNavigationKey shows
 * one pooled key label per input, while SetNavigationMouse shows a single fixed label for a mouse
 * input. Both paths first run SetDisplay, which updates the description, hides every pooled label
 * and activates this object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UserInterface
{
    public class NavigationKeyBackgroundDisplay : MonoBehaviour
    {
        [SerializeField] private GameObject keyDisplayPrefab = null;
        [SerializeField] private Transform keyDisplaysParent = null;
        [SerializeField] private LocalizedMessage keyDescription = null;
        [SerializeField] private NavigationKeyKeyDisplay keyDisplay = null;

        private ComponentPool<NavigationKeyKeyDisplay> displays = null;

        public void SetNavigationKey(List<InputAxis.InputMethod> input, LocalizeConfig keyConfig, bool help)
        {
            SetDisplay(keyConfig);

            for (int i = 0; i < input.Count; i++)
            {
                KeyDisplay().SetKey(input[i], help);
            }
        }

        public void SetNavigationMouse(InputAxis.InputMethod input, LocalizeConfig keyConfig)
        {
            SetDisplay(keyConfig);

            if(keyDisplay != null)
            {
                keyDisplay.SetKey(input);
            }
        }

        private void SetDisplay(LocalizeConfig keyConfig)
        {
            if (keyDescription != null)
            {
                keyDescription.SetMessage(keyConfig);
            }

            // The pool is built lazily and only when a prefab is assigned, so a mouse-only display
            // without a prefab still works.
            if (displays == null && keyDisplayPrefab != null)
            {
                displays = new ComponentPool<NavigationKeyKeyDisplay>(keyDisplayPrefab);
            }

            if (displays != null)
            {
                displays.SetPooledActive(false);
            }

            gameObject.SetActive(true);
        }

        private NavigationKeyKeyDisplay KeyDisplay()
        {
            // This needs the pool, so SetNavigationKey relies on keyDisplayPrefab being assigned.
            return displays.GetObj(keyDisplaysParent);
        }
    }
}
