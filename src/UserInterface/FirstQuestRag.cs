/*
 * Obsolete rag for the first quest's cleaning: FQPickup picks the rag up and then sets it up with
 * IPC, and finishing unblocks transitions held by FQCleaning before the base finish runs.
 */
using UnityEngine;
using BlendTools;

namespace UserInterface
{
    [RequireComponent(typeof(Renderer))]
    [System.Obsolete]
    public class FirstQuestRag : CleaningRagBlend
    {
        public FirstQuestCleaning FQCleaning;
        public InteractivePartClone IPC;

        protected override void Awake()
        {
            base.Awake();
        }

        public void FQPickup()
        {
            PickUp();
            Setup(IPC);
        }

        protected override void OnFinished()
        {
            Player.UNBLOCK_TRANSITIONS(FQCleaning);
            base.OnFinished();
        }
    }
}
