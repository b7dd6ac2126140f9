/*
 * After the base slide update each frame, pulls this slide's lower and/or upper bound to within
 * MaxDifference of the LimitedBy slide's factor, never past MinFactor or MaxFactor.
 */
using UnityEngine;

namespace Workspaces
{
    public class LimitedSlide : FreeSlide
    {
        public FreeSlide LimitedBy;
        public float MaxDifference = 1;

        public bool LimitMin = true;
        public bool LimitMax;


        protected override void Update()
        {
            base.Update();
            if (LimitMin)
                min = Mathf.Max(MinFactor, LimitedBy.Factor - MaxDifference);
            if (LimitMax)
                max = Mathf.Min(MaxFactor, LimitedBy.Factor + MaxDifference);
        }
    }
}
