/*
 * Item the player puts on with empty hands. It refuses until SetInteractivity(true) has been
 * called. PutOn hides the object, plays a sound, unlocks interaction and runs an optional
 * callback. TakeOff shows the object again and sets it back to non-interactive, so it has to be
 * re-enabled before it can be worn again.
 */
using System;
using System.Collections.Generic;
using EPOOutline;
using FMODUnity;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UserInterface;

namespace Workspaces
{
    public class Wearable : Interactive
    {
        /// <summary>
        /// True between PutOn and TakeOff.
        /// </summary>
        public bool IsWornByPlayer { get; private set; }

        /// <summary>
        /// Holds only one action, which SetOnPutOnAction replaces. A null action is skipped in
        /// PutOn.
        /// </summary>
        private System.Action onPutOnAction;
        /// <summary>
        /// Set to false before base.Awake runs, so the item starts non-interactive.
        /// </summary>
        private bool isInteractive;

        /// <summary>
        /// Sound event paths played attached to this object when it is put on and taken off.
        /// </summary>
        public string AudioPathPutOn = "event:/workshop SFX/AssemblingTable/PickUpPartController";
        public string AudioPathTakeOff = "event:/workshop SFX/AssemblingTable/PutDownPartController";

        protected override void Awake()
        {
            isInteractive = false;
            base.Awake();
        }

        /// <summary>
        /// Calls OnScan(false) only while the item is not worn.
        /// </summary>
        public void Request()
        {
            if (!IsWornByPlayer)
            {
                OnScan(false);
            }
        }

        /// <summary>
        /// Refuses while the item is worn or not interactive. Returns true only after PutOn has
        /// run.
        /// </summary>
        public override bool OnNothingPresented()
        {
            if (IsWornByPlayer)
                return false;
            if(!isInteractive)
                return false;
            
            PutOn();
            return true;
        }

        protected virtual void PutOn()
        {
            IsWornByPlayer = true;
            gameObject.SetActive(false);
            RuntimeManager.PlayOneShotAttached(AudioPathPutOn, gameObject);
            ManageEvents.InteractionUnlockEvent.Invoke(this);
            onPutOnAction?.Invoke();
        }

        /// <summary>
        /// Resets interactivity to false, so the item cannot be put on again until
        /// SetInteractivity(true) is called.
        /// </summary>
        public virtual void TakeOff()
        {
            IsWornByPlayer = false;
            gameObject.SetActive(true);
            RuntimeManager.PlayOneShotAttached(AudioPathTakeOff, gameObject);
            SetInteractivity(false);
        }

        public void SetOnPutOnAction(System.Action action)
        {
            onPutOnAction = action;
        }

        /// <summary>
        /// The outline is active only while the item is interactive, whether or not it is worn.
        /// </summary>
        public override void Highlight()
        {  
            if (isInteractive)
                mOutline.SetOutlineType(Outlinable.OutlineType.outlineActive);
            else
                mOutline.SetOutlineType(Outlinable.OutlineType.outlineNeutral);
            base.Highlight();
        }

        /// <summary>
        /// Shows a Use prompt when the item is interactive, and a non-interactive help line
        /// otherwise.
        /// </summary>
        public override List<KeyDisplayData> CursorPrompt
        {
            get
            {
                if (isInteractive)
                    return new List<KeyDisplayData> { new KeyDisplayData(RedefinableID.Use, "Help/WearablePutOn", true) };
                else
                    return new List<KeyDisplayData> { new KeyDisplayData("Help/WearableNotInteractive", true, false) };
            }
        }

        public void SetInteractivity(bool interactive)
        {
            isInteractive = interactive;
        }
    }
}
