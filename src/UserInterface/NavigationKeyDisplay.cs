/*
 * Chooses how to show the key bound to a KeyDisplayData. It resolves the key's inputs; if every
 * input is a mouse button 0–2 or a scroll input, it uses the mouse display with the first input,
 * and otherwise it uses the keyboard display with all inputs. Both child displays are hidden
 * first, so only the chosen one ends up visible.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UserInterface
{
    public class NavigationKeyDisplay : MonoBehaviour
    {
        [SerializeField] private NavigationKeyBackgroundDisplay keyDisplay = null;
        [SerializeField] private NavigationKeyBackgroundDisplay mouseDisplay = null;

        public void SetNavigationKey(KeyDisplayData data, bool help = false)
        {
            keyDisplay.gameObject.SetActive(false);
            mouseDisplay.gameObject.SetActive(false);

            if (data.hasKey)
            {
                List<InputAxis.InputMethod> key = InputAxis.GET_INPUTS(data.key);

                if (IsMouse(key))
                {
                    mouseDisplay.SetNavigationMouse(key[0], data.keyConfig);
                }
                else
                {
                    keyDisplay.SetNavigationKey(key, data.keyConfig, help);
                }

                gameObject.SetActive(true);
            }
            else
            {
                // Without a key, both children stay hidden and this object's own active state is
                // left unchanged.
                Debug.LogError("Set navigation key for data with null key value!");
            }
        }

        private bool IsMouse(List<InputAxis.InputMethod> inputs)
        {
            for(int i = 0; i < inputs.Count; ++i)
            {
                // An input counts as mouse if it is a key among Mouse0, Mouse1 and Mouse2, or if
                // it is a mouse scroll; the first input that fails both tests ends the check with
                // false.
                if (!inputs[i].IsKey || 
                    (inputs[i].Key != KeyCode.Mouse0 &&
                    inputs[i].Key != KeyCode.Mouse1 &&
                    inputs[i].Key != KeyCode.Mouse2) )
                {
                    if (!inputs[i].IsMouseScroll)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
