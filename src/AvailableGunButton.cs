/*
 * A toggle button for one gun in a selection row. SetDisplay shows the gun icon, wires the toggle
 * to report the gun's index, and leaves the button blocked and un-set. When the toggle changes,
 * the stored callback receives the index on selection or -1 on deselection. The background sprite
 * and icon colour then switch between the active and available looks. EnableToogleInteractable
 * later unblocks or blocks the button and clears its on state first.
 */
using UnityEngine;
using UnityEngine.UI;
using UserInterface;

/// <summary>
/// std button for gun selections in shooting so we can change throug them
/// </summary>
public class AvailableGunButton : MonoBehaviour
{
    [SerializeField] private Image gunIcon = default;
    [SerializeField] private Image backgroundImage = default;
    [SerializeField] private Color blockedGunColor = default;
    [SerializeField] private Toggle gunToggleButton = default;

    [SerializeField] private Sprite activeGunBG;
    [SerializeField] private Sprite availableGunBG;

    [SerializeField] private Color gunActive;
    [SerializeField] private Color gunAvailable;

    private System.Action<int> selectGunOnClick;

    /// <summary>
    /// set button display and click action
    /// </summary>
    /// <param name="gun"></param>
    /// <param name="gunIndex"></param>
    /// <param name="onClick"></param>
    public void SetDisplay (Gun gun, int gunIndex, System.Action<int> onClick)
    {
        selectGunOnClick = onClick;

        // Resets to the available look so a reused button does not keep an earlier selection's
        // sprite and colour.
        SetActive(false);

        gunIcon.sprite = gun.mTemplate.gunIcon;

        // Listeners are cleared first because the button can be set up again; without this, one
        // change would fire every earlier gun's handler as well.
        gunToggleButton.onValueChanged.RemoveAllListeners();

        if (onClick != null)
            gunToggleButton.onValueChanged.AddListener(delegate (bool value) { OnValueChanged(value, gunIndex); });

        EnableToogleInteractable(false);
    }

    public void OnValueChanged (bool isOn, int gunIndex)
    {
        if (isOn && selectGunOnClick != null)
        {
            selectGunOnClick.Invoke(gunIndex);
        } else
        {
            selectGunOnClick.Invoke(-1);
        }

        SetActive(isOn);
    }

    private void SetActive (bool active)
    {
        backgroundImage.sprite = active ? activeGunBG : availableGunBG;
        gunIcon.color = active ? gunActive : gunAvailable;
    }

    public void EnableToogleInteractable (bool enabled)
    {
        // If the toggle was on, this raises OnValueChanged(false), so the callback receives -1 and
        // the look returns to available.
        gunToggleButton.isOn = false; // force it to un-set
        gunToggleButton.interactable = enabled;

        if (!enabled)
        {
            backgroundImage.color = blockedGunColor;
        } else
        {
            backgroundImage.color = Color.white;
        }
    }
}
