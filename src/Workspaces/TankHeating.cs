/*
 * Gas-tank toggle the player uses with empty hands. If heating is off, controlHeating.Fire is
 * called. If heating is on, it is turned off, which consumes gas, unless the preparation lock is
 * set. The tank collider stays enabled only while gasConsumer.Value is above zero.
 */
using System.Collections.Generic;
using Controllers;
using Helpers;
using UnityEngine;
using UnityEngine.Events;

namespace Workspaces
{
    public class TankHeating : Interactive, UserInterface.IGoalSprite
    {
        [SerializeField]
        private float gasUsageForHeating = 0.1f;
        [SerializeField]
        private Consumer gasConsumer;
        [SerializeField]
        private CycleValue controlHeating;
        [SerializeField]
        private Collider tankCollider;
        [SerializeField]
        private Sprite tankIcon;

        /// <summary>
        /// While true, interaction can fire the control but cannot turn heating off, and every
        /// interaction disables the collider.
        /// </summary>
        private bool disableOffInPreparation;

        public void SetControlOnTrue(UnityAction onControlTrue)
        {
            controlHeating.OnValueTrue.AddListener(onControlTrue);
        }

        public override bool OnNothingPresented()
        {
            // For example, with heating off and the lock set, Fire is called and then the collider
            // is disabled.
            if (!IsHeatingOn)
            {
                controlHeating.Fire();
            }
            else if (!disableOffInPreparation)
            {
                TurnOffHeating();
            }

            if (disableOffInPreparation)
            {
                tankCollider.enabled = false;
            }

            return true;
        }

        public bool IsHeatingOn
        {
            get
            {
                return controlHeating.Value;
            }
        }

        /// <summary>
        /// Gas is consumed before the check, so the use that empties the tank disables the collider
        /// right away.
        /// </summary>
        public void TurnOffHeating()
        {
            gasConsumer.Consume(gasUsageForHeating);
            controlHeating.FireValue(false);
            EnableTank(gasConsumer.Value > 0f);
        }

        public void EnableTank(bool enable)
        {
            tankCollider.enabled = enable;
        }

        /// <summary>
        /// Clearing the lock re-enables the collider from the current gas level, undoing the
        /// disable done in OnNothingPresented. Setting the lock leaves the collider unchanged.
        /// </summary>
        public void DisableInPreparation(bool disable)
        {
            disableOffInPreparation = disable;
            if (!disable)
            {
                EnableTank(gasConsumer.Value > 0f);
            }
        }

        public Sprite GetGoalSprite()
        {
            return tankIcon;
        }

        public Transform GetGoalTransformOverride()
        {
            return transform;
        }

        /// <summary>
        /// Returns the same value as IsHeatingOn.
        /// </summary>
        public bool TankHeatingValue
        {
            get
            {
                return controlHeating.Value;
            }
        }

        public override List<UserInterface.KeyDisplayData> CursorPrompt
        {
            get
            {
                LocalizeConfig levelDescription = new LocalizeConfig("Workspace/BLUING_GAS_TANK_CONTENT");
                // The value is scaled by 100 and floored. For example, a gas value of 0.379 shows
                // "37".
                levelDescription.localizationParams.Add(new I2.Loc.LocalizationParamsManager.ParamValue { Name = "PERCENT", Value = Mathf.FloorToInt(100f * gasConsumer.Value).ToString() });

                return new List<UserInterface.KeyDisplayData>
                {
                    new UserInterface.KeyDisplayData(levelDescription),
                    new UserInterface.KeyDisplayData(RedefinableID.Use, "Workspace/BLUING_TOGGLE", true)
                };
            }
        }
    }
}
