/*
 * Hides the workspace buttons through ManageEvents while enabled and shows them again when
 * disabled.
 */
using UnityEngine;

public class DisableWorkspaceButtonsOnEnable : MonoBehaviour
{
    private void OnEnable()
    {
        ManageEvents.SetWorkspacesButtonsVisibility.Invoke(false);
    }

    private void OnDisable()
    {
        ManageEvents.SetWorkspacesButtonsVisibility.Invoke(true);
    }
}
