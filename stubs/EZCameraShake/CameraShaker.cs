// Stand-in for EZCameraShake's CameraShaker: shakes its object (the camera, or a holder under it)
// by moving and turning it about its rest pose. ShakeWithLoaded plays one of the shakes loaded
// into the shaker (presets, by id): it rises over FadeInTime, holds, and dies out over FadeOutTime;
// the offsets follow a wave whose speed is Roughness and size Magnitude times each axis' influence.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    [Serializable]
    public class CameraShakePreset
    {
        public int ID;
        public int Priority;
        public float Magnitude = 1f;
        public float Roughness = 1f;
        public float FadeInTime;
        public float FadeOutTime = 1f;
        public Vector3 PositionInfluence = new Vector3(0.15f, 0.15f, 0.15f);
        public Vector3 RotationInfluence = Vector3.one;
    }

    public class CameraShaker : MonoBehaviour
    {
        public List<CameraShakePreset> presets = new List<CameraShakePreset>();

        [NonSerialized] CameraShakePreset m_Current;
        [NonSerialized] float m_Time;
        [NonSerialized] Vector3 m_RestPosition;
        [NonSerialized] Vector3 m_RestRotation;

        /// <summary>
        /// Plays the loaded shake with that id. A shake already playing gives way only to one of
        /// higher priority, unless takeOver.
        /// </summary>
        public void ShakeWithLoaded(int id, bool takeOver)
        {
            CameraShakePreset preset = presets.Find(p => p.ID == id);
            if (preset == null)
            {
                Debug.LogWarning("CameraShaker: no shake loaded with id " + id);
                return;
            }
            if (m_Current != null && !takeOver && preset.Priority <= m_Current.Priority)
            {
                return;
            }
            if (m_Current == null)
            {
                m_RestPosition = transform.localPosition;
                m_RestRotation = transform.localEulerAngles;
            }
            m_Current = preset;
            m_Time = 0f;
        }

        void Update()
        {
            if (m_Current == null)
            {
                return;
            }
            m_Time += Time.deltaTime;
            CameraShakePreset s = m_Current;
            float total = s.FadeInTime + s.FadeOutTime;
            if (m_Time >= total)
            {
                m_Current = null;
                transform.localPosition = m_RestPosition;
                transform.localEulerAngles = m_RestRotation;
                return;
            }
            float strength = m_Time < s.FadeInTime ? m_Time / s.FadeInTime : 1f - (m_Time - s.FadeInTime) / s.FadeOutTime;
            float phase = m_Time * s.Roughness * 10f;
            Vector3 wave = new Vector3((float)Math.Sin(phase * 1.3f), (float)Math.Sin(phase * 1.7f + 1f), (float)Math.Sin(phase * 2.1f + 2f)) * (s.Magnitude * strength);
            transform.localPosition = m_RestPosition + Vector3.Scale(wave, s.PositionInfluence);
            transform.localEulerAngles = m_RestRotation + Vector3.Scale(wave, s.RotationInfluence);
        }
    }
}
