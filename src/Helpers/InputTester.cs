/*
 * Debug component for the redefinable Test input. It logs when Positive1 is redefined, logs the
 * axis down, up and value every frame, and rebinds Positive1 to redefineTestPos1To once whenever
 * FireRedefine is ticked. While any key is held it also logs each KeyCode reported as pressed.
 */
using System;
using UnityEngine;

namespace Helpers
{
    class InputTester : MonoBehaviour
    {
        public KeyCode redefineTestPos1To;

        public bool FireRedefine = false;

        void Awake()
        {
            InputAxis.GET(RedefinableID.Test).SubscribeToRedefineEvent(RedefinableSlot.Positive1, OnPos1KeyRedefined);
        }

        void OnPos1KeyRedefined(InputAxis.InputMethod i)
        {
            Debug.Log(string.Format("Key redefined for input test positive 1 to: {0}", i));
        }

        void Update()
        {
            var axis = InputAxis.GET(RedefinableID.Test);
            Debug.Log(string.Format("Input test: down: {0}, up: {1}, value: {2}", axis.Down, axis.Up, axis.Value));
            if (FireRedefine)
            {
                // Cleared before rebinding, so one tick of the inspector box rebinds exactly once.
                FireRedefine = false;
                axis.SetKey(RedefinableSlot.Positive1, redefineTestPos1To);
            }
            if (Input.anyKey)
            {
                // Walks every KeyCode value in the enum on each frame a key is held.
                var keycodes = Enum.GetValues(typeof(KeyCode));
                foreach (KeyCode key in keycodes)
                {
                    if (Input.GetKey(key))
                    {
                        Debug.Log("KeyCode pressed: " + key.ToString());
                    }
                }
            }
        }
    }
}
