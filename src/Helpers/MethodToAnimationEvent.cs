/*
 * Gives animation events two methods they can call by name, Method1 and Method2, each firing a
 * UnityEvent set in the inspector.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Helpers
{
    public class MethodToAnimationEvent : MonoBehaviour
    {
        [Header("Event for method 'Method1'")]
        public UnityEvent Method1Event;
        [Header("Event for method 'Method2'")]
        public UnityEvent Method2Event;

        public void Method1()
        {
            Method1Event.Invoke();
        }

        public void Method2()
        {
            Method2Event.Invoke();
        }
    }
}
