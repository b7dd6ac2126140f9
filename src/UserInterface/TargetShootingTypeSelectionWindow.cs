/*
 * Lets the player choose a target shooting mode and one of the range's guns before starting the
 * target shooting game at a post. Mode buttons call SelectTargetShootingType, gun buttons call
 * SelectGun, and both refresh the start button. That button shows only when a mode toggle, a gun
 * toggle and a gun index are all set. Sharpshooter mode limits which guns can be toggled.
 * StartTargetShooting checks the choice again, draws the chosen gun and hides the window.
 */
using Controllers;
using Shooting;
using System;
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
using static I2.Loc.LocalizationManager;

namespace UserInterface
{
    public class TargetShootingTypeSelectionWindow : MonoBehaviour
    {
        [SerializeField] private TargetShootingTypeSelectionButton[] selectionButtons;
        [SerializeField] private ShowAvailableGunsInteractive showGunsButtons;
        [SerializeField] private ToggleGroup shootingModesGroup;
        [SerializeField] private ToggleGroup activeGunsGroup;
        [SerializeField] private GameObject startGameButton;
        private TargetShootingMode selectedMode;
        private ShootingRangePost post;
        /// <summary>
        /// Index into ShootingRange.INSTANCE.AvailableGuns; -1 means no gun is chosen.
        /// </summary>
        private int gunIndex;
        /// <summary>
        /// Gun IDs allowed in Sharpshooter mode.
        /// </summary>
        readonly List<string> sharpshootingAvailableGuns = new List<string>() { "AK47" };

        public void ShowTargetShootingtSelector(ShootingRangePost post, bool inTutorial)
        {
            this.post = post;

            SelectTargetShootingType(TargetShootingMode.NONE);

            for (int i = 0; i < selectionButtons.Length; i++)
            {
                selectionButtons[i].SetButton(SelectTargetShootingType, inTutorial, TargetShootingMode.OneMag);
            }

            if (ShootingRange.INSTANCE)
                showGunsButtons.ShowAvailableGunsButtons(ShootingRange.INSTANCE.AvailableGuns, SelectGun);

            // Resets state after the buttons are built; SetAllTogglesOff(false) clears the groups
            // without sending toggle callbacks.
            gunIndex = -1;
            selectedMode = TargetShootingMode.NONE;
            activeGunsGroup.SetAllTogglesOff(false);
            shootingModesGroup.SetAllTogglesOff(false);
            startGameButton.SetActive(false);
            gameObject.SetActive(true);
        }

        private void SelectTargetShootingType(TargetShootingMode mode)
        {
            selectedMode = mode;

            if (mode == TargetShootingMode.Sharpshooter)
            {
                // Switching to Sharpshooter forgets the previous gun, so the start button hides
                // until a gun is picked again.
                gunIndex = -1;

                //disable not available gun on mode Sharpshooter
                for (int i = 0; i < ShootingRange.INSTANCE.AvailableGuns.Count; i++)
                {
                    // displays is indexed by AvailableGuns position, so both must list guns in the
                    // same order.
                    if (sharpshootingAvailableGuns.Contains(ShootingRange.INSTANCE.AvailableGuns[i].mTemplate.GunID))
                    {
                        showGunsButtons.displays[i].EnableToogleInteractable(true);
                    }
                    else
                    {
                        showGunsButtons.displays[i].EnableToogleInteractable(false);
                    }
                }
            }
            else
            {
                foreach (var gun in showGunsButtons.displays)
                {
                    // Outside Sharpshooter, gun toggles are usable only while some mode toggle is
                    // on.
                    if (!shootingModesGroup.AnyTogglesOn())
                    {
                        gun.EnableToogleInteractable(false);
                    }
                    else
                    {
                        gun.EnableToogleInteractable(true);
                    }
                }
            }
            SetStartButton();
        }
        private void SetStartButton()
        {
            startGameButton.SetActive(shootingModesGroup.AnyTogglesOn() && activeGunsGroup.AnyTogglesOn() && gunIndex != -1);
        }
        private void SelectGun(int selectedGunIndex)
        {
            gunIndex = selectedGunIndex;
            SetStartButton();
        }

        /// <summary>
        /// Repeats the start button's conditions and also requires a mode other than NONE.
        /// </summary>
        public void StartTargetShooting()
        {
            // Check options
            if (!shootingModesGroup.AnyTogglesOn() || !activeGunsGroup.AnyTogglesOn() || gunIndex < 0 || selectedMode == TargetShootingMode.NONE)
            {
                Debug.Log("Need to choose Game mode and Gun");
                return;
            }
            // Starting is refused while the current gun is reloading.
            if (CombatPlayer.INSTANCE.CurrentGun.mAnimCtrl.IsReloading)
            {
                Debug.Log("Wait for end reloading");
                return;
            };

            // The chosen gun is drawn before the game starts with the stored post and mode.
            ShootingRange.INSTANCE.DrawGun(gunIndex);
            TargetShootingGameController.INSTANCE.StartTargetShootingGame(post, selectedMode);
            gameObject.SetActive(false);
        }

        public void LeaveTargetShooting()
        {
            // Does nothing when the player is at no post.
            if (Player.CURRENT_POST)
            {
                Player.CURRENT_POST.Leave(false);
            }
        }

        private bool CheckGunForGameType(bool existInList, TagOfGun tag)
        {
            if (ShootingRange.INSTANCE.AvailableGuns[gunIndex].mTemplate.Tags.Contains(tag) == existInList)
                return true;
            else
                return false;
        }
    }
}
