using System;

namespace EPOOutline
{
    using UnityEngine;

    /// <summary>
    /// Simple component that listens to the appearance and disappearance of objects and notifies about it.
    /// </summary>
    public class VisibilityListener : MonoBehaviour
    {
        /// <summary>
        /// Receives true when any camera starts rendering this object and false when no camera
        /// does; Unity sends these messages only to objects that have a Renderer.
        /// </summary>
        public Action<bool> OnVisibilityChanged;
        /// <summary>
        /// Called by Unity.
        /// </summary>
        private void OnBecameVisible()
        {
            if (OnVisibilityChanged != null)
            {
                OnVisibilityChanged.Invoke(true);
            }
        }

        /// <summary>
        /// Called by Unity.
        /// </summary>
        private void OnBecameInvisible()
        {
            if (OnVisibilityChanged != null)
            {
                OnVisibilityChanged.Invoke(false);
            }
        }
    }
}
