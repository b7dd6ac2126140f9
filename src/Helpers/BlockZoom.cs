/*
 * Sends ManageEvents.BlockCameraZoom with true when this component is enabled and false when it is
 * disabled, passing itself as the sender.
 */
using UnityEngine;

namespace Helpers
{
class BlockZoom : MonoBehaviour
{
    [SerializeField]
    private bool blockOnEnable;

    private void OnEnable() => ManageEvents.BlockCameraZoom.Invoke(this, true);
    private void OnDisable() => ManageEvents.BlockCameraZoom.Invoke(this, false);
}
}
