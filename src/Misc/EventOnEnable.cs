/*
 * Invokes EventEnable each time this component is enabled and EventDisable each time it is
 * disabled, so actions wired in the inspector follow activation.
 */
using UnityEngine;
using UnityEngine.Events;
#pragma warning disable 0108

namespace Misc {
    public class EventOnEnable : MonoBehaviour {
        public UnityEvent EventEnable;
        public UnityEvent EventDisable;

        private void OnEnable() {
            EventEnable.Invoke();
        }
        private void OnDisable() {
            EventDisable.Invoke();
        }
    }
}
