/*
 * Keeps a static registry of enabled Invocable components, keyed by name, so code that holds only
 * a string, such as level data, can fire an object's string event through TRY_INVOKE. A component
 * is listed while it is enabled and dropped when it is disabled.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

namespace Quests
{
    public class Invocable : MonoBehaviour
    {
        // I chose a static dictionary here to find invocables as they are entwined to gameobjects enabling they might not be always enabled. 
        public static Dictionary<string, Invocable> INVOCABLES = new Dictionary<string, Invocable>();

        public UnityEvent<string> mEvent = new UnityEvent<string>();

        /// <summary>
        /// Scans for an exact key match, invokes that event with the argument and returns true. It
        /// returns false when no enabled object has that name.
        /// </summary>
        public static bool TRY_INVOKE(string objectName, string argument)
        {
            foreach(KeyValuePair<string, Invocable> invocable in INVOCABLES)
            {
                if (invocable.Key == objectName)
                {
                    invocable.Value.mEvent.Invoke(argument);
                    return true;
                }
            }
            return false;
        }


        private void OnEnable()
        {
            // Keys are GameObject names, so a second enabled object with the same name is not
            // registered and only logs an error.
            if (INVOCABLES.ContainsKey(this.name) == false)
            {
                INVOCABLES.Add(this.name, this);
            }
            else
            {
                Debug.LogError("There's already invocable named: " + this.name + "!");
            }
        }

        private void OnDisable()
        {
            if (INVOCABLES.ContainsKey(this.name) == true)
            {
                INVOCABLES.Remove(this.name);
            }
            else
            {
                Debug.LogError("No invocable named: " + this.name + " to remove!");
            }
        }
    }
}
