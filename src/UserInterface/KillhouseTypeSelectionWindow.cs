/*
 * Shows the killhouse mode buttons for a range post. Picking a mode starts the killhouse game
 * right away and hides the window.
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
    public class KillhouseTypeSelectionWindow : MonoBehaviour
    {
        [SerializeField] private KillhouseTypeSelectionButton[] selectionButtons;

        private KillhouseMode selectedMode;
        private ShootingRangePost post;

        public void ShowKillhousetSelector(ShootingRangePost post, bool inTutorial)
        {
            this.post = post;
            for (int i = 0; i < selectionButtons.Length; i++)
            {
                // All buttons get the same callback and tutorial flag, with RandomCivilsAndTargets
                // as the third argument.
                selectionButtons[i].SetButton(KillhouseShootingType, inTutorial, KillhouseMode.RandomCivilsAndTargets);
            }
            gameObject.SetActive(true);
        }

        private void KillhouseShootingType(KillhouseMode mode)
        {
            selectedMode = mode;
            StartKillhouse();
        }

        private void StartKillhouse()
        {
            // Uses the post saved by ShowKillhousetSelector, which must have been called first.
            KillhouseGameController.INSTANCE.StartKillhouseGame(post, selectedMode);
            gameObject.SetActive(false);
        }

        public void LeaveKillhouse()
        {
            // Without a current post there is nothing to leave.
            if (Player.CURRENT_POST)
            {
                Player.CURRENT_POST.Leave(false);
            }
        }
    }
}
