/*
 * Each time the object is enabled, shows the key bound to one RedefinableID through a
 * NavigationKeyDisplay, passing no description config.
 */
using UnityEngine;
using I2.Loc;

namespace UserInterface
{
    public class DisplayInputKey : MonoBehaviour
    {
        [SerializeField] private NavigationKeyDisplay keyDisplay;
        [SerializeField] private RedefinableID key;

        private void OnEnable()
        {
            keyDisplay.SetNavigationKey(new KeyDisplayData(key, null), false);
        }
    }
}
