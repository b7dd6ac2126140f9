using UnityEngine;
using System.Linq;
using System;

namespace Shooting
{
    [Serializable]
    public class GameTarget
    {
        public FoldableTarget Target;
        public bool IsShotDown;
        public int TargetPoints;
        public bool IsShotgun;
        public bool IsShown;

        public GameTarget(FoldableTarget foldableTarget)
        {
            Target = foldableTarget;
            IsShotDown = false;
            TargetPoints = 0;
        }

        public void Reset()
        {
            IsShotDown = false;
            IsShown = false;
            TargetPoints = 0;
        }

        public void TargetHited(bool isShotgun)
        {
            IsShotgun = isShotgun;

            // Once the target is down, later rifle hits are ignored until the hide tween finishes
            // and clears IsShotDown.
            if (!IsShotDown) // For Assault rifle shot. Hitting same target doesn't change points
            {
                if (isShotgun) // For shotgun hits
                {
                    // The score is the integer average of the last 3 registered hits, so 7, 8 and
                    // 9 give 24 / 3 = 8.
                    TargetPoints = ShotgunResult(3);//Ulazak u poene sa 3 najbolja metka u poenima
                    IsShotDown = true;
                    HideTarget();
                }
                else // For assault rifle
                {
                    TargetPoints += Target.RegisteredHits.Last().PointValue; // Only get points from latest shot
                    IsShotDown = true;
                    HideTarget();
                    ManageEvents.GameTargetHitEvent.Invoke(this);
                }
            }

             // Shotgun hits raise the event on every call, even when the target is already down.
             if (isShotgun)
               ManageEvents.GameTargetHitEvent.Invoke(this);
        }

        public void ShowTarget() // After pushing the "Start Game" this will be invoked
        {
            IsShown = true;
            Target.Show(1.25f);
            // Clears decals and registered hits after Show so that none from an earlier round
            // count.
            Target.Refresh(); // In case target was displayed when quitting game. This prevents resetting scripts and points wile hiding
        }

        public void HideTarget()
        {
            IsShown = false;
            // IsShotDown is cleared only when the hide animation ends, so hits during the
            // fold-away do not score.
            Target.Hide(1.25f, () => IsShotDown = false);
        }

        public int ShotgunResult(int numberOfHits)
        {
            // Fewer hits than requested gives 0 points, not a partial average.
            if (Target.RegisteredHits.Count < numberOfHits) // ako je broj pogodaka na meti manji od broja pogodaka kojima se odredjuju poeni, povratna vrednost je 0
                return 0;

            int count = Target.RegisteredHits.Count() - 1;
            int points = 0;

            // Walks backwards over the newest numberOfHits entries of RegisteredHits.
            for (int i = count; i > (count - numberOfHits); i--)
            {
                points += Target.RegisteredHits[i].PointValue;
            }

            return points / numberOfHits;
        }
    }
}
