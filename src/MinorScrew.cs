using FMODUnity;
using UnityEngine;

/// <summary>
/// Pro vic neverejne sroubky, ktere se mohou zasroubovat do zadaneho height
/// 
/// Ma vlastni cil rotace a cil linearni pohybu v osach xyz. 
/// Rotace se polozne na animationCurve kde urci prubeh rotace (vetsinou linearni) (probiha stejne jako linearni posun pomoci animationCurve)
/// Pomoci atributu RemapInPart lze ezmenit dane casti s FixedPartem ve vsech hierarchich
/// </summary>
public class MinorScrew : MinorElement
{
    public AnimationCurve ProgressCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    /// <summary>
    /// The default RotateTo of 1800 degrees on y is five turns. Lerping the Euler vector keeps
    /// every turn instead of taking the shortest path.
    /// </summary>
    public Vector3 RotateFrom = new Vector3(-90, 0, 0), RotateTo = new Vector3(0, 360 * 5, 0);

    private float localFactor;
    private bool pausedSound = false;
    private void Start()
    {
        localFactor = Factor;
    }

    /// <summary>
    /// When Factor has not changed since the last frame while active, the press has stopped, so the
    /// sound is paused rather than released.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (Active && minorSound.IsPlaying() && !pausedSound && localFactor == Factor)
        {
            minorSound.setPaused(true);
            pausedSound = true;
        }
        localFactor = Factor;
    }

    /// <summary>
    /// A paused sound resumes instead of being recreated, so one instance covers the whole screw-in
    /// or screw-out.
    /// </summary>
    public override void Move(float f)
    {
        minorSound.getPaused(out bool paused);
        pausedSound = paused;
        if (!minorSound.IsPlaying() && !pausedSound)
        {
            if (minorSound.isValid())
            {
                minorSound.release();
            }
            minorSound = FMODUnity.RuntimeManager.CreateInstance(Controllers.AudioController.workshopSoundsDictionary[WorkshopSounds.screw]);
            minorSound.AttachInstanceToGameObject(gameObject.transform);
            minorSound.setParameterByName("MinorSound", GetMinorSize);
            minorSound.start();
        }
        else if (pausedSound)
        {
            minorSound.setPaused(false);
        }
        var newProgress = ProgressCurve.Evaluate(f);
        transform.position = Vector3.Lerp(PutBackTo.position, RemoveTo.position, newProgress);
        // Rotation uses the same curve progress as position, so turning and travel stay in step.
        transform.localRotation = Quaternion.Euler(Vector3.Lerp(RotateFrom, RotateTo, newProgress));
        ManageEvents.ShowProgressBar.Invoke(Assembled ? f : 1 - f, "minor", () => Active);
        if (Factor == 1f || Factor == 0f)
        {
            minorSound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            minorSound.release();
        }
    }

    [ExecuteInEditMode]
    public void Move(float f, Vector3 backToPos, Quaternion backToLocalRot)
    {
        var newProgress = ProgressCurve.Evaluate(f);
        transform.position = Vector3.Lerp(backToPos, RemoveTo.position, newProgress);
        transform.localRotation = Quaternion.Euler(Vector3.Lerp(RotateFrom, RotateTo, newProgress));
    }
}
