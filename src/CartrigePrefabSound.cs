/*
 * Plays an impact sound for shell casings spawned as physics objects. Collisions with the Player
 * or GunPart layers or with Ammo-tagged objects are ignored. Otherwise the surface below the
 * casing is sampled and the sound plays when the relative speed exceeds maxMagnitude.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;
using STOP_MODE = FMOD.Studio.STOP_MODE;

public class CartrigePrefabSound : CartrigeSound
{
    private int ignoreMask, ignoreSoundMask;

    private void Awake()
    {
        materialMask = LayerMask.GetMask("PlayerIgnoreCollision");
        // NameToLayer gives a layer index rather than a bit mask, which is why it is compared
        // directly with gameObject.layer.
        ignoreMask = LayerMask.NameToLayer("Player");
        ignoreSoundMask = LayerMask.NameToLayer("GunPart");

    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer == ignoreSoundMask || collision.gameObject.layer == ignoreMask || collision.gameObject.CompareTag("Ammo"))
        {
            return;
        }
        // The probe starts at the casing's own position, not at the contact point.
        CheckMaterial(this.transform.position);
        
        if (collision.relativeVelocity.magnitude > maxMagnitude)
        {
            PlayCartrigeSound(collision.relativeVelocity.magnitude);
        }

    }
}
