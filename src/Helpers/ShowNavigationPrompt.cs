/*
 * Shows a key hint for one rebindable input. It appears either as a cursor hint or as a navigation
 * request that stays up while ShowNavigation keeps being called.
 */
using System.Collections.Generic;
using UnityEngine;
using UserInterface;

namespace Helpers {
    class ShowNavigationPrompt : MonoBehaviour {
        [SerializeField]
        RedefinableID ID;
        [SerializeField]
        string LocKeyPrompt = "Help/NAV_INTERACT_CLICK";

        bool isKeeping;
        bool isVisible;

        public void ShowPrompt() {
            ManageEvents.SetCursorActive.Invoke();
            ManageEvents.ShowCursorHints.Invoke(new List<KeyDisplayData> {
                new KeyDisplayData(ID, LocKeyPrompt, true)
            });
        }

        /// <summary>
        /// Only the first call while hidden sends a request. Later calls just set isKeeping, which
        /// the Keep callback then consumes.
        /// </summary>
        public void ShowNavigation() {
            isKeeping = true;
            if (!isVisible) {
                isVisible = true;
                ManageEvents.RequestNavigation.Invoke(new NavigationRequest(Keep, new List<KeyDisplayData> {
                    new KeyDisplayData(ID, LocKeyPrompt, true)
                }, 4000));
            }
        }

        /// <summary>
        /// Resetting both flags means the next ShowNavigation after re-enabling sends a new
        /// request.
        /// </summary>
        void OnDisable() {
            isKeeping = false;
            isVisible = false;
        }

        /// <summary>
        /// Each call clears the flag, so the request stays only if ShowNavigation was called again
        /// since the last call. Otherwise it returns false and marks the prompt hidden, so the next
        /// ShowNavigation sends a new request.
        /// </summary>
        private bool Keep() {
            if (isKeeping) {
                isKeeping = false;
                return true;
            }
            else {
                isVisible = false;
                return false;
            }
        }
    }
}
