/*
 * Obsolete component that, while the player is in mWorkspace, enters TargetWorkspace when
 * KeyCausingSwap is held. It does nothing while transitions are blocked or a tool is in hand. A
 * press counts only when mPress.BeingPressed returns 1 for the current id.
 */
using System;
using Helpers;
using UnityEngine;

namespace Workspaces
{
    [Obsolete]
    internal class SwapWorkspaces : MonoBehaviour
    {
        public KeyCode KeyCausingSwap;
        public Workspace mWorkspace;
        public Workspace TargetWorkspace;

        /// <summary>
        /// Passed to the Press helper when it is created in Awake.
        /// </summary>
        private float DelayForPress = .3f;
        private Press mPress;
        /// <summary>
        /// Goes up by one on every frame the key is not held, so each separate hold reaches Press
        /// with a new id.
        /// </summary>
        private int id;

        void Awake()
        {
            // With a dependency missing, it logs and returns without creating mPress, but the
            // component stays enabled.
            if (mWorkspace == null || TargetWorkspace == null)
            {
                Debug.LogError($"{this} doesn't have dependencies assigned!");
                return;
            }
            mPress = new Press(DelayForPress);
        }

        void Update()
        {
            if (Player.INSTANCE.CurrentWorkspace == mWorkspace)
            {
                if (Player.TRANSITIONS_BLOCKED)
                    return;

                if (BlendTools.Tool.IN_HAND_TOOL != null)
                    return;

                // SetActive(false) stops later Update calls, but this frame still goes on to the
                // key check.
                if (!TargetWorkspace.isActiveAndEnabled)
                {
                    gameObject.SetActive(false);
                    Debug.Log($"Deactivated {this} as it tried to swap to inactive: {mWorkspace}");
                }

                if (Input.GetKey(KeyCausingSwap))
                {
                    if (mPress.BeingPressed(id) == 1)
                    {
                        TargetWorkspace.Enter();
                    }
                }
                else
                    id++;

            }
        }
    }
}
