/*
 * Turns a clickable object into a switch that moves a gun between the player or pickup storage and
 * the car, then returns to the workshop scene if it is not loaded. Clicks are taken at most once
 * per frame, because Update clears the flag that OnClick sets.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Workspaces
{
    public class PickupGunDrower : Interactive
    {
        [SerializeField]
        private string onCursorOverInfoPickUpKey;

        private bool clicked;

        public override bool OnClick()
        {
            if (clicked)
            {
                return false;
            }

            // The flag blocks further clicks in the same frame until Update resets it.
            clicked = true;
            if (Shooting.PickupStorage.INSTANCE != null)
            {
                // A carried gun takes priority over the storage's worked-on gun; if neither
                // exists, a gun is taken from the pickup instead.
                Gun gun = Player.INSTANCE.CarriedGun;
                if (gun == null)
                {
                    gun = Shooting.PickupStorage.INSTANCE.CurrentlyWorkedOnGun;
                }

                if (gun != null)
                {
                    Shooting.PickupStorage.INSTANCE.PutGunInCar(gun);
                }

                if (gun == null)
                {
                    Shooting.PickupStorage.INSTANCE.TakeGunFromPickup();
                }
            }

            if (!PersistingSceneSwitcher.IS_WORKSHOP_LOADED) 
            {
                Shooting.ShootingRangePickup.INSTANCE.GoToWorkshop();
            }
            return false;
        }

        public override List<UserInterface.KeyDisplayData> CursorPrompt
        {
            get
            {
                // Shows the configured use prompt only while the workshop scene is not loaded.
                if (!PersistingSceneSwitcher.IS_WORKSHOP_LOADED) 
                {
                    List<UserInterface.KeyDisplayData> keys = new List<UserInterface.KeyDisplayData>();
                    keys.Add(new UserInterface.KeyDisplayData(RedefinableID.Use, new LocalizeConfig(onCursorOverInfoPickUpKey)));
                    return keys;
                }
                return base.CursorPrompt;
            }
        }

        protected override void Update()
        {
            clicked = false;
            base.Update();
        }
    }
}
