/*
 * Marks a part as damaged. Awake registers this component on its part and the part's gun, and sets
 * Polished and Rusted on the part info when the part's surface is Undefined. It then adds this
 * fault property and Damaged, each with value 1. A second Damage on the same part is logged and
 * skipped. Fixed undoes the registration, marks both properties fixed and destroys this
 * GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class Damage : MonoBehaviour
{
    public ExtraProperty mProperty = ExtraProperty.BarrelMuzzleCrownDinged;
    public Part mPart;

    void Awake()
    {
        if (mPart == null)
        {
            Debug.LogError(string.Format("{0} doesn't have dependancies!", this));
            enabled = false;
            return;
        }
        if (mPart.mDamage)
        {
            Debug.LogError(string.Format("Multiple damage on {0}!", mPart));
            return;
        }
        SetGunPartDamage();

        mPart.mInfo.ExtraProperties.Add(mProperty, 1);
        mPart.mInfo.ExtraProperties.Add(ExtraProperty.Damaged, 1);
    }
    public void SetGunPartDamage()
    {
        mPart.mDamage = this;
        mPart.mGun.DamagedParts.Add(this);

        if (mPart.mSurface == Surface.Undefined)
        {
            mPart.mInfo.mSurface = Surface.Polished;
            mPart.mInfo.mCoating = Coating.Rusted;
        }
    }

    public void Fixed()
    {
        mPart.mDamage = null;
        mPart.mInfo.SetFaultFixed(mProperty);
        mPart.mInfo.SetFaultFixed(ExtraProperty.Damaged);
        mPart.mGun.DamagedParts.Remove(this);

        Destroy(gameObject);
    }
}
