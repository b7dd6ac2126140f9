/*
 * Moves the chair toward whichever adjacent workspace the player is currently in, tweening it to
 * that entry's locator. The object can be scanned to activate the cursor, but clicks, grabs and
 * presses are not handled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Workspaces
{
    public class RollingChair : MonoBehaviour, IClickable
    {
        [Serializable]
        public class AdjacentWorkspace
        {
            public Workspace mWorkspace;
            public Transform Locator;
        }

        public string UIInfo = "Rolling Chair";
        public List<AdjacentWorkspace> AdjacentWorkspaces = new List<AdjacentWorkspace>();


        /// <summary>
        /// Remembers the entry last tweened to, so a tween starts only when the workspace changes
        /// rather than every frame.
        /// </summary>
        AdjacentWorkspace current { get; set; }

        float tweenTime = 0.5f;
        LeanTweenType tweenEase = LeanTweenType.easeInOutSine;

        void Update()
        {
            foreach (var d in AdjacentWorkspaces)
            {
                if (Player.CURRENT_WORKSPACE == d.mWorkspace && current != d)
                {
                    current = null;
                    current = d;
                    // Moves to the locator over half a second with sine ease in and out.
                    LeanTween.move(gameObject, d.Locator, tweenTime).setEase(tweenEase);
                }
            }

        }

        #region Interactable
        public bool OnClick() => false;

        public bool OnGrab() => false;

        public bool OnPress(int id) => false;

        public bool OnScan(bool cursorPointing = true)
        {
            // Only a scan with the cursor pointing at the chair activates the cursor and counts as
            // handled.
            if (cursorPointing)
            {
                ManageEvents.SetCursorActive.Invoke();
                return true;
            }
            return false;
        }
        #endregion
    }
}
