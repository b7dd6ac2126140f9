/*
 * Clickable machine control that drives a list of Controllables together. A click cycles them when
 * SlideToOnClick is set, and a press slides them when SlideOnPress is set. Both are refused while
 * any Condition is unmet, and both are handed to an AdvancedControl when one is assigned as
 * Override. SetTarget or SetControl gives the Controllables an operation target, and Update then
 * watches OnTarget. When the target is reached, Update fires OnTargetReached once, disables this
 * component and clears the target. OnScan and OnPress set a highlight flag that Update reads and
 * clears each frame, so the outline only stays lit while it is renewed.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using EPOOutline;
using System.Text;
using I2.Loc;

namespace Workspaces
{

    [RequireComponent(typeof(Outlinable), typeof(Collider))]
    public class MachineControl : MonoBehaviour, IClickable
    {
        [LocalizedString]public string UIInfo = "Machine Control";

        public bool SlideOnPress;
        public bool SlideToOnClick;

        public UnityEvent AdditionalOnClickEvent = new();
        public UnityEvent OnTargetReached = new();

        public List<Controllable> Controllables = new();

        [System.Serializable]
        public class Condition
        {
            public Controllable mControllable;
            [Header("Condition will be met if mControllable.Factor = ")]
            public float FactorEquals = -1;
            /// <summary>
            /// A FactorEquals of -1 means the condition is always met. Otherwise it needs exact
            /// float equality: with FactorEquals 1, the condition holds only while Factor is
            /// exactly 1, not 0.999.
            /// </summary>
            public bool IsMet => FactorEquals == -1 || mControllable.Factor == FactorEquals;
        }
        public List<Condition> Conditions = new();

        /// <summary>
        /// True for an empty Conditions list, and false as soon as one condition is unmet.
        /// </summary>
        private bool ConditionsMet
        {
            get
            {
                foreach (Condition condition in Conditions)
                {
                    if (!condition.IsMet)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// While set, Update stops driving the outline and OnEnable leaves the collider off.
        /// </summary>
        private bool overrideController;
        public AdvancedControl Override { get; set; }

        [Header("For testing, set manually in editor to 0-1:")]
        public float ForceSetFactor = -1;

        /// <summary>
        /// Set target machine factor by SetOpTarget to Controllables
        /// -1 means no operation target. When all controlls reach target the machine stops
        /// </summary>
        public float OperationTarget = -1;

        /// <summary>
        /// A negative OperationTarget counts as no target and yields true. Otherwise every
        /// controllable must report OnTarget, and an empty list also yields true.
        /// </summary>
        public bool OnTarget
        {
            get
            {
                if (OperationTarget < 0)
                    return true;
                bool ret = true;
                foreach (Controllable ctrlb in Controllables)
                {
                    if (!ctrlb.OnTarget())
                        ret = false;
                }

                return ret;
            }
        }

        private string UIInfoWithCtrl
        {
            get
            {
                StringBuilder sb = new(LocalizationManager.GetTranslation(UIInfo));
                if (SlideToOnClick)
                    sb.Append(LocalizationManager.GetTranslation("Workspace/L_MACHINE_CONTROL_CLICK_TO_MOVE"));
                if (SlideOnPress)
                    sb.Append(LocalizationManager.GetTranslation("Workspace/L_MACHINE_CONTROL_HOLD_TO_NUDGE"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// Starts from the translated UIInfo and appends a blocked notice with the translated
        /// UIInfo of each unmet condition's controllable, one per unmet condition.
        /// </summary>
        private string UIInfoBlocked
        {
            get
            {
                StringBuilder sb = new(LocalizationManager.GetTranslation(UIInfo));
                foreach (Condition condition in Conditions)
                {
                    if (!condition.IsMet)
                        sb.Append(LocalizationManager.GetTranslation("Workspace/L_MACHINE_CONTROL_BLOCKED") + " "
                                  + LocalizationManager.GetTranslation(condition.mControllable.UIInfo));
                }
                return sb.ToString();
            }
        }

        #region Building & Destroying


        private Outlinable mOutline;
        private Collider mCollider;
        protected virtual void Awake()
        {
            mOutline = GetComponent<Outlinable>();
            mCollider = GetComponent<Collider>();
        }
        /// <summary>
        /// The collider comes back only for controls that are not overridden.
        /// </summary>
        private void OnEnable()
        {
            if (!overrideController)
                mCollider.enabled = true;
        }
        private void OnDisable()
        {
            mOutline.enabled = false;
            mCollider.enabled = false;
        }

        /// <summary>
        /// Disables the collider whether the flag is being set or cleared; it is turned back on
        /// only by OnEnable with the flag clear. The collider is looked up here if Awake has not
        /// cached it yet.
        /// </summary>
        public void OverrideControl(bool overrideControl)
        {
            overrideController = overrideControl;
            if (!mCollider)
                mCollider = GetComponent<Collider>();
            mCollider.enabled = false;
        }

        #endregion


        /// <summary>
        /// Set by OnScan and OnPress during a frame, and consumed and cleared by the next Update,
        /// so the highlight needs a fresh scan or press every frame.
        /// </summary>
        private bool isHighlighted = false;
        protected virtual void Update()
        {
            if (!overrideController)
            {
                // The outline also stays on for as long as an operation target is pending.
                mOutline.enabled = isHighlighted || OperationTarget >= 0;
                isHighlighted = false;
            }


            //set force factor
            if (ForceSetFactor >= 0)
                SlideTo(ForceSetFactor);
            // Reset every frame so that a value typed into the inspector is applied exactly once.
            ForceSetFactor = -1;

            // OnTargetReached is cleared after invoking, so its listeners are one-shot. Disabling
            // the component stops Update until SetControl or Reset(min, max) enables it again.
            if (OperationTarget >= 0 && OnTarget)
            {
                Debug.Log($"{this} is on target, disabling.");
                OnTargetReached?.Invoke();
                OnTargetReached.RemoveAllListeners();
                enabled = false;
                OperationTarget = -1;
            }

        }


        /// <summary>
        /// Each controllable receives the target before OperationTarget records it; any negative
        /// value leaves the control in its no-target state.
        /// </summary>
        public void SetTarget(float f)
        {
            Debug.Log($"{this} operation target set to: {f}");

            foreach (Controllable ctrlb in Controllables)
                ctrlb.SetOpTarget(f);

            OperationTarget = f;
        }
        /// <summary>
        /// Enabling comes first so that Update can watch for the target; passing enableMe false
        /// leaves the target set but unwatched. For example, SetControl(0, 0, 1) targets 0 within
        /// bounds 0 to 1.
        /// </summary>
        public void SetControl(float target, float min, float max, bool enableMe = true)
        {
            enabled = enableMe;
            SetTarget(target);
            Controllables.SetMinMax(min, max);
        }
        /// <summary>
        /// Negative speeds are ignored and leave every speed unchanged; zero is accepted.
        /// </summary>
        public void SetSpeed(float speed)
        {
            if (speed < 0) return;

            for (int i = 0; i < Controllables.Count; i++)
                Controllables[i].Speed = speed;
        }




        public void Cycle()
        {
            Controllables.Cycle();
        }
        public void SlideTo(float f)
        {
            Controllables.SlideTo(f);
        }
        public void Slide()
        {
            Controllables.Slide();
        }



        public void Slide(Controllable.Direction dir, float speedMod)
        {
            Controllables.Slide(dir, speedMod);
        }

        /// <summary>
        /// The additional event fires and loses its listeners before the override and condition
        /// checks, so it fires once even on a blocked click. Returns the override's result, or true
        /// only when the controllables were cycled.
        /// </summary>
        public virtual bool OnClick()
        {
            AdditionalOnClickEvent?.Invoke();
            AdditionalOnClickEvent.RemoveAllListeners();

            if (Override)
                return Override.OnClick();

            if (!ConditionsMet)
                return false;

            if (SlideToOnClick)
            {
                Controllables.Cycle();
                return true;
            }
            return false;
        }

        public bool OnGrab()
        {
            return false;
        }
        /// <summary>
        /// Goes to the override first; otherwise, when conditions allow it, marks the control
        /// highlighted for this frame and slides the controllables.
        /// </summary>
        public virtual bool OnPress(int id)
        {
            if (Override)
                return Override.OnPress(id);

            if (!ConditionsMet)
                return false;

            if (SlideOnPress)
            {
                isHighlighted = true;
                ManageEvents.SetCursorActive.Invoke();

                Controllables.Slide();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Outline colour: white when overridden, red when conditions block the control, green when
        /// the cursor points at an unblocked control. Otherwise it is white and the method returns
        /// false. The dilate shift grows to 2 only on the pointing paths, never on the blocked one.
        /// </summary>
        public bool OnScan(bool cursorPointing=true)
        {
            isHighlighted = true;
            mOutline.DilateShift = 0.5f;

            if (Override)
            {
                ManageEvents.SetCursorActive.Invoke();
                mOutline.OutlineColor = Color.white;
                if (cursorPointing)
                    mOutline.DilateShift = 2;
            }
            else if (!ConditionsMet)
            {
                ManageEvents.SetCursorActive.Invoke();
                mOutline.OutlineColor = Color.red;
            }
            else if (cursorPointing)
            {
                ManageEvents.SetCursorActive.Invoke();
                mOutline.OutlineColor = Color.green;
                mOutline.DilateShift = 2;
            }
            else
            {
                mOutline.OutlineColor = Color.white;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces any earlier listeners with this single one, which Update removes again after it
        /// fires.
        /// </summary>
        public void SetOnTarget(UnityAction onTargetReached)
        {
            OnTargetReached.RemoveAllListeners();
            OnTargetReached.AddListener(onTargetReached);
        }



        /// <summary>
        /// Also clears the operation target and re-enables the component, unlike the parameterless
        /// Reset, which only resets the controllables.
        /// </summary>
        public void Reset(float min, float max)
        {
            foreach (Controllable ctrl in Controllables)
                ctrl.Reset(min, max);
            OperationTarget = -1;
            enabled = true;
        }
        public void Reset()
        {
            foreach (Controllable ctrl in Controllables)
                ctrl.Reset();
        }


    }
}
