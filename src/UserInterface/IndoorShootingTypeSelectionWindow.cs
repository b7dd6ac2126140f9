/*
 * Shows the indoor shooting mode buttons for a range post. Picking a mode starts the indoor
 * shooting game at once and hides the window.
 */
using Controllers;
using Shooting;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
using static I2.Loc.LocalizationManager;

namespace UserInterface
{
    public class IndoorShootingTypeSelectionWindow : MonoBehaviour
    {
        [SerializeField] private IndoorTypeSelectionButton[] selectionButtons;

        private IndoorShootingMode selectedMode;
        private ShootingRangePost post;

        public void ShowIndoorShootingSelector(ShootingRangePost post, bool inTutorial)
        {
            this.post = post;
            for (int i = 0; i < selectionButtons.Length; i++)
            {
                // Every button receives the same callback and tutorial flag, plus ShootAllTargets
                // as the third argument.
                selectionButtons[i].SetButton(IndoorShootingType, inTutorial, IndoorShootingMode.ShootAllTargets);
            }
            gameObject.SetActive(true);
        }

        private void IndoorShootingType(IndoorShootingMode mode)
        {
            selectedMode = mode;
            StartIndoorShooting();
        }

        private void StartIndoorShooting()
        {
            // Uses the post stored by ShowIndoorShootingSelector, so that method must run first.
            IndoorShootingGameController.INSTANCE.StartIndoorShootingGame(post, selectedMode);
            gameObject.SetActive(false);
        }

        public void LeaveIndoorShooting()
        {
            // Leaving does nothing when the player is at no post.
            if (Player.CURRENT_POST)
            {
                Player.CURRENT_POST.Leave(false);
            }
        }
    }
}
