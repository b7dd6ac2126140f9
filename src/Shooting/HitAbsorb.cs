/*
 * Base for objects that react to gun hits; subclasses override AbsorbAHit.
 */
using UnityEngine;

namespace Shooting
{
    public class HitAbsorb : MonoBehaviour
    {
        public virtual void AbsorbAHit(RaycastHit hit, Gun shotFrom)
        {
            Debug.LogWarning(string.Format("{0} Not implemented!", this));
        }
    }
}
