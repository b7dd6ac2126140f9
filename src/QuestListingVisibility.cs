/*
 * Sets a CanvasGroup's alpha to fully transparent whenever this object is enabled or disabled.
 */
using UnityEngine;

public class QuestListingVisibility : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup visibility;

    private void OnEnable ()
    {
        visibility.alpha = 0.0f;
    }

    private void OnDisable ()
    {
        visibility.alpha = 0.0f;
    }
}
