/*
 * Lets the player attach to a customization table on the shooting range and strip attachments from
 * the held gun. OnScan highlights the table and shows a cursor hint. OnClick calls Enter, which
 * turns off the table's colliders, shows navigation keys, hides pins and, in the shooting range
 * scene, the sport targets; it then snaps the player to the waypoint every frame and lowers and
 * blocks the gun. Leave, reserved for cancel and escape, undoes these steps and restores the held
 * gun's quest. AttachmentIsMoving is set from outside and holds off both leaving and the next
 * attachment removal.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Controllers;
using EPOOutline;
using UnityEngine.UI;
using Shooting;

namespace Workspaces
{
    public class CustomizationTableShootingRange : MonoBehaviour, UserInterface.IPointOfInterest, IClickable
    {
        /// <summary>
        /// False when no instance is registered, so callers need no null check.
        /// </summary>
        public static bool IS_PLAYER_ATTACHED
            => INSTANCE != null && INSTANCE.isPlayerAttachedToTable;

        /// <summary>
        /// Set by the first instance to wake; later instances leave it unchanged.
        /// </summary>
        public static CustomizationTableShootingRange INSTANCE;

        public string WorkspaceName
            => I2.Loc.LocalizationManager.GetTranslation(shootingRangePostNameLocalizationKey);

        [SerializeField] [LocalizedString] string shootingRangePostNameLocalizationKey = null;

        [SerializeField] Outlinable outline = null;
        [SerializeField] UserInterface.Waypoint customizationWaypoint = null;
        [SerializeField] Collider[] blockShootingColliders = null;
        [SerializeField] Transform pinLocator = null;

        /// <summary>
        /// Half the blink period in seconds; see Update.
        /// </summary>
        float blinkTime = 0.1f;

        Collider customizationCollider;
        CtrlFPP playerFPP;

        public Sprite custiomizationShootingRange;

        bool highlighted;
        bool blinking;
        bool blinkPhase;

        /// <summary>
        /// Filled once in Start by GenerateNotification; each further call appends another hint.
        /// </summary>
        List<UserInterface.KeyDisplayData> onCursorOverHints = new List<UserInterface.KeyDisplayData>();

        public List<PresentOwnedAttachment> allAttachments = new List<PresentOwnedAttachment>();

        /// <summary>
        /// Set outside this class while an attachment animates; RemoveAttachments and Leave wait on
        /// it.
        /// </summary>
        public bool AttachmentIsMoving = false;

        public bool isPlayerAttachedToTable;

        /// <summary>
        /// Guards OnClick against running Enter twice in one frame; Update clears it.
        /// </summary>
        bool isClick;

        public bool skipAnimation;

        void Awake() {
            if (INSTANCE == null) INSTANCE = this;

            customizationCollider = GetComponent<BoxCollider>();
        }

        private void Start()
        {
            isPlayerAttachedToTable = false;

            playerFPP = Player.INSTANCE.GetComponent<CtrlFPP>();

            // The true argument includes inactive children.
            allAttachments = transform.GetComponentsInChildren<PresentOwnedAttachment>(true).ToList();
           
            GenerateNotification();

        }

        public void RemoveAllAttachments() {

            // Removal works only while the player is at the table.
            if(!isPlayerAttachedToTable) {
                return;
            }

            Gun gun = CombatPlayer.INSTANCE.CurrentGun;

            if (gun != null) {
                StartCoroutine(RemoveAttachments(gun));
            }
        }

        /// <summary>
        /// Detaches one port at a time: after each replacement it yields frames until
        /// AttachmentIsMoving is false, so the next removal starts only when the previous move
        /// ends. Ports with nothing attached are skipped.
        /// </summary>
        public IEnumerator RemoveAttachments(Gun g)
        {
            foreach (Port p in g.Ports)
            {
                if (p.AttachedToMe)
                {
                    p.ReplaceAttachment(AtTemplate.None);
                    while(AttachmentIsMoving == true) {
                        yield return null;
                    }
                }
            }

            yield return null;
        }

        void Update()
        {
            // PingPong over 0..0.2 s is below 0.1 for the first 0.1 s and then in every other 0.2
            // s span, e.g. t=0.05 on, t=0.15 and 0.25 off, t=0.35 on.
            blinkPhase = Mathf.PingPong(Time.timeSinceLevelLoad, blinkTime * 2) < blinkTime;

            // OnScan must set highlighted every frame; it is consumed here, so the outline goes
            // off on the frame after scanning stops.
            if (highlighted) {
                if (blinking) {
                    if (blinkPhase) outline.enabled = true;
                    else outline.enabled = false;
                    blinking = false;
                } else {
                    outline.enabled = true;
                }
                highlighted = false;
            } else {
                outline.enabled = false;
            }

            isClick = false;
        }

        IEnumerator SnapPlayer() {

            // Runs until Leave clears the flag, holding the player at the waypoint each frame.
            while (isPlayerAttachedToTable) {
                playerFPP.Snap(customizationWaypoint.transform);
                yield return null;
            }
        }

        /// <summary>
        /// With isBlocked true the gun is not lowered; the lowering-area event and the shooting
        /// block are applied either way.
        /// </summary>
        void BlockCombatPlayer(bool block, bool isBlocked = false) {

            if (isBlocked == false) {
                CombatPlayer.INSTANCE.CycleGunLowered(block);
            }

            CombatPlayer.INSTANCE.OnGunLoweringArea.Invoke();
            CombatPlayer.INSTANCE.isShootingBlocked = block;
        }

        UserInterface.NavigationRequest NavigationOnPlayerEntered()
        {
            // The request stays valid while the player is attached, with priority 2000 and LEAVE
            // plus INTERACT key hints.
            UserInterface.NavigationRequest nav = new UserInterface.NavigationRequest(
                    () => isPlayerAttachedToTable, new List<UserInterface.KeyDisplayData>(), 2000);
            nav.KeyDescriptions.Add(UserInterface.KeyDisplayData.LEAVE, UserInterface.KeyDisplayData.INTERACT);

            return nav;
        }

        void Enter() {
            // Leave is bound to both cancel and escape, so either input exits the table.
            Player.RESERVE_CANCEL(Leave);
            Player.RESERVE_ESCAPE(Leave);

            isPlayerAttachedToTable = true;
            // The table's own collider is off while attached and is turned back on in Leave.
            customizationCollider.enabled = false;

            foreach (Collider col in blockShootingColliders)
            {
                col.enabled = false;
            }

            ManageEvents.RequestNavigation.Invoke(NavigationOnPlayerEntered());
            ManageEvents.EnablePins.Invoke(false);

            if (PersistingSceneSwitcher.SCENE_LOADED_NAME.Equals(PersistingSceneSwitcher.ShootingRangeSceneName)) {
                ManageEvents.EnableSportShootingTarget.Invoke(false, false);
            }

            StartCoroutine(SnapPlayer());

            BlockCombatPlayer(true);
        }

        void Leave() {
            // While an attachment moves, Leave stays reserved and returns without leaving, so the
            // player remains at the table until the move ends.
            if (AttachmentIsMoving == true) {
                Player.RESERVE_CANCEL(Leave);
                Player.RESERVE_ESCAPE(Leave);
                return;
            }

            Player.REMOVE_RESERVATION_FOR_CANCEL(Leave);
            Player.REMOVE_RESERVATION_FOR_ESCAPE(Leave);

            isPlayerAttachedToTable = false;
            
            foreach(Collider col in blockShootingColliders) {
                col.enabled = true;
            }

            customizationCollider.enabled = true;

            BlockCombatPlayer(false, false);

            customizationWaypoint.DisableWaypoint();

            ManageEvents.EnablePins.Invoke(true);

            if (PersistingSceneSwitcher.SCENE_LOADED_NAME.Equals(PersistingSceneSwitcher.ShootingRangeSceneName))
            {
                ManageEvents.EnableSportShootingTarget.Invoke(true, false);
            }
            

            // Restores the held gun's quest when a gun is still held.
            if (CombatPlayer.INSTANCE.CurrentGun != null) {
                Quest.ACTIVATE_QUEST(CombatPlayer.INSTANCE.CurrentGun.mQuest);
            }
            // Raised whether or not a gun is held, with whatever quest is current.
            ManageEvents.QuestRestored?.Invoke(Quest.CURRENT_QUEST);
        }

        public void GenerateNotification() {
            LocalizeConfig workInConfig = new LocalizeConfig("GAME_UI/L_CURSOR_HINT_BASE_WORK_IN");
            workInConfig.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue {
                Name = "PLACE",
                Value = WorkspaceName,
            });
            
            // Hint for the Use key, with the workspace's translated name in the PLACE parameter.
            onCursorOverHints.Add(new UserInterface.KeyDisplayData(RedefinableID.Use, workInConfig));
        }

        public bool OnScan(bool cursorPointing = true) {
            // During a mini game the table neither highlights nor shows hints.
            if(ShootingRange.IS_IN_MINI_GAME) {
                return false;
            }

            highlighted = true;
            // Without the cursor on it, the table still highlights but reports false and shows no
            // hints.
            if (cursorPointing) {
                ManageEvents.ShowCursorHints.Invoke(onCursorOverHints);
                return true;
            }
            return false;
        }

        public bool OnClick() {

            if (ShootingRange.IS_IN_MINI_GAME) {
                return false;
            }

            if (isClick) return false;

            isClick = true;

            Enter();

            // isClick was just set, so this returns true.
            return isClick;
        }

        /// <summary>
        /// Press and grab are not handled by this table.
        /// </summary>
        public bool OnPress(int id) {
            return false;
        }

        public bool OnGrab()
        {
            return false;
        }


        public Sprite GetPointSprite() {
            return this.custiomizationShootingRange;
        }
        public Transform GetPointTransformOverride() {
            return this.pinLocator;
        }
    }
}
