/*
 * Drilling workspace that registers one modify operation for an AK receiver. Its Operation runs a
 * coroutine that currently waits 5 seconds and completes without any player input, then finishes
 * and calls back. Awake only logs when references are missing and does not stop. Leaving the
 * workspace moves the receiver back to its start, hides it and resets the elevation, lock and
 * power controls.
 */
using System.Collections;
using UnityEngine;

namespace Workspaces
{
    class DrillOps : MachineOperations
    {
        public MachineControl ElevationControl;
        public MachineControl ElevationLock;
        public MachineControl PowerBtn;
        public AdvancedControl DrillAdvanced;

        public MachineWorkspace DrillWorkspace;
        public Controllable Drill;

        [Header("Operation Modify AK Receiver")]
        public ModifyPart ModifyAKReceiver;
        public MoveBetweenPoints AKReceiverMove;
        public DeactivateObjects AKReceiverHoles;
        public Cut[] AKReceiverCuts;
        public bool TEST = false;

        /// <summary>
        /// Cleared by MoveFinished.
        /// </summary>
        bool waitForMove = false;
        /// <summary>
        /// Invoked by PieceClicked only when it has been set.
        /// </summary>
        System.Action onPieceClicked { get; set; }

        protected override void Awake()
        {
            base.Awake();
            if (ElevationControl == null || ElevationLock == null || PowerBtn == null || mIPC == null || AKReceiverMove == null || DrillAdvanced == null
                || DrillWorkspace == null || Drill == null)
            {
                Debug.LogError($"No dependencies for {this}!");
            }

            // The coroutine handle is kept in RunningOp and cleared when the coroutine ends.
            ModifyAKReceiver.Operation = (onFinish) =>
            {
                RunningOp = StartCoroutine(DrillingAKReceiver(onFinish));
            };
            modifyPartsOps.Add(ModifyAKReceiver);
        }

        public override void ResetOnLeave()
        {
            base.ResetOnLeave();
            AKReceiverMove.MoveBackToStart();
            AKReceiverMove.ObjToMove.SetActive(false);

            ElevationControl.Reset(0f, 1f);
            ElevationLock.Reset(0f, 1f);
            PowerBtn.Reset(0f, 1f);
        }

        #region Operation Modify AK Receiver
        [System.Obsolete("Test only")]
        public void InitDrillAKReceiver()
        {
            StartCoroutine(DrillingAKReceiver(null));
        }

        public void PieceClicked()
        {
            Debug.Log("Piece clicked on Drill Ops");
            if (onPieceClicked != null)
            {
                onPieceClicked();
            }
        }

        /// <summary>
        /// Waits 5 seconds and then one more frame, calls Finish, clears RunningOp and calls
        /// onFinished if it is given; InitDrillAKReceiver passes null.
        /// </summary>
        IEnumerator DrillingAKReceiver(System.Action onFinished)
        {
            Debug.Log($"<b>{this} starting operation drilling AK Receiver.</b>");
            Debug.LogWarning("Problems with implementation, temproarily removed, process will autocomplete");
            yield return new WaitForSeconds(5f);

            yield return null;
            Finish();
            RunningOp = null;
            onFinished?.Invoke();
        }

        bool canSendWarning = true;
        /// <summary>
        /// Parsed as (IsOnPoint in 1..3) || forward, so forward motion is always allowed. Example:
        /// point 0 moving backward returns false and clears canSendWarning, which a delayed call
        /// restores after 0.5 s.
        /// </summary>
        bool DrillingAdvancedRequirement(bool forward)
        {
            if (AKReceiverMove.IsOnPoint > 0 && AKReceiverMove.IsOnPoint < 4 || forward)
            {
                return true;
            }
            if (canSendWarning)
            {
                canSendWarning = false;
                LeanTween.delayedCall(0.5f, () => canSendWarning = true);
            }
            return false;
        }

        void MoveFinished()
        {
            waitForMove = false;
        }
        #endregion //Operation Modify AK Receiver
    }
}
