/*
 * Extends the drop-out piece with a scale tween, so the spring stretches to EndScale when removed
 * and returns to unit scale when reattached.
 */
using Controllers;
using FMODUnity;
using UnityEngine;

/// <summary>
/// Pro vicekrat roztazne vynouvajici se celky (prozatim zpruhy a zarazky/retainery ze kterych vyskocej kulicka) 
/// </summary>
public class MinorSpring : MinorRemove
{
    public LeanTweenType SpringEase = LeanTweenType.easeSpring;
    public float SpringTime = 0.5f;
    public Vector3 EndScale = new Vector3(1f, 1f, 1f);
    public override void Setup(bool assembled)
    {
        base.Setup(assembled);
        if (assembled)
        {
            // Snapping resets scale too, keeping it in step with the position that base Setup
            // chose.
            transform.localScale = Vector3.one;
        }
        else
        {
            transform.localScale = EndScale;
        }
    }
    public override void Remove()
    {
        RuntimeManager.PlayOneShotAttached(AudioController.workshopSoundsDictionary[WorkshopSounds.spring], "MinorSize", GetMinorSize, gameObject);
        LeanTween.moveLocal(gameObject, removedLocalPos, TweenTime).setEase(TweenEase).setOnComplete(() =>
        {
            mRenderer.enabled = false;
        });
        // The scale tween runs alongside the move and, at the default 0.5 seconds, settles before
        // the 0.7-second move hides the renderer.
        LeanTween.scale(gameObject, EndScale, SpringTime).setEase(SpringEase);
    }

    public override void Reattach()
    {
        RuntimeManager.PlayOneShotAttached(AudioController.workshopSoundsDictionary[WorkshopSounds.spring], "MinorSize", GetMinorSize, gameObject);
        mRenderer.enabled = true;
        LeanTween.moveLocal(gameObject, attachedLocalPos, TweenTime).setEase(TweenEase);
        LeanTween.scale(gameObject, Vector3.one, SpringTime).setEase(SpringEase);
    }
}
