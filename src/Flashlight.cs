/*
 * Each frame, enables the light and the lens flare to match the Activated flag.
 */
using UnityEngine;

class Flashlight : ActivatableAttachment
{
    public Light mLight;
    public LensFlare mFlare;
    protected override void Update()
    {
        base.Update();
        mLight.enabled = Activated;
        mFlare.enabled = Activated;
    }
}
