/*
 * Plays an impact sound for shell casings that are emitted as particles. On a particle collision
 * it reads the collision events and keeps only the first one. If that impact is fast enough, it
 * samples the surface below the contact point and plays the inherited sound, but only when the
 * struck object has a Collider.
 */
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class CartrigeParticleSound : CartrigeSound
{
    [EventRef] private ParticleSystem particle;

    private List<ParticleCollisionEvent> collisionEvents;

    private void Awake()
    {
        particle = GetComponent<ParticleSystem>();
        collisionEvents = new List<ParticleCollisionEvent>();

        // The downward surface raycast in CheckMaterial only hits colliders on this layer.
        materialMask = LayerMask.GetMask("PlayerIgnoreCollision");
    }

    private void Update()
    {
        if (collisionEvents.Count > 0)
        {
            // Debug aid only: it draws the surface probe from the first stored collision point,
            // and that list is kept from the last collision.
            Debug.DrawRay(collisionEvents[0].intersection, Vector3.down * rayDistance, Color.red);
        }
    }

    private void OnParticleCollision(GameObject other)
    {
            // Fills the reused collisionEvents list and returns how many events it holds; with
            // none, there is nothing to sample.
            int eventsToRead = particle.GetCollisionEvents(other, collisionEvents);
            if (eventsToRead < 1)
            {
                return;
            }

            // Impacts slower than maxMagnitude are ignored, so here the field works as a minimum
            // speed.
            if (collisionEvents[0].velocity.magnitude < maxMagnitude)
            {
                return;
            }

            CheckMaterial(collisionEvents[0].intersection);

            // The material is sampled before this check, so it updates even when no sound plays.
            if (other.GetComponent<Collider>())
            {
                PlayCartrigeSound(collisionEvents[0].velocity.magnitude);
            }

    }
}
