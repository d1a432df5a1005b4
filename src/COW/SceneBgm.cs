/*
 * Plays the game config's background tracks in random order from one coroutine, loading each clip
 * on first use and caching it by index. The instance that ran Awake last becomes the static
 * Instance, which MatchGame reads to time its cut-out. StartBgmsForGame records
 * RequestStartTimeMs, and each clip start sets StartTimeMs, so Started and PlayedTimeMs show
 * whether music has actually begun. StopCurrentBgms stops all coroutines and the music and resets
 * this tracking. StartIncreasePitchInTime ramps the pitch of the current source.
 */
using SolneZa;
using System;
using System.Collections;
using UnityEngine;
using TsiU;

namespace COW {
public class SceneBgm : MonoBehaviour
{	
	public bool m_NoRepeation = true;
	/// <summary>
	/// Seconds to wait after a failed load before trying again.
	/// </summary>
	private float m_FailWaitSec = 3;

	/// <summary>
	/// Seconds of silence between tracks.
	/// </summary>
	public float m_GapTime = 0;
	public float UpToPitch = 1.1f;

	public const float FadeTime = 1;

	private int m_CurrentBgmIndex = -1;
	private ResourceID[] m_BgmIDs;
	private AudioClip[] m_LoadedClips;
	private AudioSource m_CurrentAudioSource;

    public static SceneBgm Instance { get; set; }

	void Awake()
	{
        Instance = this;
	}

	public void StopCurrentBgms()
	{
		StopAllCoroutines();
		AudioManager.instance.StopMusic(false);
        ResetVariables();
    }

    void ResetVariables() {
		m_CurrentBgmIndex = -1;
		m_BgmIDs = null;
        m_LoadedClips = null;
        StartTimeMs = -1;
        RequestStartTimeMs = -1;
        m_CurrentAudioSource = null;
    }

	public void StartBgmsForGame(BaseGame game, bool stopCuurentNow = false)
	{
        // Playback is stopped only when stopCuurentNow is set and a list already exists; otherwise
        // only the tracking fields are reset, and running coroutines and music are left as they
        // are.
        if(stopCuurentNow && m_BgmIDs != null) {
            StopCurrentBgms();
        }
        else {
            ResetVariables();
        }

        m_BgmIDs = GameFacade.GetGameConfig().BgmIDs;

		// With a missing or empty list nothing plays, and RequestStartTimeMs stays -1.
		if (m_BgmIDs == null || m_BgmIDs.Length == 0)
			return;

		m_LoadedClips = new AudioClip[m_BgmIDs.Length];

		StartCoroutine(WaitAndPlayNextBgm());

        RequestStartTimeMs = GetTimeMs();
    }

    int GetTimeMs() {
        return (int)(Time.realtimeSinceStartup * 1000);
    }

    [HideInInspector]
    public int RequestStartTimeMs;
    [HideInInspector]
    public int StartTimeMs;

    /// <summary>
    /// StartTimeMs is -1 until a clip begins playing.
    /// </summary>
    public bool Started { get { return StartTimeMs > 0; } }

    public int PlayedTimeMs {
        get { return StartTimeMs > 0 ? GetTimeMs() - StartTimeMs : -1; }
    }

    private IEnumerator WaitAndPlayNextBgm() {
		while (enabled)
		{
			int ran = UnityEngine.Random.Range(0, m_BgmIDs.Length);
			// If the pick repeats the current track, it moves to the next index and wraps around.
			// For example, with 3 tracks, current 2 and pick 2, track 0 plays.
			if (m_NoRepeation && ran == m_CurrentBgmIndex) {
				ran = (ran + 1) % m_BgmIDs.Length;
			}
			m_CurrentBgmIndex = ran;

            ResourceID resID = m_BgmIDs[ran];
			AudioClip clip = m_LoadedClips[ran];

			if (clip == null) {
				// load
				if (resID == ResourceID.INVALID) {
					BSLog.GeneralError("Invalid res for index " + ran);
					yield return new WaitForSeconds(m_FailWaitSec);
				}

				ResourceRequest res = TSingleton<ResourceManager>.instance.StartLoadingAsync(resID);
				if (res == null)
				{
					BSLog.GeneralError("Invalid res for index " + ran);
                    yield return new WaitForSeconds(m_FailWaitSec);
                    continue;
                }

                while (!res.isDone)
					yield return null;
     
				clip = res.asset as AudioClip;

				m_LoadedClips[ran] = clip;
			}

			if (clip == null) {
                BSLog.GeneralError("Invalid res for index " + ran);
                yield return new WaitForSeconds(m_FailWaitSec);
                continue;
            }

            // A single track loops and the coroutine ends; with more than one track, the loop
            // waits out each clip's length.
            bool singleBgm = m_BgmIDs.Length == 1;
            m_CurrentAudioSource = AudioManager.instance.PlayMusic(resID, clip, playLoop: true, ecclusive: true, showLogForLong: singleBgm);

            StartTimeMs = GetTimeMs();

            if (singleBgm) {
                yield break;
            }

            // For example, a 60 s clip with a gap of 2 fades at 59 s and starts the next track at
            // 62 s, waiting 59 s and then 3 s.
            float time = clip.length;
			float startFadeTime = time - FadeTime;
			float startNextTime = time + m_GapTime;
			if (startFadeTime < startNextTime)
			{
				yield return new WaitForSeconds(startFadeTime);
				AudioManager.instance.StopMusic(true);
				yield return new WaitForSeconds(startNextTime - startFadeTime);
			}
			else
			{
				yield return new WaitForSeconds(startNextTime);
			}
		}
	}

	public void StartIncreasePitchInTime(float time)
	{
		if (m_BgmIDs == null || m_CurrentBgmIndex < 0 || m_CurrentAudioSource == null)
			return;

		StartCoroutine(IncreasePitchInTime(m_CurrentAudioSource, 1, UpToPitch, time));
	}

	private IEnumerator IncreasePitchInTime(AudioSource src, float from, float to, float time) {
		if (src == null) {
			BSLog.GeneralError("null audio source");
			yield break;
		}

		src.pitch = from;

		// A time of 0 or less jumps straight to the target pitch.
		if (time > 0) {
			float startTime = Time.time;
			float endTime = startTime + time;

			while (Time.time < endTime) {
				// t rises from 0 to 1 over the duration. For example, with a time of 2, the pitch
				// is 1.05 after 1 s when ramping to 1.1.
				float t = (Time.time - startTime) / time;
				src.pitch = Mathf.Lerp(from, to, t);

				yield return null;
			}
		}

		src.pitch = to;
	}
}
}
