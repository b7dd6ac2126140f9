/*
 * Clickable stock block that shows either a transparent material or the metal material for its
 * substance, and can drive an attached MachineControl. SetupBlock resets the block to its
 * transparent, disabled state. The on-click methods register callbacks that also disable the
 * element, and SetBlockControl sets the control's target and reached callback. Every control call
 * is skipped when no control is assigned.
 */
using UnityEngine.Events;

namespace Workspaces
{
    public class MetalBlock : MachineInteractableElement
    {
        [UnityEngine.SerializeField]
        private UnityEngine.Renderer blockRenderer;
        [UnityEngine.SerializeField]
        private MachineControl control;
        [UnityEngine.SerializeField]
        private UnityEngine.Material transparentMat, aluminumMat, steelMat;

        private Substance blockSubstance;

        public void SetupBlock(Substance substance, bool setInfo = false)
        {
            blockSubstance = substance;
            SetBlockTransparent();
            EnableElement(false);

            if (control)
            {
                control.Reset();
            }

            if (setInfo)
            {
                // Any substance other than aluminium uses the steel info key.
                SetInfo(substance == Substance.aluminium ? "Workspace/L_CNC_MACHINE_ALU_BLOCK" : "Workspace/L_CNC_MACHINE_STEEL_BLOCK");
            }
        }

        public void SetBlockMetalOnClick(System.Action onClick)
        {
            // Runs once: after the callback, RemoveAllListeners also removes this listener, then
            // the block turns metal and is disabled.
            ClickEvent.AddListener(() =>
            {
                onClick?.Invoke();
                ClickEvent.RemoveAllListeners();
                SetBlockMetal();
                EnableElement(false);
            });
        }

        public void SetBlockControlOnClick(System.Action onClick)
        {
            if (control)
            {
                // Listeners are added, not replaced, so repeated calls stack callbacks on the
                // control.
                control.AdditionalOnClickEvent.AddListener(() =>
                {
                    onClick?.Invoke();
                    EnableElement(false);
                });
            }
        }

        public void SetBlockControl(float target, bool click, UnityAction onTargetReached)
        {
            if (control)
            {
                control.SetControl(target, 0, 1);

                // Only a target of exactly 1 enables the element. Any other target leaves its
                // enabled state unchanged.
                if (target == 1f)
                    EnableElement(true);

                if (click) control.OnClick();

                control.SetOnTarget(onTargetReached);
            }
        }

        public void SetBlockTransparent()
        {
            if (blockRenderer)
            {
                blockRenderer.material = transparentMat;
            }
        }

        public void SetBlockMetal()
        {
            if (blockRenderer)
            {
                // Any substance other than aluminium gets the steel material.
                blockRenderer.material = blockSubstance == Substance.aluminium ? aluminumMat : steelMat;
            }
        }
    }
}
