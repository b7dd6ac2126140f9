/*
 * Checks the watched part's status every frame and, when it enters or leaves Assembled, eases this
 * object's local pose between the assembled pose and the other pose. While a tween runs, Update
 * returns early, so a status change in that time is only picked up after the tween ends.
 */
using UnityEngine;

namespace Helpers
{
class ChangeLocationDependingOnPart : MonoBehaviour
{
    [SerializeField]
    private Part part;
    [SerializeField]
    private float tweenTime = 0.2f;

    [SerializeField]
    private Vector3 posAssembled,
        posOther,
        rotAssembled,
        rotOther;

    private bool wasAssembled;

    private int tweenID = -1;

    private void Update()
    {
        //Do nothing if the tween is still going
        if (LeanTween.isTweening(tweenID))
            return;

        bool _isAssembled = part.mStatus == StatusOfPart.Assembled;

        if(wasAssembled != _isAssembled)
        {
            wasAssembled = _isAssembled;

            //Start the tween
            tweenID = LeanTween.value(_isAssembled ? 0 : 1, _isAssembled ? 1 : 0, tweenTime).setOnUpdate(
                f =>
                {
                    ChangeLoc(f);
                }).id;
        }
    }

    private void ChangeLoc(float f)
    {
        transform.localPosition = Vector3.Lerp(posOther, posAssembled, f);
        // Euler angles are lerped before they are converted, so rotation follows the raw numbers.
        // For example, going from 350 to 10 degrees passes through 180 rather than taking the
        // short 20-degree turn.
        transform.localRotation = Quaternion.Euler(Vector3.Lerp(rotOther, rotAssembled, f));
    }
}
}
