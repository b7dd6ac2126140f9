/*
 * Keeps the list of guns the player can switch between in a shooting range scene and passes each
 * gun choice on to CombatPlayer. Awake claims a single static instance and subscribes a one-shot
 * scene-unload callback. Start takes over any guns already in Gun.ACTIVE_GUNS, draws the first,
 * and one frame later publishes the list to the UI through ManageEvents. Number keys, RequireGun
 * and gun supply all draw through DrawGun, which checks the index, the slot and RequiredTags. A
 * mini game controller, set by BeginMiniGame and cleared by EndMiniGame, can block gun changes,
 * and CLEAR_SHOOTING_RANGE destroys the guns and drops both static instances.
 */
using System.Collections.Generic;
using System.Linq;
using Controllers;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Shooting
{
    public class ShootingRange : MonoBehaviour
    {
        /// <summary>
        /// A gun's index in this list is the slot that DrawGun and the Gun1 to Gun4 inputs use;
        /// slot 0 is the one drawn by default.
        /// </summary>
        public List<Gun> AvailableGuns = new List<Gun>();
        public static ShootingRange INSTANCE;

        /// <summary>
        /// The bool cast uses Unity's object truthiness, so a destroyed instance whose static
        /// reference is still set counts as no mini game.
        /// </summary>
        public static bool IS_IN_MINI_GAME => (bool)INSTANCE && INSTANCE.InMiniGame;
        public static ShootingRangeGameController CURRENT_MINI_GAME => INSTANCE ? INSTANCE.miniGameController : null;
        public List<TagOfGun> RequiredTags { get; private set; }

        private CharacterController playerCtrl;
        private PlayerFocus playerF;

        private System.Action OnDeinit;
        private int maxGunCases = 4;
        private ShootingRangeGameController miniGameController;

        private void Awake()
        {
            // Player.INSTANCE and its controller are dereferenced before any check, so they must
            // already exist when this Awake runs.
            playerCtrl = Player.INSTANCE.mControllerFPP.mCharC;
            playerF = PlayerFocus.INSTANCE;

            // A missing dependency is only logged; setup continues regardless.
            if (playerCtrl == null || playerF == null)
            {
                Debug.LogError($"{this} doesn't have dependencies!");
            }


            if (INSTANCE == null)
            {
                INSTANCE = this;
            }
            else
            {
                // Destroy(this) removes only this component, not its GameObject, and the return
                // keeps a rejected duplicate from subscribing to sceneUnloaded.
                Destroy(this);
                return;
            }

            // ShowPins unsubscribes itself, so it runs only on the first scene unload after this
            // Awake.
            SceneManager.sceneUnloaded += ShowPins;
        }

        private void Start()
        {
            // Guns that already exist, for example ones carried in from another range, are each
            // supplied, slot 0 is drawn and the current quest is announced as restored; with no
            // active guns all of this is skipped.
            if (Gun.ACTIVE_GUNS.Count > 0)
            {
                foreach (var g in Gun.ACTIVE_GUNS)
                {
                    GunSupplied(g);
                }

                DrawGun(0);
                ManageEvents.QuestRestored?.Invoke(Quest.CURRENT_QUEST);
            }

            StartCoroutine(WaitAndShowGuns());
        }

        System.Collections.IEnumerator WaitAndShowGuns()
        {
            // Waiting one frame lets every Start of the newly loaded objects run before the UI
            // events fire.
            yield return null;
            ManageEvents.ShowShootingRangeGuns.Invoke(AvailableGuns);
            // Slot 0 is indexed directly, so at least one gun must be available by this point.
            ManageEvents.SelectGunDisplay.Invoke(AvailableGuns[0]);
        }

        private void ShowPins(Scene scene)
        {
            // Collects every loaded MonoBehaviour that implements IPointOfInterest and keeps only
            // those that are also IClickable as the global pin list.
            var pointsOfInterest = FindObjectsOfType<MonoBehaviour>().OfType<UserInterface.IPointOfInterest>().ToList();
            ManageEvents.POINTS_OF_INTERESTS = pointsOfInterest.OfType<IClickable>().ToList();
            SceneManager.sceneUnloaded -= ShowPins;
        }

        private void OnDestroy()
        {
            // The static is cleared only when it points to this component, so destroying a
            // rejected duplicate leaves the live instance registered.
            if (INSTANCE == this)
            {
                INSTANCE = null;
            }
        }

        void Update()
        {
            // No gun switching while the player is at a post or while the current mini game blocks
            // gun changes.
            if (Player.CURRENT_POST || (CURRENT_MINI_GAME && CURRENT_MINI_GAME.isGunChangeBlocked))
            {
                return;
            }

            // Because of the else-if chain, at most one key is handled per frame and the
            // lowest-numbered key wins; Gun1 maps to slot 0.
            if (InputAxis.GET(RedefinableID.Gun1).Down)
            {
                DrawGun(0);
            }
            else if (InputAxis.GET(RedefinableID.Gun2).Down)
            {
                DrawGun(1);
            }
            else if (InputAxis.GET(RedefinableID.Gun3).Down)
            {
                DrawGun(2);
            }
            else if (InputAxis.GET(RedefinableID.Gun4).Down)
            {
                DrawGun(3);
            }
        }

        /// <summary>
        /// Duplicates are rejected with an error. Otherwise the gun's local transforms are zeroed,
        /// it is hidden and appended, the list is republished, and slot 0 is drawn if the player
        /// holds nothing. For example, the first gun supplied to an empty list lands in slot 0 and
        /// is drawn at once.
        /// </summary>
        private void GunSupplied(Gun g)
        {
            if (AvailableGuns.Contains(g))
            {
                Debug.LogError($"Trying tu supply a gun already in available guns: {g}!");
                return;
            }

            Debug.Log($"Gun supplied: {g}");
            g.mRootPart.transform.LocalZero();

            g.gameObject.SetActive(false);
            // Iterating a Transform visits only its direct children, so deeper descendants keep
            // their local offsets.
            foreach (Transform p in g.transform)
            {
                p.LocalZero();
            }

            AvailableGuns.Add(g);
            ManageEvents.ShowShootingRangeGuns.Invoke(AvailableGuns);

            g.mAnimCtrl.AnimatorInit();
            if (CombatPlayer.INSTANCE.CurrentGun == null)
            {
                DrawGun(0);
            }
        }

        /// <summary>
        /// Only removes the entry; the UI list and the held gun are not updated.
        /// </summary>
        private void GunRemoved(Gun g)
        {
            AvailableGuns.Remove(g);
        }

        /// <summary>
        /// A null or empty list clears the requirement. Otherwise the held gun is kept if it has
        /// every tag; if not, the first matching slot is drawn. For example, with tags {A, B}, a
        /// held gun tagged only A and slot 2 tagged A and B, DrawGun(2) runs and the result is
        /// true. CurrentGun is dereferenced, so a gun must be in hand when tags are given.
        /// </summary>
        public bool RequireGun(List<TagOfGun> tags)
        {
            //value: null disables requirement
            if (tags == null)
            {
                Debug.Log($"{this} does not require specific gun anymore.");
                RequiredTags = null;
                return true;
            }
            //empty table disables requirement
            if (tags.Count == 0)
            {
                Debug.Log($"{this} does not require specific gun anymore.");
                RequiredTags = null;
                return true;
            }

            Debug.Log($"{this} requires only gun will every tag from: {tags.ToStringElements()}.");
            //check if player has any matching guns
            if (!CombatPlayer.INSTANCE.CurrentGun.mTemplate.HasEveryTag(tags))
            {
                bool found = false;
                for (int i = 0; i < AvailableGuns.Count; i++)
                {
                    if (AvailableGuns[i].mTemplate.HasEveryTag(tags))
                    {
                        // RequiredTags is set before DrawGun, so the tag check inside DrawGun
                        // uses the new requirement.
                        RequiredTags = tags;
                        DrawGun(i);
                        found = true;
                        break;
                    }
                }
                // On failure RequiredTags keeps its previous value and the held gun is unchanged.
                if (!found)
                {
                    Debug.LogError($"Can't require {tags.ToStringElements()} as player doesn't have any matching guns!");
                    return false;
                }
            }

            RequiredTags = tags;
            return true;
        }

        /// <summary>
        /// Invalid or refused requests are logged or shown to the player, and the current gun stays
        /// in hand.
        /// </summary>
        public void DrawGun(int i)
        {
            if (i < 0 || i >= AvailableGuns.Count)
            {
                Debug.Log("Draw gun invalid argument!");
                return;
            }

            // Unity's null check also catches an entry whose gun object has been destroyed.
            if (AvailableGuns[i] == null)
            {
                Debug.Log($"No gun under {i}");
                return;
            }

            // A refused gun triggers an information window whose GUN parameter lists the required
            // tags.
            if (RequiredTags != null && RequiredTags.Count > 0 && !AvailableGuns[i].mTemplate.HasEveryTag(RequiredTags))
            {
                var localizeConfig = new LocalizeConfig("ShootingRange/REQUIRED_GUN");
                localizeConfig.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue
                {
                    Name = "GUN",
                    Value = RequiredTags.ToStringElements()
                });
                ManageEvents.ShowInformationWindowEvent.Invoke(localizeConfig, null);
                return;
            }

            CombatPlayer.INSTANCE.DrawGun(AvailableGuns[i]);
        }

        /// <summary>
        /// The list is cleared without destroying the gun objects and without republishing it to
        /// the UI.
        /// </summary>
        public void ResetGuns()
        {
            CombatPlayer.INSTANCE.ResetGun();
            AvailableGuns.Clear();
        }

        /// <summary>
        /// Instantiates the gun case prefab and a quest under this object, links the case, gun and
        /// quest to each other, applies the configuration index and then supplies the gun. The case
        /// Animator is switched off.
        /// </summary>
        public void InitializeGun(TemplGun gunTemplate, int gunConfigIndex, GameObject questTemplate)
        {
            var instance = Instantiate(gunTemplate.Prefab, transform).GetComponent<ItemGunCase>();
            var gun = instance.mGun;
            instance.gameObject.GetComponent<Animator>().enabled = false;

            Quest quest = Instantiate(questTemplate, transform).GetComponent<Quest>();
            instance.mQuest = quest;
            gun.mQuest = quest;
            quest.mCase = instance;

            quest.GunID = gunTemplate.GunName;
            quest.name = "Quest for added gun: " + gunTemplate.GunName;

            gun.SetToConfiguration(gunConfigIndex, false);

            GunSupplied(gun);
        }

        /// <summary>
        /// Replaces the whole list: the held gun and list are reset, the guns are supplied in order
        /// and slot 0 is drawn. With an empty input, DrawGun(0) only logs an invalid argument.
        /// </summary>
        public void InitializeGuns(List<Gun> guns)
        {
            Debug.Log($"Initialize Guns: {guns.Count} on: {this}.");
            ResetGuns();
            for (int i = 0; i < guns.Count; i++)
            {
                GunSupplied(guns[i]);
            }
            DrawGun(0);
        }

        public void BeginMiniGame(ShootingRangeGameController gameController)
        {
            miniGameController = gameController;
        }

        /// <summary>
        /// Unlike ResetMiniGame, this needs an active controller, since it calls ResetGame without
        /// a null check.
        /// </summary>
        public void EndMiniGame()
        {
            miniGameController.ResetGame();
            miniGameController = null;
        }

        public void ResetMiniGame()
        {
            if (miniGameController != null)
            {
                miniGameController.ResetGame();
            }
        }

        private bool InMiniGame => miniGameController != null;

        /// <summary>
        /// Shooting is blocked and the gun is holstered and reset before anything is destroyed. The
        /// CombatPlayer calls run even when no range instance exists.
        /// </summary>
        public static void CLEAR_SHOOTING_RANGE()
        {
            Debug.Log("Clearing shooting range.");
            CombatPlayer.INSTANCE.isShootingBlocked = true;
            CombatPlayer.INSTANCE.HolsterGun();
            CombatPlayer.INSTANCE.ResetGun();

            if (INSTANCE)
            {
                for (int i = 0; i < INSTANCE.AvailableGuns.Count; i++)
                {
                    if (INSTANCE.AvailableGuns[i] != null)
                    {
                        // DestroyImmediate removes the guns at once instead of at the end of the
                        // frame, so they are already gone when the gun case search below runs.
                        DestroyImmediate(INSTANCE.AvailableGuns[i].gameObject);
                    }
                }

                foreach (var cases in FindObjectsOfType<ItemGunCase>())
                {
                    Debug.LogWarning("Clear shooting range found gun cases, is this due to using dev functions or is it a problem?");
                    if (cases.mQuest)
                    {
                        Destroy(cases.mQuest.gameObject);
                    }
                    Destroy(cases.gameObject);
                }

                // The static is cleared while the component still lives; its later OnDestroy then
                // sees another value and leaves any new instance alone.
                INSTANCE = null;
            }

            ShootingRangePickup.INSTANCE = null;
        }
    }
}
