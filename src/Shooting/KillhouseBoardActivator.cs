/*
 * Extends a shooting range post so that, when the player enters it, the killhouse mode selector
 * opens with a mode prompt and the tutorial flag, and pins are switched off.
 */
using UserInterface;
using UnityEngine;

namespace Shooting
{
    public class KillhouseBoardActivator : ShootingRangePost, IPointOfInterest
    {
        bool inTutorial;
        protected override void Awake()
        {
            base.Awake();
            PlayerEnteredEvent.AddListener(EnterTable);
        }

        private void EnterTable()
        {
            ManageEvents.ShowKillhouseSelector.Invoke(this, new QuestTaskDisplayData(new LocalizeConfig("GAME_UI/L_SELECT_GAME_MODE")), inTutorial);
            ManageEvents.EnablePins.Invoke(false);
        }

        public void SetInTutorial()
        {
            // The flag is never cleared here, so it stays set for every later entry.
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
