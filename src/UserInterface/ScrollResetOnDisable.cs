/*
 * Whenever disabled, resets its scroll view's vertical position to ResetTo, where 1 is the top and
 * 0 the bottom, so the view reopens at that point.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
    [RequireComponent(typeof(ScrollRect))]
    internal class ScrollResetOnDisable : MonoBehaviour
    {
        [Range(0, 1)]
        public float ResetTo;
        private ScrollRect mSR;

        private void Awake()
        {
            mSR = GetComponent<ScrollRect>();
        }

        private void OnDisable()
        {
            mSR.verticalNormalizedPosition = ResetTo;
        }
    }
}
