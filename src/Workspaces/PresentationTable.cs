/*
 * Holds a presented gun at the table's interaction locator. OnGunPresented drops the gun from the
 * player's hands and passes it to Init. Init enters the workspace if needed, hides any previous
 * gun and mounts the new one. Deinit leaves the workspace and releases the gun.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UserInterface;

namespace Workspaces
{
    public class PresentationTable : Workspace
    {
        Gun CurrentlyWorkedOnGun { get; set; }

        public override bool OnGunPresented(Gun g)
        {
            // Entering fails only while transitions are blocked; the gun then stays in hand.
            if (Player.TRANSITIONS_BLOCKED)
                return false;
            Player.INSTANCE.DropGun();
            Init(g);
            return true;
        }

        public void UserHasToCarryGunTo()
        {
            StartCoroutine(CarryGunTo());
        }

        /// <summary>
        /// Waits until the player carries something, then locks interaction to this table. It keeps
        /// running until the carried item is gone and does not unlock on exit.
        /// </summary>
        IEnumerator CarryGunTo()
        {
            while (Player.INSTANCE.CarriedItem == null)
                yield return null;
            ManageEvents.InteractionLockEvent.Invoke(new IClickable[] { this });
            while (Player.INSTANCE.CarriedItem != null)
                yield return null;
        }

        public bool Init(Gun g)
        {
            if (Player.CURRENT_WORKSPACE != this && !Enter())
                return false;
            // A previously mounted gun is deactivated rather than destroyed before the new one
            // takes its place.
            if (CurrentlyWorkedOnGun)
            {
                CurrentlyWorkedOnGun.gameObject.SetActive(false);
                CurrentlyWorkedOnGun = null;
            }
            g.gameObject.SetActive(true);
            // The gun is parented to the locator, copies its world position and gets zero local
            // rotation, so it matches the locator's orientation.
            g.transform.parent = InteractionLocator;
            g.transform.position = InteractionLocator.position;
            g.transform.localRotation = Quaternion.Euler(Vector3.zero);
            CurrentlyWorkedOnGun = g;
            return true;
        }

        public void Deinit(bool setToActive, Action onLeave = null)
        {
            Leave(onLeave);
            // Expects a mounted gun; setToActive decides whether that gun stays visible after
            // leaving.
            CurrentlyWorkedOnGun.gameObject.SetActive(setToActive);
            CurrentlyWorkedOnGun = null;
        }
    }
}
