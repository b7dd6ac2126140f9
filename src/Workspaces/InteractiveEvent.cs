/*
 * Fires OnClickEvent when a click is accepted with empty hands or with an item; clicks with a gun
 * keep the base behaviour.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Workspaces
{
    public class InteractiveEvent : Interactive
    {
        public UnityEvent OnClickEvent = new UnityEvent();

        public override bool OnNothingPresented()
        {
            OnClickEvent.Invoke();

            return true;
        }

        public override bool OnItemPresented(Item i)
        {
            OnClickEvent.Invoke();
            
            return true;
        }
    }
}
