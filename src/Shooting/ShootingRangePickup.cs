/*
 * Handles the post where the player leaves the range; it also shows up as a pin. GoToWorkshop
 * saves, picks the confirmation text from the guns' field test progress and then branches: in the
 * prologue every quest's point target must be met before finishing is offered; with a gun in hand
 * a location picker opens; otherwise a confirmation leads to the workshop. The workshop route
 * clears the whole range, while the route to another range keeps the guns by reparenting them to
 * the player camera and clears the static instances so objects in the next scene can register.
 */
using System.Collections.Generic;
using Controllers;
using FMODUnity;
using UnityEngine;

namespace Shooting
{
    public class ShootingRangePickup : ShootingRangePost, UserInterface.IPointOfInterest
    {
        /// <summary>
        /// Cleared by CLEAR_SHOOTING_RANGE and GetGunsAndGoToDifferentRange; this class has no
        /// OnDestroy.
        /// </summary>
        public static ShootingRangePickup INSTANCE;
        [SerializeField] private PickupOpener instantTrunkOpener;
        [SerializeField] private List<LocationLoadingData> locationsLoadingData;
        private static List<Gun> CARRIED_GUNS = new List<Gun>();


        protected override void Awake()
        {
            base.Awake();
            if (INSTANCE == null)
            {
                INSTANCE = this;
            }
            else
            {
                Debug.LogError($"Second instance of {this}!");
                // A second instance deactivates its whole GameObject rather than destroying
                // anything.
                gameObject.SetActive(false);
            }
        }

        private void Start()
        {
            instantTrunkOpener.InstantOpenTrunk();
        }

        public void GoToWorkshop()
        {
            SaveLoadManager.INSTANCE.SaveAfterShootingRange();

            var confirmText = "ShootingRange/L_SHOOTING_RANGE_GO_TO_WORKSHOP";
            foreach (Gun g in ShootingRange.INSTANCE.AvailableGuns)
            {
                // The check stops at the first gun whose field test progress is below 1; for
                // example, one gun at 0.5 switches the prompt to the unfinished text.
                if (g.mQuest.FieldTestProgress() < 1.0f)
                {
                    // This key is passed on to LocalizeConfig, which translates it.
                    confirmText = "ShootingRange/L_SHOOTING_RANGE_NOT_FINISHED_FIELD_TEST";
                    break;
                }
            }

            if (Player.IS_PROLOGUE)
            {
                foreach (Gun g in ShootingRange.INSTANCE.AvailableGuns)
                {
                    // In the prologue a single gun short of its required points blocks leaving,
                    // and the confirmation text chosen above is not used.
                    if (g.mQuest.RequirePoints > g.mQuest.PointsFromShooting)
                    {
                        ManageEvents.ShowInformationWindowEvent.Invoke(new LocalizeConfig("Tutorials/SR_CUSTOM_NEED_TO_FINISH"), null);
                        return;
                    }
                }

                ManageEvents.ShowConfirmWindowEvent.Invoke(new LocalizeConfig("Tutorials/FINISH_PROLOGUE"), ManageEvents.PrologueFinished.Invoke, null);
                return;
            }
            // With a gun in hand, the location picker replaces the confirmation window.
            if (CombatPlayer.INSTANCE.CurrentGun)
            {
                ManageEvents.ShowLocationsSelection.Invoke(locationsLoadingData, OnSelectLocation);
                return;
            }
            ManageEvents.ShowConfirmWindowEvent.Invoke(new LocalizeConfig(confirmText), GetGunsAndGoToWorkshop, null);
        }

        private void FinishDemo()
        {
            PersistingSceneSwitcher.INSTANCE.ExitToMainMenu();
            Debug.LogWarning("Put some thank you screen and feedback");
        }

        /// <summary>
        /// Skips the confirmation, prologue and field test checks and goes straight to the
        /// workshop.
        /// </summary>
        public void FastGoToWorkshop()
        {
            SaveLoadManager.INSTANCE.SaveAfterShootingRange();
            GetGunsAndGoToWorkshop();
        }

        /// <summary>
        /// Locations other than workshop, CQB and shootingRange are ignored.
        /// </summary>
        void OnSelectLocation(LocationScene location)
        {
            if(location == LocationScene.workshop)
            {
                GetGunsAndGoToWorkshop();
                return;
            }
            if (location == LocationScene.CQB || location == LocationScene.shootingRange)
            {
                GetGunsAndGoToDifferentRange(location);
                return;
            }
        }

        void GetGunsAndGoToWorkshop()
        {
            // The range is cleared and shooting is blocked before the save data is loaded back and
            // the workshop scene is requested.
            ShootingRange.CLEAR_SHOOTING_RANGE();
            SaveLoadManager.INSTANCE.LoadDataFromShootingRange();

            Player.INSTANCE.BackFromShooting = true;
            RuntimeManager.PlayOneShot("event:/workshop SFX/Car/StartCar", default);

            PersistingSceneSwitcher.INSTANCE.LoadWorkshop();
        }

        void GetGunsAndGoToDifferentRange(LocationScene location)
        {
            // Unlike CLEAR_SHOOTING_RANGE, shooting is left unblocked here, and the guns are kept.
            CombatPlayer.INSTANCE.isShootingBlocked = false;
            CombatPlayer.INSTANCE.HolsterGun();
            CombatPlayer.INSTANCE.ResetGun();

            foreach (Gun g in Gun.ACTIVE_GUNS)
            {
                // Reparenting moves every active gun out of this range's hierarchy.
                g.transform.SetParent(Player.PLAYER_CAMERA.transform);
            }

            // ShootingRange.Awake claims INSTANCE only when it is null, so these statics are
            // cleared for the next scene's objects to register.
            INSTANCE = null;
            HitDecals.INSTANCE = null;
            ShootingRange.INSTANCE = null;

            if (location == LocationScene.CQB)
            {
                PersistingSceneSwitcher.INSTANCE.LoadCQBRange();
                return;
            }

            if (location == LocationScene.shootingRange)
            {
                PersistingSceneSwitcher.INSTANCE.LoadShootingRange();
                return;
            }

            // Reached only for locations other than CQB and shootingRange, which OnSelectLocation
            // never passes in.
            Debug.LogError($"Invalid shooting range location: {location}.");
        }

        public Sprite GetPointSprite()
        {
            return shootingRangePostIcon;
        }

        public Transform GetPointTransformOverride()
        {
            // Unlike the other posts, the pin uses goalSpritePosition rather than this transform.
            return goalSpritePosition; 
        }
    }
}
