/*
 * A pooled particle and sound effect that plays and then, if EffectLifeTime is positive, stops
 * after that many seconds. On stopping it either recycles itself or just deactivates. Its rotation
 * and position can follow the parent freely or be pinned each frame to values captured at Awake or
 * at Play.
 */
using System.Collections;
using UnityEngine;

namespace SolneZa
{
	public class CommonEffect : ReusableObject
	{
		public float EffectLifeTime = 1f;
		private ParticleSystem m_particles;
		private AudioSource m_audioSource;
		public bool SelfRecycle = false;
		public AudioSource EffectAudioSource{get{return m_audioSource;}}
		
		public enum ERotationType
		{
			Free = 0,
			KeepOriginal = 1,
			KeepPlayStart= 2
		}
		public ERotationType RotationType;
		public enum ETranslationType
		{
			Follow = 0,
			KeepOriginal = 1,
			KeepPlayStart = 2
		}
		public ETranslationType TranslationType;
		
		private Transform m_Transform;
		private Quaternion m_InitialRotation;
		private Vector3 m_InitialPosition;
		
		private void Awake()
		{
			m_particles = GetComponent<ParticleSystem>();
			m_audioSource = GetComponent<AudioSource>();
			m_Transform = transform;
			if(RotationType > ERotationType.Free)
			{
				m_InitialRotation = transform.rotation;
			}
			if(TranslationType > ETranslationType.Follow)
			{
				m_InitialPosition = transform.position;
			}
		}
		
		/// <summary>
		/// Reapplying the captured values every frame cancels any movement inherited from the
		/// parent.
		/// </summary>
		private void Update()
		{
			if(RotationType > ERotationType.Free)
			{
				m_Transform.rotation = m_InitialRotation;
			}
			if(TranslationType > ETranslationType.Follow)
			{
				m_Transform.position = m_InitialPosition;
			}
		}
		
		public void Play()
		{
			this.gameObject.SetActive(true);
			if (m_particles != null)
				m_particles.Play();
			if(RotationType == ERotationType.KeepPlayStart)
			{
				m_InitialRotation = transform.rotation;
			}
			if(TranslationType == ETranslationType.KeepPlayStart)
			{
				// The pinned position is the parent's position at play time, or the origin when
				// there is no parent, not the effect's own position.
				m_InitialPosition = Vector3.zero;
				Transform parent =  transform.parent;
				if(parent != null)
				{ 
					m_InitialPosition = parent.position;
				}
			}
			if (m_audioSource != null)
				m_audioSource.Play();
			
			if (EffectLifeTime > 0)
			{
				StartCoroutine(StopWorker());
			}
		}
		
		IEnumerator StopWorker()
		{
			yield return new WaitForSeconds(EffectLifeTime);
			Stop();
		}
		
		public void Stop()
		{
			if (m_particles != null)
				m_particles.Stop();
			if (m_audioSource != null)
				m_audioSource.Stop();
			// With SelfRecycle set, the object goes back through Recycle instead of being
			// deactivated here.
			if(SelfRecycle)
			{
				Recycle();
			}
			else
				this.gameObject.SetActive(false);
		}
	}
}
