/*
 * Counts Activate calls and fires ActivationEvent only on the call where the count equals
 * ActivationsRequired. Later calls do not fire it again, and with a required count of 0 or less it
 * never fires.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Helpers
{
    class EventOnMultipleActivations : MonoBehaviour
    {
        public int ActivationsRequired = 0;
        public UnityEvent ActivationEvent;

        private int activations;

        public void Activate()
        {
            activations++;
            if (activations == ActivationsRequired)
            {
                ActivationEvent.Invoke();
            }
        }
    }
}
