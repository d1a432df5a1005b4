/*
 * A pooled particle effect that activates and plays its particle system on Play. When
 * EffectLifeTime is positive, a coroutine stops and deactivates it after that many seconds. With a
 * value of zero or less, it runs until Stop is called.
 */
using System.Collections;
using UnityEngine;

namespace SolneZa
{
    public class CommonBoneEffect : ReusableObject
    {
        public float EffectLifeTime = 1f;
        public uint EffectKey;
        private ParticleSystem m_particles;

        private void Awake()
        {
            m_particles = GetComponent<ParticleSystem>();
        }

        public void Play()
        {
            this.gameObject.SetActive(true);
            if (m_particles != null)
                m_particles.Play();
            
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
            this.gameObject.SetActive(false);
        }
    }
}
