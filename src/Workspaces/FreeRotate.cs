/*
 * Rotates the object between the MinRot and MaxRot Euler angles according to Factor. Example: with
 * the defaults and a Factor of 0.25, the result is 90 degrees about Z.
 */
using UnityEngine;

namespace Workspaces
{
    public class FreeRotate : Controllable
    {
        public Vector3 MinRot = Vector3.zero;
        public Vector3 MaxRot = new Vector3(0, 0, 360);

        protected override void Update()
        {
            base.Update();

            transform.localRotation = Quaternion.Euler(Vector3.Lerp(MinRot, MaxRot, Factor));
        }
    }
}
