// Stand-in for UnityEngine.Video (Unity engine; Unity can't run here): a playing video shows nothing but
// advances its time each frame and fires loopPointReached at the clip's end.
namespace UnityEngine.Video
{
    /// <summary>A video asset; a blank placeholder clip gets its length set by whoever creates it.</summary>
    public sealed class VideoClip : Object
    {
        /// <summary>
        /// The length can be set here, unlike Unity, where VideoClip.length is read-only and comes
        /// from the imported video asset.
        /// </summary>
        [field: SerializeField]
        public double length { get; set; }
    }

    public sealed class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        [SerializeField]
        private VideoClip m_Clip;
        public bool playOnAwake = true;
        public bool isLooping;
        [SerializeField]
        private float[] directAudioVolume = { 1f };

        public event EventHandler loopPointReached;

        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public double time { get; set; }
        public double length => m_Clip != null ? m_Clip.length : 0.0;

        /// <summary>A new clip starts from its beginning.</summary>
        public VideoClip clip
        {
            get => m_Clip;
            set
            {
                if (m_Clip == value)
                    return;
                m_Clip = value;
                time = 0.0;
                isPlaying &= value != null;
            }
        }

        private void OnEnable()
        {
            if (playOnAwake)
                Play();
        }

        private void OnDisable() => Stop();

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("VideoPlayer.Play: the video player is disabled.");
                return;
            }
            if (time >= length)
                time = 0.0;
            isPlaying = m_Clip != null;
            isPaused = false;
        }

        public void Stop()
        {
            isPlaying = isPaused = false;
            time = 0.0;
        }

        public void SetDirectAudioVolume(ushort trackIndex, float volume)
        {
            if (trackIndex >= directAudioVolume.Length)
                System.Array.Resize(ref directAudioVolume, trackIndex + 1);
            directAudioVolume[trackIndex] = volume;
        }

        private void Update()
        {
            if (!isPlaying)
                return;
            time += Time.deltaTime;
            if (time < length)
                return;
            if (isLooping)
                time = length > 0.0 ? time % length : 0.0;
            else
            {
                time = length;
                isPlaying = false;
            }
            loopPointReached?.Invoke(this);
        }
    }
}
