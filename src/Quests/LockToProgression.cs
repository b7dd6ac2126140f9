/*
 * Gathers, at Start, the workshop objects whose required progression level is above the player's
 * into a static list, and turns them on when they are unlocked. Unlock releases every listed lock
 * with the same level as this one, and UnlockOneLockOnly releases only this one.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System;

namespace Quests
{
    /// <summary>
    /// This component locks objects that are currently not avaialble in player's progression. Use it on interactable or physical workshop tools.
    /// </summary>
    [Obsolete("Leaving whole workshop filled from start, set a different means of progression")]
    public class LockToProgression : MonoBehaviour
    {
        private static List<LockToProgression> ALL_LOCKS = new List<LockToProgression>();
        public int ProgressionLevel;

        private void Start()
        {
            // Objects already at or below the player's level are never listed, so Unlock calls
            // from other locks skip them.
            if (Player.INSTANCE.ProgressionLevel < ProgressionLevel)
            {
                ALL_LOCKS.Add(this);
            }
        }

        private void OnDestroy()
        {
            if (ALL_LOCKS.Contains(this)) ALL_LOCKS.Remove(this);
        }

        public void Unlock()
        {
            Debug.Log(string.Format("Unlocking entire progression level: {0}.", ProgressionLevel));
            // Locks released here stay in ALL_LOCKS; only UnlockOneLockOnly and OnDestroy take
            // them out.
            foreach(LockToProgression prog in ALL_LOCKS)
            {
                if(prog.ProgressionLevel == ProgressionLevel)
                {
                    prog.enabled = false;
                    prog.gameObject.SetActive(true);
                }
            }
        }

        public void UnlockOneLockOnly()
        {
            Debug.Log("Unlocking progression only for: " + this.name + ".");
            ALL_LOCKS.Remove(this);
            this.enabled = false;
            this.gameObject.SetActive(true);
        }

    }
}
