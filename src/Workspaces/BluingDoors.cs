/*
 * A clickable door that flips an animator bool each time it is clicked, allowing at most one flip
 * until the next Update call. CloseDoors shuts and locks it, and while it is locked every click
 * runs the caller's callback instead of moving the door. The cursor prompt reads the same bool, so
 * it offers "close" while the doors are open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Workspaces
{
    public class BluingDoors : Interactive
    {
        [SerializeField] private Helpers.SetAnimatorParam doorOpener;
        private bool                                      isLocked;
        private bool                                      isClicked;
        private Action                                    onLockedClick;

        public override bool OnClick()
        {
            // While locked, a click only runs the stored callback and reports the click as
            // unhandled.
            if (isLocked)
            {
                onLockedClick?.Invoke();
                return false;
            }

            // Guards against a second toggle before Update clears the flag, which would flip the
            // doors straight back.
            if (isClicked == true)
            {
                return false;
            }

            isClicked = true;
            // Toggles from the animator's current state rather than a local copy, so changes made
            // by CloseDoors or OpenDoors are respected.
            doorOpener.SetBool(!doorOpener.GetBool());

            return true;
        }

        public void CloseDoors(Action onLocked)
        {
            // Once locked, only UnlockDoors clears the lock; OpenDoors moves the doors but leaves
            // isLocked as it is.
            isLocked    = true;
            onLockedClick = onLocked;
            doorOpener.SetBool(false);
        }

        public void OpenDoors()
        {
            doorOpener.SetBool(true);
        }

        public void UnlockDoors()
        {
            isLocked = false;
        }

        protected override void Update()
        {
            // Clears the flag before the base update, so the next click can toggle again.
            isClicked = false;
            base.Update();
        }

        public override List<UserInterface.KeyDisplayData> CursorPrompt
        {
            get
            {
                const string label = "Workspace/L_DOOR_OPEN";
                const string labelOpened = "Workspace/L_DOOR_CLOSE";

                var promptDatas = new List<UserInterface.KeyDisplayData>();
                var opened = doorOpener.GetBool();
                promptDatas.Add(new UserInterface.KeyDisplayData(RedefinableID.Use, new LocalizeConfig(opened ? labelOpened : label)));
                return promptDatas;
            }
        }
    }
}
