/*
 * Base workspace that holds one gun on the table. Presenting a gun to an empty table enters the
 * workspace and takes the gun from the player, and Init parents it to GunPlacementLocator and
 * makes this workspace the boss of every part. Presenting nothing while a gun is there enters and
 * lifts it to InteractionLocator; cancelling or leaving sets it down again. Deinit and Clear
 * release the gun, SetupGun places one directly, and subclasses add their own setup through the
 * parameterless Init hook.
 */
using System.Collections.Generic;
using UnityEngine;
using Controllers;
using UnityEngine.Events;
namespace Workspaces
{
    public class GunworkWorkspace : Workspace
    {
        public Gun CurrentlyWorkedOnGun { get; protected set; }
        public Transform GunPlacementLocator;

        protected float transitionTime = 0.5f;
        protected LeanTweenType transitionEase = LeanTweenType.easeInOutSine;

        protected override void Awake() {
            base.Awake();

            // Without both locators the component disables itself and never subscribes to the
            // leave event.
            if (InteractionLocator == null || GunPlacementLocator == null) {
                Debug.LogError($"{this} doesn't have dependencies!");
                this.enabled = false;
            } else {
                PlayerLeftEvent.AddListener(OnLeaveAction);
            }
        }

        /// <summary>
        /// Empty-handed interaction is offered only when a gun is already on the table; gun
        /// interaction is offered only when the table is empty.
        /// </summary>
        public override bool InteractiveWithNothing() {
            if (CurrentlyWorkedOnGun) {
                return true;
            }
            return false;
        }

        public override bool InteractiveWithGun() {
            if (!CurrentlyWorkedOnGun) {
                return true;
            }
            return false;
        }

        public override bool OnGunPresented(Gun g) {
            if (CurrentlyWorkedOnGun) {
                Debug.LogError($"{this} has {g} presented while there's already {CurrentlyWorkedOnGun} here!");
                return false;
            }
            // The gun is dropped and attached only if Enter succeeds; otherwise the player keeps
            // it.
            if(Enter()) {
                Player.INSTANCE.DropGun();
                
                Init(g);
                
                return true;
            }
            
            return false;
        }

        public override bool OnNothingPresented() {
            if (CurrentlyWorkedOnGun) {
                if(Enter()) {
                    PickUp();
                }
            }
            // Reports false even after picking up the gun.
            return false;
        }

        public virtual void Init() {
            
        }

        public virtual void Init(Gun g) {
            CurrentlyWorkedOnGun = g;
            g.CurrentWorkspace = this;
            g.transform.SetParent(GunPlacementLocator, true);
            foreach (Part p in g.Configuration) {
                // The cast gives null if the subclass does not implement IPartBoss.
                p.mBoss = this as IPartBoss;
            }

            ManageEvents.InteractionLockEvent.Invoke(null);

            // Runs after the gun is attached, so overrides can read CurrentlyWorkedOnGun.
            this.Init();
        }

        public override bool OnUserCancel() { 
            // A gun held in interaction is put back on the table first; only otherwise does cancel
            // reach the base workspace.
            if (CurrentlyWorkedOnGun && CurrentlyWorkedOnGun.mRootPart.mStatus == StatusOfPart.InInteraction) {
                PutDown();
                return true;
            } else {
                return base.OnUserCancel();
            }
        }

        public virtual void Deinit() {
            if (CurrentlyWorkedOnGun) {
                foreach (Part p in CurrentlyWorkedOnGun.Configuration) {
                    p.mBoss = null;
                }
                CurrentlyWorkedOnGun.mRootPart.mStatus = StatusOfPart.Assembled;
                // Clear is called on the gun's workspace before the reference is dropped.
                CurrentlyWorkedOnGun.CurrentWorkspace.Clear();
                CurrentlyWorkedOnGun = null;
            } else {
                Debug.Log($"{this} deinit without a gun!");
            }
        }

        /// <summary>
        /// Forgets the gun without touching its parts, parent or status.
        /// </summary>
        public virtual void Clear() {
            CurrentlyWorkedOnGun = null;
        }

        /// <summary>
        /// Reassigns the gun without the parenting and boss setup that Init does.
        /// </summary>
        public virtual void Restore(Gun g) {
            CurrentlyWorkedOnGun = g;
        }

        protected virtual void PickUp() {
            Focus();
            CurrentlyWorkedOnGun.mRootPart.Move(InteractionLocator, transitionTime, transitionEase, StatusOfPart.InInteraction);
        }

        protected virtual void PutDown() {
            CurrentlyWorkedOnGun.mRootPart.Move(GunPlacementLocator, transitionTime, transitionEase, StatusOfPart.OnTable);
        }

        protected virtual void OnLeaveAction() {
            if (CurrentlyWorkedOnGun) {
                PutDown();
            }
        }

        public virtual void SetupGun(Gun gun) {

            Init(gun);

            CurrentlyWorkedOnGun.transform.position = GunPlacementLocator.position;
            CurrentlyWorkedOnGun.transform.rotation = GunPlacementLocator.rotation;

            // A zero-time move snaps the root part onto the table with OnTable status.
            CurrentlyWorkedOnGun.mRootPart.Move(GunPlacementLocator, 0, transitionEase, StatusOfPart.OnTable);

            // For a paused quest the gun stays placed, but the workspace forgets it.
            if (gun.mQuest.IsPaused) {
                Clear();
            }
        }

        public override List<UserInterface.KeyDisplayData> CursorPrompt {
            get
            {
                List<UserInterface.KeyDisplayData> prompt = new List<UserInterface.KeyDisplayData>();
                // The Use hint shows when the player carries a gun or the table holds one;
                // otherwise a no-gun hint is shown.
                if (Player.INSTANCE.CarriedGun || CurrentlyWorkedOnGun)
                {
                    LocalizeConfig workInConfig = new LocalizeConfig("GAME_UI/L_CURSOR_HINT_BASE_WORK_IN");
                    workInConfig.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue
                    {
                        Name = "PLACE",
                        Value = WorkspaceName,
                    });
                    prompt.Add(new UserInterface.KeyDisplayData(RedefinableID.Use, workInConfig));
                }
                else
                {
                    prompt.Add(new UserInterface.KeyDisplayData(new LocalizeConfig("GAME_UI/L_CURSOR_HINT_NO_GUN"), true, false));
                }
                return prompt;
            }
        }
    }
}
