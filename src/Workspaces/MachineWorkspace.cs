/*
 * Workspace whose cancel behaviour is supplied from outside through OnUserCancelAction, and which
 * refocuses when the player leaves.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

namespace Workspaces
{
    internal class MachineWorkspace : Workspace
    {
        public Action OnUserCancelAction { get; set; }
        public string UIInformation = "You are working on Bench Drill\nAD to move piece\nWS to control drill";

        protected override void Awake()
        {
            base.Awake();
            PlayerLeftEvent.AddListener(PlayerLeft);
        }

        /// <summary>
        /// Reports the cancel as handled only when an action is assigned; otherwise it logs a
        /// warning and returns false.
        /// </summary>
        public override bool OnUserCancel()
        {
            if(OnUserCancelAction != null)
            {
                OnUserCancelAction();
                return true;
            }

            Debug.LogWarning($"Cancel not implemented by {this}!");
            return false;
        }


        private void PlayerLeft()
        {
            Focus(30, 0);
        }

    }
}
