/*
 * Two button types that pick either an indoor shooting mode or a killhouse mode and report it
 * through a callback. In a tutorial only the button whose mode matches the tutorial mode is
 * interactable and outlined. Outside one, every button is interactable with no outline. The
 * interactable flag also gates the base class's hover outline.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace UserInterface
{
    public class IndoorTypeSelectionButton : MiniGameTypeSelectionButton
    {
        [SerializeField] private Controllers.IndoorShootingMode mode;
        private System.Action<Controllers.IndoorShootingMode> onClick;

        public void SetButton(System.Action<Controllers.IndoorShootingMode> onClick, bool inTutorial, Controllers.IndoorShootingMode tutorialMode)
        {
            this.onClick = onClick;
            // Example: in a tutorial with a different mode than this button's, the button is
            // disabled; outside a tutorial it is always enabled.
            interactable = inTutorial ? tutorialMode == mode : true;
            button.interactable = interactable;
            buttonOutline.enabled = inTutorial && tutorialMode == mode;
        }

        public void SelectMode()
        {
            // Nothing happens while the button is not interactable or before SetButton gave it a
            // callback.
            if (interactable)
                onClick?.Invoke(mode);
        }
    }

    public class KillhouseTypeSelectionButton : MiniGameTypeSelectionButton
    {
        [SerializeField] private Controllers.KillhouseMode mode;
        private System.Action<Controllers.KillhouseMode> onClick;

        public void SetButton(System.Action<Controllers.KillhouseMode> onClick, bool inTutorial, Controllers.KillhouseMode tutorialMode)
        {
            this.onClick = onClick;
            // Same rule as the indoor button: only the tutorial's mode is interactable during a
            // tutorial.
            interactable = inTutorial ? tutorialMode == mode : true;
            button.interactable = interactable;
            buttonOutline.enabled = inTutorial && tutorialMode == mode;
        }

        public void SelectMode()
        {
            if (interactable)
                onClick?.Invoke(mode);
        }
    }
}
