/*
 * Clickable world object that passes Command and Argument to Mail.MAIL_BUTTON_CLICK, either after
 * a confirmation window showing PopupText or at once. If that call returns true and IsOneUse is
 * set, the object deactivates. It highlights when the cursor scans it or when the player is within
 * DistanceToHiglight, and it ignores grab and press.
 */
using Quests;
using UnityEngine;

namespace Helpers
{
    class MailCommandOnClick : MonoHighlightable, IClickable
    {
        [SerializeField]
        private string Command = "Command";

        [SerializeField]
        private int Argument;

        [SerializeField]
        private bool IsOneUse = true;
        [SerializeField]
        private string PopupText = "Pick it up?";
        [SerializeField]
        private bool RequirePopup = true;

        [SerializeField]
        private float DistanceToHiglight = 1;

        public bool OnClick()
        {
            if (RequirePopup)
            {
                // Use is given as the confirm action, so the command runs only if the player
                // confirms.
                ManageEvents.ShowConfirmWindowEvent.Invoke(new LocalizeConfig(PopupText), Use, null);
            } else
            {
                Use();
            }
            // Returns true even when only the popup opened, so the click counts as handled before
            // the command runs.
            return true;
        }

        private void Use()
        {
            if (Mail.MAIL_BUTTON_CLICK(Command, Argument) && IsOneUse)
            {
                gameObject.SetActive(false);
            }
        }

        public bool OnGrab()
        {
            return false;
        }

        public bool OnPress(int id)
        {
            return false;
        }

        public bool OnScan(bool cursorPointing = true)
        {
            if (cursorPointing)
            {
                Highlight();
            }
            // Reports the object as targeted only when the cursor points at it.
            return cursorPointing;
        }

        protected override void Update()
        {
            base.Update();
            if (Vector3.Distance(transform.position, Player.INSTANCE.transform.position) < DistanceToHiglight)
            {
                Highlight();
            }
        }
    }
}
