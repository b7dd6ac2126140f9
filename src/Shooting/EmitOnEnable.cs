using UnityEngine;

namespace Shooting
{
    class EmitOnEnable : MonoBehaviour
    {
        public int NumberToEmit;
        public ParticleSystem mPartSys;
        [Range(0, 10)]
        public float Randomize = 0.5f;
        void OnEnable()
        {
            // Randomize scales the extra count: at 0.5, 10 particles become 10 to 15. The field's
            // default of 0.5 lies within its 0 to 10 slider range.
            float emits = NumberToEmit * (1 + Random.value * Randomize);
            mPartSys.Emit(Mathf.RoundToInt(emits));
        }
    }
}
