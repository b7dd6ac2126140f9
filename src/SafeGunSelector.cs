/*
 * One entry in a gun list. SetGunSelector fills in the gun's name, the sprite of its current
 * configuration and a sold marker. It then wires the button to call the selection callback with
 * this gun and this selector. The highlight is just the background image being enabled, and each
 * setup starts unselected.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// gun selection in safe for quest start
/// </summary>
public class SafeGunSelector : MonoBehaviour
{

    [SerializeField] private TextMeshProUGUI gunName = default;
    [SerializeField] private Image selectorBG = default;
    [SerializeField] private Image gunImage = default;
    [SerializeField] private Image gunSoldIcon = default;
    [SerializeField] private Button btnSelector;

    private Gun currentGun;
    private System.Action showGunDetails;
    private System.Action closeGunDetails;

    public void SetGunSelector(Gun gun, System.Action<Gun, SafeGunSelector> selectGun, System.Action showDetails, System.Action closeDetails)
    {
        currentGun = null;

        currentGun = gun;
        showGunDetails = showDetails;
        closeGunDetails = closeDetails;

        gunName.text = gun.GunName;
        // The sprite comes from the template's configuration at the gun's current config index.
        gunImage.sprite = gun.mTemplate.Configurations[gun.CurrentConfig].UISprite;
        gunSoldIcon.enabled = currentGun.mQuest.IsGunSold;

        // Listeners are cleared because pooled selectors are set up again for other guns.
        btnSelector.onClick.RemoveAllListeners();
        btnSelector.onClick.AddListener(() => selectGun(gun, this));

        SetSelection(false);
    }

    public void SetSelection(bool selected)
    {
        selectorBG.enabled = selected;
    }

    private void ShowGunDetails()
    {
        if (currentGun != null)
        {
            ManageEvents.ShowGunDetails.Invoke(currentGun, closeGunDetails);
            showGunDetails?.Invoke();
        }
    }
}
