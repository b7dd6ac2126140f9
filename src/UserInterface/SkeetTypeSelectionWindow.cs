/*
 * Shows the window where the player picks a skeet mode and a gun before a skeet round at a
 * shooting post. ShowSkeetSelector stores the post, clears earlier choices and wires the mode
 * buttons to SelectSkeetType and the gun buttons to SelectGun. Each choice refreshes the start
 * button through SetStartButton. StartSkeet checks both choices and the reload state again, and
 * asks for confirmation when the chosen gun lacks the Shotgun tag. StartGame then draws the gun,
 * starts the skeet game with the stored post and mode, and hides the window.
 */
using Controllers;
using Shooting;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    public class SkeetTypeSelectionWindow : MonoBehaviour
    {
        [SerializeField] private SkeetTypeSelectionButton[] selectionButtons;
        [SerializeField] private ShowAvailableGunsInteractive showGunsButtons;
        [SerializeField] private ToggleGroup shootingModesGroup;
        [SerializeField] private ToggleGroup activeGunsGroup;

        [SerializeField] private GameObject startGameButton;

        private SkeetMode selectedMode = SkeetMode.NONE;
        private ShootingRangePost post;
        private int gunIndex;

        public void ShowSkeetSelector(ShootingRangePost post, bool inTutorial)
        {
            this.post = post;
            for (int i = 0; i < selectionButtons.Length; i++)
                selectionButtons[i].SetButton(SelectSkeetType, inTutorial, SkeetMode.TrapSkeet);
            showGunsButtons.ShowAvailableGunsButtons(ShootingRange.INSTANCE.AvailableGuns, SelectGun);
            selectedMode = SkeetMode.NONE;
            // -1 means no gun is chosen; SetStartButton and StartSkeet both test for it.
            gunIndex = -1;
            activeGunsGroup.SetAllTogglesOff();
            shootingModesGroup.SetAllTogglesOff();
            startGameButton.SetActive(false);
            gameObject.SetActive(true);
        }

        private void SelectGun(int selectedGunIndex)
        {
            gunIndex = selectedGunIndex;
            SetStartButton();
        }

        private void SelectSkeetType(SkeetMode mode)
        {
            selectedMode = mode;
            // Gun buttons are interactable only while some mode toggle is on, so a gun cannot be
            // picked before a mode. The check reads the toggle group, not the mode argument.
            foreach (AvailableGunButton button in showGunsButtons.displays)
            {
                if (!shootingModesGroup.AnyTogglesOn())
                {
                    button.EnableToogleInteractable(false);
                }
                else
                {
                    button.EnableToogleInteractable(true);
                }
            }
            SetStartButton();
        }

        public void StartSkeet()
        {
            // Both toggle groups and both stored fields must show a choice; otherwise nothing
            // starts.
            if (!shootingModesGroup.AnyTogglesOn() ||
                !activeGunsGroup.AnyTogglesOn() || 
                gunIndex == -1 || 
                selectedMode == SkeetMode.NONE)
            {
                Debug.Log("Need to choose Game mode and Gun");
                return;
            }

            // A round cannot start while the current gun is reloading.
            if (CombatPlayer.INSTANCE.CurrentGun.mAnimCtrl.IsReloading)
            {
                Debug.Log("Wait for end reloading");
                return;
            }

            // A gun without the Shotgun tag needs confirmation first: StartGame is the confirm
            // callback and there is no cancel callback. Shotguns start at once.
            if (!ShootingRange.INSTANCE.AvailableGuns[gunIndex].mTemplate.Tags.Contains(TagOfGun.Shotgun))
            {
                LocalizeConfig confirmationMessageMenu = new LocalizeConfig("ShootingRange/INFO_SKEET_WITHOUT_SHOTGUN");
                ManageEvents.ShowConfirmWindowEvent.Invoke(confirmationMessageMenu, StartGame, null);
            }
            else
            {
                StartGame();
            }
        }

        private void StartGame()
        {
            ShootingRange.INSTANCE.DrawGun(gunIndex);
            SkeetGameController.INSTANCE.StartSkeetGame(post, selectedMode);
            gameObject.SetActive(false);
        }

        public void LeaveSkeet()
        {
            // Uses Unity's object truth test, so nothing happens when no post is current.
            if (Player.CURRENT_POST)
            {
                Player.CURRENT_POST.Leave();
            }
        }

        private void SetStartButton()
        {
            // The start button depends on the toggle groups and gunIndex only; StartSkeet checks
            // selectedMode on its own.
            startGameButton.SetActive((
                shootingModesGroup.AnyTogglesOn() &&
                activeGunsGroup.AnyTogglesOn() &&
                gunIndex != -1) ? 
                true : false);
        }
    }
}
