/*
 * Activates its object when a save indication is requested, and holds a request made while not
 * visible until a later call where isVisible is true.
 */
using UnityEngine;

namespace UserInterface
{
    public class SavingIndicator : MonoBehaviour
    {
        private bool showIndicator;
        public void ShowIndicator(bool show, bool isVisible)
        {
            if (show || showIndicator)
            {
                showIndicator = true;
                if (isVisible)
                {
                    gameObject.SetActive(true);
                    showIndicator = false;
                }
            }
        }
    }
}
