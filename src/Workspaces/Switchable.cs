/*
 * Clickable option that outlines while scanned. A click raises the switch-window request with its
 * SwitchBetweenObjects owner and itself. PickMe makes the owner show this option's objects and can
 * also enable or disable every sibling switchable. Clicks and scans do nothing while the component
 * is disabled.
 */
using UnityEngine;
using EPOOutline;

namespace Workspaces
{
    [RequireComponent(typeof(Outlinable))]
    public class Switchable : MonoBehaviour, IClickable
    {
        public SwitchBetweenObjects mBoss;

        public string UIInfo = "Switchable Object";

        private bool isHighlighted = false;
        private Outlinable mOutline;
        private void Awake()
        {
            mOutline = GetComponent<Outlinable>();
        }
        private void Update()
        {
            // Update does not run on a disabled behaviour, so disabling through TurnOnOrOff leaves
            // the outline in its last-frame state.
            if(enabled)
            {
                mOutline.enabled = isHighlighted;
                isHighlighted = false;
            }
        }

        public enum SwitchAll
        {
            /// <summary>
            /// -1 leaves the switchables' enabled state as it is, and 0 and 1 disable or enable all
            /// of them.
            /// </summary>
            dontchange = -1,
            switchoff = 0,
            switchon = 1,
        }

        /// <summary>
        /// The owner shows this option first. Switching off afterwards disables every switchable,
        /// including this one, so later clicks and scans return false.
        /// </summary>
        public void PickMe(SwitchAll switchSwitchables = SwitchAll.dontchange)
        {
            mBoss.Pick(this);
            switch(switchSwitchables)
            {
                case SwitchAll.switchoff:
                    mBoss.TurnOnOrOff(false);
                    break;
                case SwitchAll.switchon:
                    mBoss.TurnOnOrOff(true);
                    break;
            }
        }

        public bool OnClick()
        {
            //Somehow external script has to put content and open window 
            if(enabled)
            {
                ManageEvents.RequestSwitchWindow.Invoke(mBoss, this);
                return true;
            }
            return false;
        }

        public bool OnGrab()
        {
            return false;
        }

        public bool OnPress(int id)
        {
            return false;
        }

        /// <summary>
        /// Marks the highlight for the next Update and activates the cursor, only while enabled.
        /// </summary>
        public bool OnScan(bool cursorPointing = true)
        {
            if(enabled)
            {
                isHighlighted = true;
                ManageEvents.SetCursorActive.Invoke();
                return true;
            }
            return false;
        }
    }
}
