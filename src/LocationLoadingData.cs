using UnityEngine;

/// <summary>
/// data for displaying locations on to selector, and information to load - image, name ( can be localized ), is unlocked
/// </summary>
[System.Serializable]
public class LocationLoadingData
{
    public LocationScene locationScene;
    public Sprite locationImage; //image shown in menu for location
    public bool isLockedForDemo; //unused as for now, but if requested - unlocks location for demo mode
    public bool currentLocation; //unused, can be used by other components in future to check what location player is in

    [SerializeField] private string locationNameLocKey = default; //locaization key

    public string locationName
    {
        // Translated on every read, so the name follows the current language without caching.
        get
        {
            return I2.Loc.LocalizationManager.GetTranslation(locationNameLocKey);
        }
    }
}
