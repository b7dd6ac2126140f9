/*
 * Base for the shooting range mini-games. BeginGame and EndGame register and unregister the
 * controller with the ShootingRange singleton. BlockCombatPlayer toggles the combat player's gun
 * lowering and its shooting block. ResetGame raises the user-left-table event for the current
 * quest. HelpRequest opens the assigned help set at page 0. Subclasses override ResetGame and
 * HelpRequest and reuse the shared post, flags and notifications.
 */
using UnityEngine;
using Shooting;
using UserInterface;

namespace Controllers
{
    public class ShootingRangeGameController: MonoBehaviour
    {
        protected ShootingRangePost currentPost;
        protected Transform playerTransform;
        protected CtrlFPP playerFPP;

        [HideInInspector] public bool isReloadBlocked = false;
        [HideInInspector] public bool isGunChangeBlocked = false;

        [SerializeField] protected HelpSet mHelpSet;
        protected bool isHelpWindowOpen = false;

        public void BeginGame()
        {
            ShootingRange.INSTANCE.BeginMiniGame(this);
        }

        public void EndGame()
        {
            ShootingRange.INSTANCE.EndMiniGame();
        }

        /// <summary>
        /// With cycleGunLowered false the gun keeps its lowered state and only the shooting block
        /// changes. The gun-lowering area event is raised whatever block is.
        /// </summary>
        public void BlockCombatPlayer(bool block, bool cycleGunLowered = true)
        {
            if (cycleGunLowered)
            {
                CombatPlayer.INSTANCE.CycleGunLowered(block);
            }

            CombatPlayer.INSTANCE.OnGunLoweringArea.Invoke();
            CombatPlayer.INSTANCE.isShootingBlocked = block;
        }

        public virtual void ResetGame()
        {
            ManageEvents.OnUserLeftTable.Invoke(Quest.CURRENT_QUEST);
        }

        /// <summary>
        /// Returns false without opening anything when no help set is assigned or its IsHelpReady
        /// check fails.
        /// </summary>
        public virtual bool HelpRequest()
        {
            if (mHelpSet == null)
            {
                Debug.LogWarning($"{this} doesn't have help window assigned!");
                return false;
            }

            if (!mHelpSet.IsHelpReady)
            {
                Debug.LogError($"{this} help is empty");
                return false;
            }

            ManageEvents.HelpRequest.Invoke(mHelpSet, 0, true);
            return true;
        }

        /// <summary>
        /// Both notifications last five seconds and are shown and hidden by subclasses, for example
        /// when the player leaves or interrupts a game.
        /// </summary>
        protected NotificationData leavingNotification = new NotificationData(new LocalizeConfig("GAME_UI/L_NOTIFICATION_LEAVE_SKEET_GAME"), null, 5f, true);
        protected NotificationData interruptedNotification = new NotificationData(new LocalizeConfig("GAME_UI/L_NOTIFICATION_SKEET_GAME_INTERRUPTED"), null, 5f, true);
    }
}
