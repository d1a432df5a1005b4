// Stand-in for UnityEngine.AudioSource and AudioClip: they keep their state (clip, volume, pitch, loop, playing);
// nothing is heard. A clip without loop stops playing after its length.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float startedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public bool isPlaying
        {
            get
            {
                if (playing && !loop && (clip == null || Time.time - startedAt >= clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f))) playing = false;
                return playing;
            }
        }

        public void Play()
        {
            playing = true;
            startedAt = Time.time;
        }
        public void Stop() { playing = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class AudioListener : Behaviour { }
}
