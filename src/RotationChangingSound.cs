/*
 * Plays an FMOD workshop sound while the object's local rotation changes. Each frame compares the
 * rotation with the previous frame's rotation. A new instance starts when turning begins and stops
 * on the first frame with no rotation. MinMax records whether the first turning frame moved the
 * Euler angles closer to maxRotate.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class RotationChangingSound : MonoBehaviour
{
    public WorkshopSounds machineSound;
    EventInstance soundInstance;

    private Controllers.AudioController audioController;

    public Vector3 maxRotate;
    private Quaternion baseRotation;

    // Start is called before the first frame update
    void Start()
    {
        baseRotation = this.transform.localRotation;
        audioController = Controllers.AudioController.INSTANCE;
    }

    // Update is called once per frame
    void Update()
    {
        
        if (baseRotation != this.transform.localRotation)
        {
            if (!soundInstance.IsPlaying())
            {
                // Euler angles are compared as plain vectors, with each angle in 0 to 360. With
                // maxRotate (90,0,0), turning x from 30 to 40 degrees gives MinMax 1.
                bool sound = Vector3.Distance(this.transform.localRotation.eulerAngles, maxRotate) < Vector3.Distance(baseRotation.eulerAngles, maxRotate);

                if (soundInstance.isValid()) soundInstance.release();
                soundInstance = RuntimeManager.CreateInstance(Controllers.AudioController.workshopSoundsDictionary[machineSound]);
                soundInstance.AttachInstanceToGameObject(this.transform);
                soundInstance.setParameterByName("MinMax", (sound) ? 1 : 0);
                soundInstance.start();
            }
        }
        else if (soundInstance.IsPlaying())
        {
            soundInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            // Stops and releases the sound on the first frame with an unchanged rotation.
            soundInstance.release();
        }

        baseRotation = this.transform.localRotation;
    }

    void OnDestroy()
    {
        if (soundInstance.isValid())
        {
            soundInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            soundInstance.release();
        }
    }
}
