/*
 * Raises UIFeatureUpdatesEvent every frame while this window is active.
 */
using UnityEngine;

namespace UserInterface
{
    public class InteractiveWindow : WindowWithAutomaticLayout
    {
        void Update()
        {
            ManageEvents.UIFeatureUpdatesEvent.Invoke();
        }
    }
}
