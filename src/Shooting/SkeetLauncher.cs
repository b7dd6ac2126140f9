/*
 * Fires clay discs from a transform chosen per shoot type, playing a throw sound at the launch
 * point. IsProperLauncher lets callers pick the launcher whose type matches.
 */
using FMODUnity;
using System;
using UnityEngine;

namespace Shooting
{
    public class SkeetLauncher : MonoBehaviour
    {
        [SerializeField]
        SkeetShootType shootType;
        [SerializeField]
        Transform trans;

        public bool IsProperLauncher(SkeetShootType type)
        {
            return shootType == type;
        }

        public void ShootDiscFromLauncher(SkeetTarget disc, float speed, SkeetShootMode mode, SkeetShootType type, Action<SkeetShootMode, SkeetShootType> onHit, bool randomizeLauncherRotation = false)
        {
            if (randomizeLauncherRotation)
            {
                // Random pitch of -45 to -30 degrees and yaw of 10 to 70 degrees, with no roll;
                // the rotation persists for later shots that do not randomize it.
                trans.rotation = Quaternion.Euler(UnityEngine.Random.Range(-45f, -30f), UnityEngine.Random.Range(10f, 70f), 0);
            }

            RuntimeManager.PlayOneShot("event:/ShootingRange/Skeet/ClayThrow", trans.position);
            // The disc gets the launcher transform as its origin; onHit is passed through with the
            // mode and type.
            disc.ShootDisc(trans, speed, mode, type, onHit);
        }
    }
}
