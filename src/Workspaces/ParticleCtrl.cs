/*
 * Keeps a particle system's emission off except in frames after RequestEmit was called, or while
 * continuous emission is requested.
 */
using UnityEngine;

namespace Workspaces
{
    public class ParticleCtrl : MonoBehaviour
    {
        [Header("Assigned Particle System will be stopped every frame, unless RequestEmit is called on this or RequestContinousEmit is set to true")]
        public ParticleSystem mParticles;
        private ParticleSystem.EmissionModule mEmission;

        private bool isRequestToEmit = false;
        private bool isRequestContinuous = false;

        private void Awake()
        {
            mEmission = mParticles.emission;
            mEmission.enabled = false;
        }

        private void Update()
        {
            // The one-shot request is consumed here, so a caller must call RequestEmit every frame
            // to keep emission on.
            mEmission.enabled = isRequestToEmit || isRequestContinuous;
            isRequestToEmit = false;
        }
        public void RequestEmit()
        {
            isRequestToEmit = true;
        }
        public void RequestContinuousEmit(bool value)
        {
            isRequestContinuous = value;
        }
    }
}
