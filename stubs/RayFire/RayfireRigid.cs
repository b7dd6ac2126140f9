// Stand-in for RayFire's rigid (RayFire.RayfireRigid; a destruction plug-in not shipped here): nothing breaks
// here; ResetRigid puts the object back where it was when it woke.
using UnityEngine;

namespace RayFire
{
    public class RayfireRigid : MonoBehaviour
    {
        private Vector3 startPosition, startScale;
        private Quaternion startRotation;
        private bool captured;

        private void Awake()
        {
            captured = true;
            startPosition = transform.localPosition;
            startRotation = transform.localRotation;
            startScale = transform.localScale;
        }

        public void ResetRigid()
        {
            if (!captured)
                return;
            transform.localPosition = startPosition;
            transform.localRotation = startRotation;
            transform.localScale = startScale;
        }
    }
}
