/*
 * Hides UI through ManageEvents.EnableUiVisibility while enabled and shows it again when disabled;
 * with no listeners nothing happens.
 */
using UnityEngine;

public class DisableUIOnEnable : MonoBehaviour
{
    [SerializeField]
    bool includeIgnore;
    private void OnEnable()
    {
        ManageEvents.EnableUiVisibility?.Invoke(false, includeIgnore);
    }

    private void OnDisable()
    {
        ManageEvents.EnableUiVisibility?.Invoke(true, includeIgnore);
    }
}
