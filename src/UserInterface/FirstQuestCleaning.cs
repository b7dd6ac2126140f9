/*
 * Clickable marker for the first quest's cleaning step. Init locks interaction onto this object,
 * shows it, blocks the cancel action and hands the finish callback to the cleaning workspace.
 * Entering the cleaning workspace hides the marker and unlocks interaction, and CleaningFinished
 * releases the cancel block.
 */
using System;
using UnityEngine;

namespace UserInterface
{
    public class FirstQuestCleaning : MonoHighlightable, IClickable, IGoalSprite
    {
        [SerializeField]
        Sprite icon;

        public void Init(Action<InfoOnPart> onFinished)
        {
            Extensions.Invoke<IClickable>(ManageEvents.InteractionLockEvent, this);
            gameObject.SetActive(true);
            Player.RESERVE_CANCEL(OnUserCancel);

            Workspaces.Cleaning.INSTANCE.CleaningFinishedAction = onFinished;
            Workspaces.Cleaning.INSTANCE.PlayerEnteredEvent.AddListener(OnPlayerEnterCleaning);
        }

        void OnPlayerEnterCleaning()
        {
            Debug.Log("First quest cleaning entered");
            // One-shot: the listener removes itself, so later entries do nothing.
            Workspaces.Cleaning.INSTANCE.PlayerEnteredEvent.RemoveListener(OnPlayerEnterCleaning);
            gameObject.SetActive(false);
            ManageEvents.InteractionUnlockEvent.Invoke(this);
        }

        public void CleaningFinished()
        {
            Debug.Log("First quest cleaning finished");
            gameObject.SetActive(false);
            Player.REMOVE_RESERVATION_FOR_CANCEL(OnUserCancel);
        }

        void OnUserCancel()
        {
            Debug.Log(string.Format("Cancel blocked by {0}", this));
            // Re-reserves cancel while the marker is still visible, so cancel stays blocked until
            // it is hidden.
            if (gameObject.activeInHierarchy)
            {
                Player.RESERVE_CANCEL(OnUserCancel);
            }
        }

        public bool OnScan(bool cursorPointing = true)
        {
            // Highlights on every scan and passes the pointing flag back unchanged.
            Highlight();
            return cursorPointing;
        }

        public bool OnClick()
        {
            Workspaces.Cleaning.INSTANCE.OnNothingPresented();
            return true;
        }

        public bool OnPress(int id)
        {
            // Presses and grabs are not handled.
            return false;
        }

        public bool OnGrab()
        {
            return false;
        }

        public Sprite GetGoalSprite()
        {
            return icon;
        }

        public Transform GetGoalTransformOverride()
        {
            return transform;
        }
    }
}
