/*
 * A passive gun slot that shows a gun's icon and its one-based key number, with SetActive
 * switching the background sprite and icon tint between active and available.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AvailableGunDisplay : MonoBehaviour
{
    [SerializeField] private Image displayBG = default;
    [SerializeField] private Image gunIcon = default;
    [SerializeField] private TextMeshProUGUI gunKey = default;

    [SerializeField] private Sprite activeGunBG;
    [SerializeField] private Sprite availableGunBG;

    [SerializeField] private Color gunActive;
    [SerializeField] private Color gunAvailable;

    public void SetDisplay (Gun gun, int gunIndex)
    {
        gunIcon.sprite = gun.mTemplate.gunIcon;
        // The index is zero-based, so index 0 shows key "1".
        gunKey.text = (gunIndex + 1).ToString();
    }

    public void SetActive (bool active)
    {
        displayBG.sprite = active ? activeGunBG : availableGunBG;
        gunIcon.color = active ? gunActive : gunAvailable;
    }
}
