/*
 * A shooting range post that opens the indoor game-mode selector and hides map pins when the
 * player enters. It also serves its own icon and transform as a point of interest.
 */
using UnityEngine;
using UnityEngine.UI;
using UserInterface;

namespace Shooting
{
    public class IndoorShootingBoardActivator : ShootingRangePost, IPointOfInterest
    {
        bool inTutorial;

        protected override void Awake()
        {
            base.Awake();
            PlayerEnteredEvent.AddListener(EnterTable);
        }

        void EnterTable()
        {
            ManageEvents.ShowIndoorShootingSelector.Invoke(this, new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_SELECT_GAME_MODE"), null), inTutorial);
            ManageEvents.EnablePins.Invoke(false);
        }

        /// <summary>
        /// Nothing sets the flag back to false. Every later EnterTable passes true to the selector.
        /// </summary>
        public void SetInTutorial()
        {
            inTutorial = true;
        }

        public Sprite GetPointSprite()
        {
            return shootingRangePostIcon;
        }

        public Transform GetPointTransformOverride()
        {
            return transform;
        }
    }
}
