/*
 * Watches the first child and, whenever a different child takes that slot, eases it so that the
 * centre of its Renderer bounds lands on this object's position. A child without a Renderer is
 * still recorded but is not moved.
 */
using UnityEngine;

namespace Helpers
{
public class ChildPositionToBounds : MonoBehaviour
{
    public float EaseTime = 0.2f;
    public LeanTweenType EaseType = LeanTweenType.easeInOutSine;

    private Transform lastChild;

    private void Update()
    {
        if (transform.childCount > 0)
        {
            // Only the first child is checked, and lastChild makes the move run once for each new
            // child. Clearing lastChild when there are no children lets the same child be
            // re-centred if it is parented here again.
            if (transform.GetChild(0) != lastChild)
            {
                lastChild = null;

                lastChild = transform.GetChild(0);

                Renderer _renderer = lastChild.GetComponent<Renderer>();
                if (_renderer)
                {
                    // The offset is converted into this transform's local space and added to the
                    // child's current local position.
                    lastChild.transform.LeanMoveLocal(lastChild.localPosition + transform.InverseTransformVector(transform.position - _renderer.bounds.center), EaseTime).setEase(EaseType);
                }
            }
        }
        else
        {
            lastChild = null;
        }
    }
}
}
