/*
 * Lets the player drive a machine's controllables directly with an input axis. Init registers this
 * component as the MachineControl's Override and enables it, and Deinit clears the override and
 * disables it. While enabled, Update turns the smoothed axis into forward or backward slides.
 * Awake disables the component, so nothing moves before Init is called.
 */
using System;
using UnityEngine;

namespace Workspaces
{
    public class AdvancedControl : MonoBehaviour
    {
        public MachineControl mControl;
        public Transform FocusTarget;

        public string UIInfoOverride = "Use precision controls";

        public bool ReverseAxis;

        private bool blocked;

        public RedefinableID inputAxisID = RedefinableID.Vertical;
        public float SpeedModification = 0.5f;

        public void Init()
        {
            Debug.Log($"{this} Initiated");
            mControl.Override = this;
            enabled = true;
        }

        /// <summary>
        /// Runs Init and keeps req, which Update calls every frame with the slide direction so the
        /// caller can veto movement.
        /// </summary>
        public void Init(Func<bool, bool> req, float target, float min, float max, float cutTime = 0.3f)
        {
            Init();
            requirement = req;
        }


        public void Deinit()
        {
            mControl.Override = null;
            enabled = false;
        }

        Func<bool, bool> requirement = null;

        protected virtual void Awake()
        {
            if (!mControl || !FocusTarget)
            {
                Debug.LogError($"{this} doesn't have dependencies!");
            }

            enabled = false;
        }

        protected virtual void Update()
        {
            float axis = InputAxis.GET(inputAxisID).SmoothValue;

            if (ReverseAxis) axis = -axis;

            // An axis of exactly zero counts as backward here; the dead zone below discards it,
            // but the requirement check sees it first.
            bool forward = axis > 0;

            if (requirement != null && !requirement(forward)) return;

            // Only the magnitude is kept from here on, and forward carries the direction. Example:
            // an axis of -0.6 with SpeedModification 0.5 slides Backward with a speed modifier of
            // 0.3.
            axis = Mathf.Abs(axis);

            // Dead zone: magnitudes up to 0.05 move nothing.
            if (axis > 0.05f)
            {
                if (forward)
                {
                    mControl.Controllables.Slide(Controllable.Direction.Forward, SpeedModification * axis);
                }
                else
                {
                    mControl.Controllables.Slide(Controllable.Direction.Backward, SpeedModification * axis);
                }
            }
        }

        public bool OnClick()
        {
            return true;
        }

        public bool OnPress(int id)
        {
            return true;
        }

        public void Unblock()
        {
            blocked = false;
        }
    }
}
