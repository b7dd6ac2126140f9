/*
 * While enabled, this locks interactions through ManageEvents.InteractionLockEvent to this
 * object's IClickable, and also to Additional's IClickable when Additional is set. On disable, if
 * Additional is still active in the hierarchy, the lock passes to Additional alone. Otherwise the
 * lock is cleared by sending null and UnblockEvent is raised.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Helpers
{
class BlockInteractions : MonoBehaviour
{
    public BlockInteractions Additional;

    public UnityEvent UnblockEvent;

    private void OnEnable()
    {
        if (Additional == null)
            ManageEvents.InteractionLockEvent.Invoke(gameObject.GetComponent<IClickable>());
        else
            ManageEvents.InteractionLockEvent.Invoke(new IClickable[] { gameObject.GetComponent<IClickable>(), Additional.GetComponent<IClickable>() });
    }
    private void OnDisable()
    {
        if (Additional == null)
        {
            ManageEvents.InteractionLockEvent.Invoke(null);
            UnblockEvent.Invoke();
        }
        else if (Additional.gameObject.activeInHierarchy)
            ManageEvents.InteractionLockEvent.Invoke(Additional.GetComponent<IClickable>());
        else
        {
            ManageEvents.InteractionLockEvent.Invoke(null);
            UnblockEvent.Invoke();
        }
    }
}
}
