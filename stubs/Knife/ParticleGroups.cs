// Stand-in for Knife's particle group helpers (Knife.Effects.ParticleGroupEmitter, ParticleGroupPlayer; a plug-in
// not shipped here): they count what they were asked to emit and keep whether they play; nothing is drawn.
using UnityEngine;

namespace Knife.Effects
{
    public class ParticleGroupEmitter : MonoBehaviour
    {
        public int EmittedCount { get; private set; }

        public void Emit(int count) => EmittedCount += count;
    }

    public class ParticleGroupPlayer : MonoBehaviour
    {
        public bool IsPlaying { get; private set; }

        public void Play() => IsPlaying = true;

        public void Stop() => IsPlaying = false;
    }
}
