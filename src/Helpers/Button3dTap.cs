/*
 * Plays a press animation: the button eases by TapMoveDelta in world space and then back, with
 * each leg taking TapTime seconds.
 */
using UnityEngine;

namespace Helpers
{
class Button3dTap : MonoBehaviour
{
    public Vector3 TapMoveDelta;
    public LeanTweenType EaseType = LeanTweenType.easeInOutSine;
    public float TapTime = 0.1f;

    private bool isTapping;

    public void TapTheButton()
    {
        // Taps that arrive before the return leg finishes are ignored. A tap in mid-motion would
        // capture a displaced start position and leave the button off its resting spot.
        if (isTapping)
            return;

        isTapping = true;
        var startPos = transform.position;
        transform.LeanMove(startPos + TapMoveDelta, TapTime).setEase(EaseType).setOnComplete(() =>
        {
            transform.LeanMove(startPos, TapTime).setEase(EaseType).setOnComplete(() => isTapping = false);
        });
    }
}
}
