/*
 * Drill bit overheating and replacement. Each DrillHeating call raises overheat, and Update cools
 * it by one unit per second. The drill's emission colour follows the overheat value. Once overheat
 * passes BreakLevel, a coroutine cuts power, raises the elevation control, hides the drill and
 * shows the broken bit. It waits until both controls reach their targets, then until
 * BitWasReplaced or ClickOnBucketWithSpares clears waitingForBitReplace, and then restores power
 * and the drill. IsBitOK is false while that coroutine runs, and OnDisable aborts it.
 */
using System.Collections;
using EPOOutline;
using UnityEngine;

namespace Workspaces
{
    public class ReplaceBit : MonoBehaviour
    {
        public Renderer DrillRenderer;
        public Transform DrillTransform;
        
        public MachineControl PowerBtn;
        public MachineControl ElevationCtrl;

        [Header("BrokenBitObj has to have a clickable that will deactivate itself and also start drill replace animation")]
        public GameObject BrokenBitObj;
        [Header("BrokenBitObj has to have a clickable that will deactivate itself and also start drill replace animation")]
        public GameObject BrokenBitInteraction;
        public Outlinable BrokenBitOutline;
        

        public float BreakLevel = 1;

        private float overheat = 0;
        readonly int IDEmissionColor = Shader.PropertyToID("_EmissionColor");

        private Coroutine replaceBitRoutine = null;
        private bool waitingForBitReplace = false;

        private bool highlightBrokenBit = false;

        public bool IsBitOK => replaceBitRoutine == null;

        void Awake()
        {
            if (!DrillRenderer || !DrillTransform || !PowerBtn || !ElevationCtrl || !BrokenBitObj || !BrokenBitInteraction || !BrokenBitOutline)
                Debug.LogError($"{this} doesn't have dependencies!");
        }

        private void Update()
        {
            // Cooling is one unit per second. The cap is 2 * BreakLevel, so with BreakLevel 1 the
            // value is clamped to at most 2 here, even if DrillHeating pushed it higher in the
            // meantime.
            overheat = Mathf.Clamp(overheat - Time.deltaTime, 0, BreakLevel * 2);
            DrillRenderer.material.SetColor(IDEmissionColor, Color.white * overheat);
            // The broken-bit outline is shown only while a replacement is awaited and the broken
            // bit is visible.
            BrokenBitOutline.enabled = (waitingForBitReplace && BrokenBitObj.activeSelf);
        }

        private void OnDisable()
        {
            overheat = 0;
            DrillRenderer.material.SetColor(IDEmissionColor, Color.black);
            BrokenBitOutline.enabled = false;
            // Interrupts a running replacement and clears replaceBitRoutine.
            if (replaceBitRoutine != null)
            {
                StopCoroutine(replaceBitRoutine);
                replaceBitRoutine = null;
            }
        }

        public void DrillHeating()
        {
            // Heats at 3 units per second of calls. Called every frame against Update's cooling,
            // the net rise is 2 per second, so from 0 with BreakLevel 1 it passes the limit after
            // about 0.5 s.
            overheat += Time.deltaTime * 3;
            DrillRenderer.material.SetColor(IDEmissionColor, Color.white * overheat);

            if (overheat > BreakLevel)
                replaceBitRoutine = StartCoroutine(ReplaceBitRoutine());
        }

        IEnumerator ReplaceBitRoutine()
        {
            ManageEvents.CameraFocusEvent.Invoke(BrokenBitObj.transform, 50, 0);

            // Targets power 0 and elevation 1, both within bounds 0 to 1. SetControl re-enables
            // both controls so that their Update can detect arrival.
            PowerBtn.SetControl(0, 0, 1);
            ElevationCtrl.SetControl(1, 0, 1);
            DrillRenderer.enabled = false;

            BrokenBitObj.SetActive(true);

            // Waits a fixed two seconds before it starts polling the controls' targets.
            yield return new WaitForSeconds(2);
            while (!PowerBtn.OnTarget || !ElevationCtrl.OnTarget)
                yield return null;

            waitingForBitReplace = true;
            BrokenBitInteraction.SetActive(true);
            while (waitingForBitReplace) yield return null;

            PowerBtn.SetControl(1, 0, 1);
            DrillRenderer.enabled = true;
            while (!PowerBtn.OnTarget) yield return null;

            replaceBitRoutine = null;
        }

        public void BitWasReplaced()
        {
            waitingForBitReplace = false;
            Debug.Log("Bit was replaced");

            ManageEvents.CameraFocusEvent.Invoke(BrokenBitObj.transform, 40, 0);
        }

        public void ClickOnBucketWithSpares()
        {
            if (waitingForBitReplace)
            {
                // Tweens the drill renderer's transform to the player's carry hand over 0.3 s. The
                // waiting flag clears only when the tween completes.
                LeanTweenExt.LeanMove(DrillRenderer.transform, Player.INSTANCE.mCarryHand.position, 0.3f)
                    .setOnComplete(() => {
                        waitingForBitReplace = false;
                        DrillRenderer.enabled = false;
                    });
            }
        }
    }
}
