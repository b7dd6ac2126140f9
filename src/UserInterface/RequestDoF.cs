/*
 * Invokes ManageEvents.DoFRequestEvent once every frame while this component is enabled.
 */
using UnityEngine;

namespace UserInterface
{
    class RequestDoF : MonoBehaviour
    {
        private void Update()
        {
            ManageEvents.DoFRequestEvent.Invoke();
        }
    }
}
