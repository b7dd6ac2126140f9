/*
 * Shows one location card: an available or locked section, the name, an image, a shadow and a
 * button that passes the location's scene to the load callback.
 */
using System;
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;
using TMPro;

namespace UserInterface
{
    public class LocationSelector : MonoBehaviour
    {
        [SerializeField] private GameObject sectionAvailable;
        [SerializeField] private GameObject sectionLocked;
        [SerializeField] private TextMeshProUGUI locationName;
        [SerializeField] private Image locationImage;
        [SerializeField] private Image shadow;
        [SerializeField] private Button button;
        [SerializeField] private LocalizationParamsManager lockedMessage;

        private Action<LocationScene> onLoadLocation;
        private LocationScene currentLocation;

        public void SetSelector(LocationLoadingData locationData, Action<LocationScene> loadLocation)
        {
            // A location is locked only in the prologue and only if it is flagged locked for the
            // demo; outside the prologue every location is unlocked.
            bool unlocked = !Player.IS_PROLOGUE || !locationData.isLockedForDemo;
            sectionAvailable.SetActive(unlocked);
            sectionLocked.SetActive(!unlocked);
            // The current location can't be picked again and gets the same shadow as locked ones.
            button.interactable = unlocked && !locationData.currentLocation;
            locationName.text = locationData.locationName;
            locationImage.sprite = locationData.locationImage;
            shadow.enabled = !unlocked || locationData.currentLocation;

            currentLocation = locationData.locationScene;
            onLoadLocation = loadLocation;
            // The locked message names the location through the LOCATION_NAME parameter.
            lockedMessage.SetParameterValue("LOCATION_NAME", locationData.locationName);
            gameObject.SetActive(true);
        }

        public void Select()
        {
            onLoadLocation?.Invoke(currentLocation);
        }
    }
}
