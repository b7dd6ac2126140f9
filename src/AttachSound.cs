/*
 * Starts looping FMOD event instances attached to the scene objects configured in the inspector.
 * It stops and releases them together, and plays one-shot sounds on a configured object. Start
 * sizes soundEvents to the list, so AttachSoundsToGameObjects must run after Start and while the
 * list keeps that length. StopSound works on whatever instances that call stored.
 */
using FMOD.Studio;
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;

public class AttachSound : MonoBehaviour
{
    #region Sounds & Gizmos

    [System.Serializable]
    public struct SoundTransform
    {
        public WorkshopSounds sound;
        public GameObject attachTo;
    }

    public EventInstance[] soundEvents;
    public List<SoundTransform> objectsToAttach;
    public EventInstance soundEvent;

    #endregion Sounds & Gizmos

    #region Unity_Callbacks

    private void Start()
    {
        // One slot per configured entry, filled in list order by AttachSoundsToGameObjects.
        soundEvents = new EventInstance[objectsToAttach.Count];
    }

    #endregion Unity_Callbacks

    #region Public_Fields_Methods

    public void AttachSoundsToGameObjects()
    {
        int i = 0;
        foreach (SoundTransform t in objectsToAttach)
        {
            soundEvents[i] = new EventInstance();
            // The enum is mapped to an FMOD event through the AudioController dictionary; a sound
            // with no entry there throws KeyNotFoundException.
            soundEvents[i] = RuntimeManager.CreateInstance(Controllers.AudioController.workshopSoundsDictionary[t.sound]);
            soundEvents[i].AttachInstanceToGameObject(t.attachTo.transform);
            soundEvents[i].start();
            i++;
        }
    }

    public void StopSound()
    {
        foreach (EventInstance e in soundEvents)
        {
            e.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            e.release();
        }
    }

    public void PlaySoundOnce(WorkshopSounds soundPath)
    {
        // List.Find returns the first entry with this sound; with no match it returns a default
        // struct whose attachTo is null.
        RuntimeManager.PlayOneShotAttached(Controllers.AudioController.workshopSoundsDictionary[soundPath], objectsToAttach.Find(a => a.sound == soundPath).attachTo);
    }

    #endregion Public_Fields_Methods
}
