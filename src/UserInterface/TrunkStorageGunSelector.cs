/*
 * One clickable gun entry: SetGun fills in the name and the sprite of the gun's current
 * configuration, and SelectGun plays a click sound and hands the stored gun to the callback.
 */
using Controllers;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using FMODUnity;
using Workspaces;

namespace UserInterface
{
    public class TrunkStorageGunSelector : MonoBehaviour
    {
        [SerializeField] private Image gunImage = null;
        [SerializeField] private TextMeshProUGUI gunName = null;
        private Gun currentGun;
        private Action<Gun> onGunSelected;

        public void SetGun(Gun gun, Action<Gun> onSelected)
        {
            currentGun = null;
            currentGun = gun;
            onGunSelected = onSelected;
            gunName.text = gun.GunName;
            gunImage.sprite = gun.mTemplate.Configurations[gun.CurrentConfig].UISprite;
        }

        public void SelectGun()
        {
            RuntimeManager.PlayOneShot(AudioController.UISoundsDictionary[UISounds.gameOnClick]);
            // With no callback set, a click only plays the sound.
            onGunSelected?.Invoke(currentGun);
        }
    }
}
