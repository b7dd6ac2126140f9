/*
 * Moves the element along an AnimationCurve instead of linearly, skipping the sound and progress
 * bar of the base Move.
 */
using UnityEngine;

/// <summary>
/// HLavne pro fasety (fasety NEMUSI byt nutne considerovany celky) 
/// </summary>
public class MinorPunch : MinorElement
{
    public AnimationCurve ProgressCurve;

    public override void Move(float f)
    {
        var newProgress = ProgressCurve.Evaluate(f);
        transform.position = Vector3.Lerp(PutBackTo.position, RemoveTo.position, newProgress);
    }
    [ExecuteInEditMode]
    public void Move(float f, Vector3 backToPos)
    {
        // Hides the base overload of the same signature, so it applies only when called through a
        // MinorPunch reference.
        var newProgress = ProgressCurve.Evaluate(f);
        transform.position = Vector3.Lerp(backToPos, RemoveTo.position, newProgress);
    }
}
