/*
 * Plays an FMOD workshop sound while the object moves. Each frame compares the position with the
 * previous frame's position. A new instance starts when motion begins and stops on the first frame
 * without movement. MinMax records whether that first moving frame brought the object closer to
 * MaxFactor.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class PositionChangingSound : MonoBehaviour
{
    public WorkshopSounds machineSound;
    EventInstance soundInstance;

    private Controllers.AudioController audioController;

    public Transform MaxFactor;
    private Vector3 basePosition;

    // Start is called before the first frame update
    void Start()
    {
        basePosition = this.transform.position;
        audioController = Controllers.AudioController.INSTANCE;
    }

    // Update is called once per frame
    void Update()
    {
        if (this.transform.position != basePosition)
        {
            if (!soundInstance.IsPlaying())
            {
                // True when this frame's step reduced the distance to MaxFactor; moving from 5 to
                // 4 units away gives MinMax 1, and moving from 4 to 5 gives 0.
                bool sound = Vector3.Distance(this.transform.position, MaxFactor.position) < Vector3.Distance(basePosition, MaxFactor.position);

                if (soundInstance.isValid())
                {
                    // The old handle is no longer playing, so it is released before being
                    // replaced.
                    soundInstance.release();
                }
                soundInstance = RuntimeManager.CreateInstance(Controllers.AudioController.workshopSoundsDictionary[machineSound]);
                soundInstance.AttachInstanceToGameObject(this.transform);
                soundInstance.setParameterByName("MinMax", (sound) ? 1 : 0);
                soundInstance.start();
            }
        }
        else if(soundInstance.IsPlaying())
        {
            // Stops and releases the sound once a frame passes with no movement.
            soundInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            soundInstance.release();
        }

        basePosition = this.transform.position;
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
