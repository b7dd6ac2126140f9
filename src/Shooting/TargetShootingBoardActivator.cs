/*
 * A target shooting table post that opens the mode selector with the tutorial flag and hides the
 * pins on entry. Unlike the other posts, it cannot be scanned or clicked while a mini game is
 * running.
 */
using FMODUnity;
using UnityEngine;

namespace Shooting
{
    public class TargetShootingBoardActivator : ShootingRangePost, UserInterface.IPointOfInterest
    {
        bool inTutorial;

        protected override void Awake()
        {
            base.Awake();
            PlayerEnteredEvent.AddListener(EnterTable);
        }

        void EnterTable()
        {
            ManageEvents.ShowTargetShootingSelector.Invoke(this, new UserInterface.QuestTaskDisplayData(new LocalizeConfig( "ShootingRange/INFO_SHOOTING_RANGE_MODE_SELECTION_NAME"), null), inTutorial);
            ManageEvents.EnablePins.Invoke(false);
        }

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

        public override bool OnScan(bool cursorPointing = true)
        {
            // The && short-circuits, so during a mini game base.OnScan never runs, and no
            // highlight or hints appear.
            return (!ShootingRange.IS_IN_MINI_GAME && base.OnScan(cursorPointing));
        }

        public override bool OnClick()
        {
            // base.OnClick is skipped as well, so isClick stays unchanged and Enter is not called.
            return (!ShootingRange.IS_IN_MINI_GAME && base.OnClick());
        }
    }
}
