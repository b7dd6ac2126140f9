/*
 * A skeet table post that opens the skeet mode selector, passing the tutorial flag, and hides the
 * pins each time the player enters it.
 */
using FMODUnity;
using UnityEngine;

namespace Shooting
{
    public class SkeetBoardActivator : ShootingRangePost, UserInterface.IPointOfInterest
    {
        bool inTutorial;

        protected override void Awake()
        {
            base.Awake();
            // Subscribed in Awake, after base.Awake, so the selector opens on every successful
            // entry.
            PlayerEnteredEvent.AddListener(EnterTable);
        }

        void EnterTable()
        {
            ManageEvents.ShowSkeetSelector.Invoke(this, new UserInterface.QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_SELECT_GAME_MODE"), null), inTutorial);
            ManageEvents.EnablePins.Invoke(false);
        }

        /// <summary>
        /// The flag is only ever set here and stays true for this object's lifetime.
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
