/*
 * Shared base for casing impact sounds. Subclasses first call CheckMaterial with an impact
 * position, which stores actualMaterial. They then call PlayCartrigeSound, which starts a one-shot
 * FMOD event at this object's position and passes that stored material as the "Ground" parameter.
 * The order matters because the sound uses whatever material the last check left.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using STOP_MODE = FMOD.Studio.STOP_MODE;

public class CartrigeSound : MonoBehaviour
{
    [EventRef] public string soundEventPath;

    public float maxMagnitude;
    public float CheckerUp = 2f;
    protected FootstepsMaterials defaultMaterial = FootstepsMaterials.Grass;
    protected float rayDistance = 2f;

    protected EventInstance soundInstance;
    protected FootstepsMaterials actualMaterial;
    protected RaycastHit hit;
    protected LayerMask materialMask;

    /// <summary>
    /// Buckets a speed into 0, 1 or 2 using strict thresholds. For example, 1.0 gives 0, 1.25 gives
    /// 0, 2.0 gives 1, exactly 3.0 gives 1 and 3.5 gives 2.
    /// </summary>
    protected int CartrigeSpeedNormalization(float cartrigeVelocity)
    {
        if (cartrigeVelocity > 3f)
        {
            return 2;
        }
        
        else if (cartrigeVelocity > 1.25f)
        {
            return 1;
        }

        else
        {
            return 0;
        }

    }

    protected void PlayCartrigeSound(float velocityMagnitude)
    {
        soundInstance = RuntimeManager.CreateInstance(soundEventPath);
        soundInstance.set3DAttributes(RuntimeUtils.To3DAttributes(this.transform.position));
        // The material enum is passed as its numeric value.
        soundInstance.setParameterByName("Ground", (float)actualMaterial);
        soundInstance.start();
        // Releasing right after start lets FMOD free the instance once the event finishes, so each
        // call makes an independent sound.
        soundInstance.release();
    }

    protected void CheckMaterial(Vector3 shellPos)
    {
        // Casts straight down for rayDistance, 2 units by default, against materialMask only. A
        // miss, or a hit object without a MaterialSetter, falls back to Grass.
        if (Physics.Raycast(shellPos, Vector3.down, out hit, rayDistance, materialMask))
        {
            if (hit.collider.gameObject.GetComponent<MaterialSetter>())
            {
                actualMaterial = hit.collider.gameObject.GetComponent<MaterialSetter>().materialValue;
            }

            else
            {
                actualMaterial = defaultMaterial;
            }
        }

        else
        {
            actualMaterial = defaultMaterial;
        }
    }
}
