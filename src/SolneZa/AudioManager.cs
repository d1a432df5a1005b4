/*
 * Plays music and sound effects through three AudioSources on child objects of one persistent
 * GameObject, loading clips from ResourceManager by ResourceID. The instance property creates that
 * object on first use, and Awake builds the music source, the 2D and 3D effect sources, and a
 * default listener. The music-on and effects-on flags mute sources rather than stopping them. The
 * low-pass flag decides the music volume, which PlayMusic and the fade-out restore after changing
 * it.
 */
using System.Collections;
using UnityEngine;
using TsiU;

namespace SolneZa
{
    /// <summary>
    /// Plays the game's music (one looping source) and sound effects (2D one-shots and 3D
    /// one-shots at a position), loading clips through ResourceManager. Music and effects can be
    /// switched off separately; the low-pass filter used behind menus is approximated by lowering
    /// the music volume.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Music volume used while BGMLowPass is on; it is 1 otherwise.
        /// </summary>
        private const float LOW_PASS_VOLUME = 0.4f;
        /// <summary>
        /// Length of the fade used by StopMusic, in seconds.
        /// </summary>
        private const float FADE_OUT_SECONDS = 1f;

        private static AudioManager s_Instance;

        private AudioSource m_MusicSource;
        private AudioSource m_EffectSource;
        private AudioSource m_3DEffectSource;
        private AudioListener m_DefaultListener;
        private bool m_MusicOn = true;
        private bool m_SoundEffectOn = true;
        private bool m_LowPass;

        public static AudioManager instance
        {
            get
            {
                // Awake runs inside AddComponent and sets s_Instance as well. A manager placed in
                // a scene also sets it in its own Awake, so the most recently awoken manager wins.
                if (s_Instance == null)
                {
                    GameObject go = new GameObject("AudioManager");
                    DontDestroyOnLoad(go);
                    s_Instance = go.AddComponent<AudioManager>();
                }
                return s_Instance;
            }
        }

        public bool MusicOn
        {
            get { return m_MusicOn; }
        }

        public bool SoundEffectOn
        {
            get { return m_SoundEffectOn; }
        }

        private void Awake()
        {
            s_Instance = this;
            // A spatial blend of 0 makes music and 2D effects ignore position; the 3D source, at
            // 1, is positioned by Play3DShot.
            m_MusicSource = NewSource("Music", 0f);
            m_MusicSource.loop = true;
            m_EffectSource = NewSource("Effects", 0f);
            m_3DEffectSource = NewSource("Effects3D", 1f);
            m_DefaultListener = gameObject.AddComponent<AudioListener>();
        }

        private AudioSource NewSource(string sourceName, float spatialBlend)
        {
            GameObject go = new GameObject(sourceName);
            go.transform.SetParent(transform, false);
            AudioSource source = go.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.spatialBlend = spatialBlend;
            return source;
        }

        public void SetMusicOn(bool on)
        {
            m_MusicOn = on;
            // The source is muted rather than stopped, so the music keeps its place and is heard
            // again when switched back on.
            m_MusicSource.mute = !on;
        }

        public void SetSoundEffectOn(bool on)
        {
            m_SoundEffectOn = on;
            m_EffectSource.mute = !on;
            m_3DEffectSource.mute = !on;
        }

        /// <summary>
        /// The game's own listener; turned off while the local player carries one.
        /// </summary>
        public void EnableDefaultListener(bool enable)
        {
            m_DefaultListener.enabled = enable;
        }

        public void PlayOneShot(ResourceID id, float volume = 1f)
        {
            // While effects are off, the clip is not loaded at all.
            AudioClip clip = m_SoundEffectOn ? LoadClip(id) : null;
            if (clip != null)
            {
                m_EffectSource.PlayOneShot(clip, volume);
            }
        }

        public void Play3DShot(ResourceID id, Vector3 position)
        {
            AudioClip clip = m_SoundEffectOn ? LoadClip(id) : null;
            if (clip != null)
            {
                // There is only one 3D source and it is moved for each shot, so sounds from
                // earlier shots that are still playing move with it.
                m_3DEffectSource.transform.position = position;
                m_3DEffectSource.PlayOneShot(clip);
            }
        }

        /// <summary>
        /// Plays clip (loaded from resID when null) on the music source, replacing what played
        /// there, and returns that source. A muted music setting keeps it playing silently.
        /// </summary>
        public AudioSource PlayMusic(ResourceID resID, AudioClip clip, bool playLoop, bool ecclusive, bool showLogForLong)
        {
            // Any running fade-out is stopped first, so it cannot lower or stop the new music.
            StopAllCoroutines();
            if (clip == null)
            {
                clip = LoadClip(resID);
            }
            m_MusicSource.Stop();
            m_MusicSource.clip = clip;
            m_MusicSource.loop = playLoop;
            m_MusicSource.pitch = 1f;
            // The volume is reset here in case a fade left it lowered.
            m_MusicSource.volume = m_LowPass ? LOW_PASS_VOLUME : 1f;
            m_MusicSource.mute = !m_MusicOn;
            // A null clip, from INVALID or a failed load, leaves the source stopped with no clip,
            // but the source is still returned.
            if (clip != null)
            {
                m_MusicSource.Play();
                if (showLogForLong)
                {
                    BSLog.GeneralLog("[AudioManager] music {0} ({1} s)", resID, clip.length);
                }
            }
            return m_MusicSource;
        }

        public void StopMusic(bool fadeOut)
        {
            // Any earlier fade is stopped, so a new fade starts from the current volume.
            StopAllCoroutines();
            if (fadeOut && m_MusicSource.isPlaying)
            {
                StartCoroutine(FadeOutMusic());
            }
            else
            {
                m_MusicSource.Stop();
            }
        }

        public void BGMLowPass(bool on)
        {
            m_LowPass = on;
            m_MusicSource.volume = on ? LOW_PASS_VOLUME : 1f;
        }

        private IEnumerator FadeOutMusic()
        {
            float from = m_MusicSource.volume;
            float elapsed = 0f;
            // For example, starting from volume 1, the volume is 0.75 after 0.25 s; the loop ends
            // once a full second has passed.
            while (elapsed < FADE_OUT_SECONDS)
            {
                elapsed += Time.deltaTime;
                m_MusicSource.volume = Mathf.Lerp(from, 0f, elapsed / FADE_OUT_SECONDS);
                yield return null;
            }
            m_MusicSource.Stop();
            // After stopping, the volume goes back to the level the low-pass setting calls for.
            m_MusicSource.volume = m_LowPass ? LOW_PASS_VOLUME : 1f;
        }

        private static AudioClip LoadClip(ResourceID id)
        {
            // INVALID gives no clip without a call to ResourceManager.
            if (id == ResourceID.INVALID)
            {
                return null;
            }
            return TSingleton<ResourceManager>.instance.GetResource(id, false, typeof(AudioClip)) as AudioClip;
        }
    }
}
