/*
 * Animates a piece that drops out or snaps back as a whole, tweening between its attached local
 * position and that of RemoveTo rather than following held input. Setup snaps to either end;
 * Remove and Reattach play a size-based sound and tween over TweenTime.
 */
using Controllers;
using FMODUnity;
using UnityEngine;

/// <summary>
/// Predek pro vsechny cele ktere vypadavaji (protoze jsou drzeny momentem meziplochami)
/// </summary>
public class MinorRemove : MonoBehaviour
{
    public bool Assembled { get; private set; }
    public float TweenTime = 0.7f;
    protected LeanTweenType TweenEase = LeanTweenType.easeInOutSine;

    public Transform RemoveTo;
    protected Vector3 attachedLocalPos, removedLocalPos;
    protected Renderer mRenderer;
    public virtual void Setup(bool assembled)
    {
        Assembled = assembled;
        if (assembled)
        {
            mRenderer.enabled = true;
            transform.localPosition = attachedLocalPos;
        }
        else
        {
            mRenderer.enabled = false;
            transform.localPosition = removedLocalPos;
        }
    }

    private void Awake()
    {
        // Both poses are stored as local positions, so RemoveTo must share this object's parent
        // for them to match.
        if (RemoveTo.parent != transform.parent)
        {
            Debug.LogError($"{this} has MoveTo incorrectly assigned!");
        }
        attachedLocalPos = transform.localPosition;
        removedLocalPos = RemoveTo.transform.localPosition;
        mRenderer = GetComponent<Renderer>();
    }
    public virtual void Remove()
    {
        RuntimeManager.PlayOneShotAttached(AudioController.workshopSoundsDictionary[WorkshopSounds.trifle], "MinorSize", GetMinorSize, gameObject);
        // The renderer turns off only once the tween completes, while Reattach shows it before
        // moving back.
        LeanTween.moveLocal(gameObject, removedLocalPos, TweenTime).setEase(TweenEase).setOnComplete(() =>
        {
            mRenderer.enabled = false;
        });
    }
    public virtual void Reattach()
    {
        mRenderer.enabled = true;
        RuntimeManager.PlayOneShotAttached(AudioController.workshopSoundsDictionary[WorkshopSounds.trifle], "MinorSize", GetMinorSize, gameObject);
        LeanTween.moveLocal(gameObject, attachedLocalPos, TweenTime).setEase(TweenEase);
    }

    public int GetMinorSize
    {
        get
        {
            // These thresholds are wider than MinorElement's: a 0.038 diagonal gives 1 here but 2
            // there.
            var meshSize = mRenderer.bounds.size.magnitude;
            if (meshSize <= 0.02f) return 0;
            else if (meshSize > 0.02f && meshSize <= 0.04f) return 1;
            else return 2;
        }
    }
}
