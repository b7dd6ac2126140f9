/*
 * Broadcasts field-of-view limits through ManageEvents. It can send an explicit max or min value,
 * set both to FoV to lock the view, or send 0 for both to unlock it.
 */
using UnityEngine;

namespace UserInterface
{
    public class LockFoV : MonoBehaviour
    {
        public float FoV = 44f;

        public void SetMaxFoV(float f)
        {
            ManageEvents.SetMaxFov.Invoke(f);
        }

        public void SetMinFov(float f)
        {
            ManageEvents.SetMinFov.Invoke(f);
        }

        public void LockFov()
        {
            Debug.Log($"Locking Field of View at: {FoV}");
            // Sending the same value as both max and min pins the view to FoV, which is 44 by
            // default.
            ManageEvents.SetMaxFov.Invoke(FoV);
            ManageEvents.SetMinFov.Invoke(FoV);
        }

        public void UnlockFov()
        {
            Debug.Log("Unlocking Field of View");

            ManageEvents.SetMinFov.Invoke(0);
            ManageEvents.SetMaxFov.Invoke(0);
        }
    }
}
