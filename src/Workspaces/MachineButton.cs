/*
 * A physical button that fires onButtonClick when clicked. It starts non-interactive, and
 * SetInteractable turns its outline and collider on or off together. SetTo shows the pressed or
 * released state and then switches interaction off again, so the owner must re-enable the button
 * before each press.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Workspaces
{
    public class MachineButton : MonoBehaviour, IClickable
    {
        [SerializeField] UnityEvent onButtonClick = new UnityEvent();

        [SerializeField] Material modifiedMaterial;
        [SerializeField] Material baseMaterial;

        [SerializeField] Collider buttonCollider;
        [SerializeField] Renderer buttonRenderer;
        [SerializeField] EPOOutline.Outlinable buttonOutline;

        void Start()
        {
            if (!buttonCollider || !buttonRenderer || !buttonOutline)
            {
                Debug.LogError($"Component is missing in MachineButton. GameObj name:" + gameObject.name);
            }

            SetInteractable(false);
        }

        public void SetTo(bool state)
        {
            if (state) FMODUnity.RuntimeManager.PlayOneShotAttached(Controllers.AudioController.workshopSoundsDictionary[WorkshopSounds.sandblastButton], gameObject);

            // Flipping the Y scale to -1 shows the pressed state; the sound plays only on
            // pressing.
            transform.localScale = new Vector3(1f, state ? -1 : 1, 1f);
            buttonRenderer.material = state ? modifiedMaterial : baseMaterial;

            SetInteractable(false);
        }

        public void SetInteractable(bool enabled)
        {
            buttonOutline.enabled = enabled;
            buttonCollider.enabled = enabled;
        }

        /// <summary>
        /// Only activates the cursor; the outline is governed by SetInteractable, not by scanning.
        /// </summary>
        public bool OnScan(bool cursorPointing = true)
        {
            if (cursorPointing) ManageEvents.SetCursorActive.Invoke();

            return true;
        }

        public bool OnClick()
        {
            onButtonClick?.Invoke();
            return true;
        }

        public bool OnPress(int id)
        {
            return false;
        }

        public bool OnGrab()
        {
            return false;
        }
    }
}
