/*
 * Manages the gas tank that feeds a consumer. When the consumer is empty, the player can pay to
 * have a new tank delivered. The carried tank is then interaction-locked and highlighted, and the
 * doors open. Presenting the carried tank back here refills the consumer to 1, resets the tank and
 * releases the locks. The delivered state is restored after loading from the player's gas tank
 * status.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using UserInterface;
using static Extensions;

namespace Workspaces
{
    using Controllers;
    using I2.Loc;
    using UnityEngine;

    public class ReplaceableTank : Interactive, IGoalSprite
    {
        [SerializeField]
        private int newTankPrice = 5;

        [SerializeField]
        private BluingDoors bluingDoors;

        [SerializeField]
        private Sprite tankIcon;

        /// <summary>
        /// The first instance to wake becomes the shared instance; later ones leave it unchanged.
        /// </summary>
        public static ReplaceableTank INSTANCE;

        public Consumer mConsumer;
        public Transform CarryTankLocator;
        public Item CarryTank;
        public MonoHighlightable CarryTankHighlight;


        /// <summary>
        /// ResetTank clears this; DeliveryRequested and OnGameLoaded set it.
        /// </summary>
        public bool isDelivered { get;  private set; } //if true, gas tank lays on the floor where you can take it - field used for loading game

        /// <summary>
        /// One-shot callback fired and cleared when the tank is installed.
        /// </summary>
        private Action onTankReplaced;
        private Collider tankCollider;

        private bool isLockedToTank;

        protected override void Awake()
        {
            if (INSTANCE == null)
                INSTANCE = this;

            // Hides the tank locator and puts the tank back on it before anything else runs.
            ResetTank();

            if (!mConsumer || !CarryTankLocator || !CarryTank || !CarryTankHighlight)
                Debug.LogError($"{this} doesn't have dependencies!");

            tankCollider = GetComponent<Collider>();
            // The collider is enabled only while the consumer is depleted, so the tank can be
            // clicked just when it needs replacing.
            mConsumer.SetToDepletedEvent.AddListener(() => { tankCollider.enabled = true; Player.INSTANCE.gasTankStatus = GasTankStatus.Empty; });
            mConsumer.SetToReadyEvent.AddListener(() => { tankCollider.enabled = false; });

            ManageEvents.QuestRestored.AddListener(OnGameLoaded);
            base.Awake();
        }

        private void OnDestroy()
        {
            ManageEvents.QuestRestored.RemoveListener(OnGameLoaded);
        }

        public override bool OnNothingPresented()
        {
            // Only an empty consumer reacts. A tank already delivered relocks the player to it;
            // otherwise the player is offered a purchase or told they cannot pay. The result is
            // false in every case.
            if (mConsumer.Value == 0)
            {
                if (isDelivered)
                {
                    Debug.LogWarning("You've already have a full gas tank, bring it here.");
                    LockToTank();
                    return false;
                }
                // Purchase is allowed when money equals the price, for example 5 with the default
                // price of 5.
                if (Player.INSTANCE.Money >= newTankPrice)
                {
                    var message = new LocalizeConfig("Workspace/BLUING_REQUEST_GAS_FOR_PRICE");
                    message.localizationParams.Add(new LocalizationParamsManager.ParamValue() { Name = "PRICE", Value = newTankPrice.ToString() });
                    ManageEvents.ShowConfirmWindowEvent.Invoke(message, DeliveryRequested, null);
                }
                else
                    ManageEvents.ShowInformationWindowEvent.Invoke(new LocalizeConfig("GAME_UI/L_NOT_ENOUGH_MONEY"), null);
            }
            return false;
        }

        public override bool OnItemPresented(Item i)
        {
            if (i == CarryTank)
            {
                Player.INSTANCE.PlayerSetGasTankInPlace();
                // Setting the consumer to 1 refills it, which fires its ready event and disables
                // the collider.
                mConsumer.Set(1);
                ResetTank();
                if (isLockedToTank)
                    CancelLockToTank();

                onTankReplaced?.Invoke();
                onTankReplaced = null;
                ManageEvents.InteractionUnlockEvent.Invoke(this);
                // The reserved cancel is removed after unlocking, so a later cancel no longer
                // drops the tank.
                Player.REMOVE_RESERVATION_FOR_CANCEL(CancelLockToTank);


                // During oxidation bath preparation the user is not reported as leaving the table.
                if (!OxidationBath.INSTANCE.preparation.InPreparation)
                    ManageEvents.OnUserLeftTable.Invoke(Quest.CURRENT_QUEST);
                tankCollider.enabled = false;
                return true;
            }
            return false;
        }

        private void OnGameLoaded(Quest quest)
        {
            // Loading restores only the visible tank and the delivered flag; locks are set up
            // later through LockToTank or SetTankPick.
            if (Player.INSTANCE.gasTankStatus == GasTankStatus.InDelivery)
            {
                CarryTankLocator.gameObject.SetActive(true);
                isDelivered = true;
            }
        }

        private void DeliveryRequested()
        {
            Player.INSTANCE.BuyGasTank(newTankPrice);
            CarryTankLocator.gameObject.SetActive(true);
            isDelivered = true;
            LockToTank();
        }

        public void LockToTank()
        {
            // This table is unlocked and the tank becomes the interaction lock. Picking up the
            // tank then locks interaction back onto this table through LockToMe.
            ManageEvents.InteractionUnlockEvent.Invoke(this);
            ManageEvents.AddInteractionLockEvent.Invoke(CarryTank);
            CarryTank.SetOnPick(LockToMe);
            Player.RESERVE_CANCEL(CancelLockToTank);
            isLockedToTank = true;
            CarryTankHighlight.HighlightContinuous(true);
            bluingDoors.OpenDoors();
            ShowTaskToGetTank();
        }

        /// <summary>
        /// Alternative pick-up handler that also reserves the cancel, shows the task and opens the
        /// doors before locking onto this table.
        /// </summary>
        public void SetTankPick() => CarryTank.SetOnPick(() =>
        {
            Player.RESERVE_CANCEL(CancelLockToTank);
            ShowTaskToGetTank();
            bluingDoors.OpenDoors();
            LockToMe();
        });

        private void ShowTaskToGetTank()
        {
            if (!OxidationBath.INSTANCE.preparation.InPreparation)
                ManageEvents.OverrideQuestTask.Invoke(new QuestTaskDisplayData(new LocalizeConfig("Workspace/L_OXIDATION_PREPARE_REPLACE_GAS_TANK")));
        }

        private void LockToMe() => ManageEvents.AddInteractionLockEvent.Invoke(this);

        public void CancelLockToTank()
        {
            // Outside oxidation bath preparation, it clears the locks, drops the tank if held,
            // stops the highlight and reports leaving. During preparation it only re-reserves
            // itself.
            if (!OxidationBath.INSTANCE.preparation.InPreparation)
            {
                ManageEvents.InteractionLockEvent.Invoke();
                if (Player.INSTANCE.CarriedItem == CarryTank)
                    Player.INSTANCE.DropItem();
                CarryTankHighlight.HighlightContinuous(false);
                isLockedToTank = false;
                ManageEvents.OnUserLeftTable.Invoke(Quest.CURRENT_QUEST);
            }
            else
                Player.RESERVE_CANCEL(CancelLockToTank);
        }

        /// <summary>
        /// Clears both flags and parents the tank back onto the hidden locator at its position and
        /// rotation.
        /// </summary>
        private void ResetTank()
        {
            isDelivered = false;
            isLockedToTank = false;
            CarryTankLocator.gameObject.SetActive(false);
            CarryTank.transform.SetParent(CarryTankLocator);
            CarryTank.transform.SetPositionAndRotation(CarryTankLocator);

        }

        public void SetOnPutOnAction(Action action)
        {
            onTankReplaced = action;
        }

        public Sprite GetGoalSprite() => tankIcon;
        public Transform GetGoalTransformOverride() => transform;

        public override List<KeyDisplayData> CursorPrompt
        {
            get
            {
                // Carrying the tank shows the install prompt, and an empty consumer shows the
                // request prompt. Otherwise the content is shown as a floored percentage, for
                // example Value 0.456 gives 45.
                if (Player.INSTANCE.CarriedItem == CarryTank)
                    return new List<KeyDisplayData>() { new KeyDisplayData(RedefinableID.Use, "Workspace/BLUING_INSTALL_TANK", true) };
                else if (mConsumer.Value == 0)
                    return new List<KeyDisplayData>() { new KeyDisplayData(RedefinableID.Use, new LocalizeConfig("Workspace/BLUING_REQUEST_GAS")) };
                else
                {
                    var config = new LocalizeConfig("Workspace/BLUING_GAS_TANK_CONTENT");
                    config.localizationParams.Add(new LocalizationParamsManager.ParamValue() { Name = "PERCENT", Value = Mathf.FloorToInt(100f * mConsumer.Value).ToString() });
                    return new List<KeyDisplayData>() { new KeyDisplayData(config) };
                }
            }
        }
    }
}
