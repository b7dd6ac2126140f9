/*
 * Scales the object uniformly by a curve sampled at the seconds since it was last enabled, so
 * re-enabling restarts the curve at zero.
 */
using UnityEngine;

namespace Helpers
{
    class ScaleOverLifetime : MonoBehaviour
    {
        public AnimationCurve ScaleToTime;

        float timeEnabled;

        void OnEnable() {
            timeEnabled = Time.timeSinceLevelLoad;
        }

        private void Update() {
            transform.localScale = Vector3.one * ScaleToTime.Evaluate(Time.timeSinceLevelLoad - timeEnabled);
        }
    }
}
