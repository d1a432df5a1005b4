// Stand-in for TextFx (animated text for NGUI): TextFxNGUI is a label whose letters an
// animation manager (TextFxAnimationManager) reveals one after another. The letter effects are
// art and are not drawn; the timing is kept: letters appear at 10 a second times
// m_animation_speed_factor, and the finish callback runs when the last has appeared.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TextFx
{
    public enum ANIMATION_DATA_TYPE
    {
        ALL,
    }

    /// <summary>One effect step of a letter animation.</summary>
    [Serializable]
    public class LetterAction
    {
    }

    /// <summary>An animation of some letters: m_letters_to_animate lists their indexes (empty: all).</summary>
    [Serializable]
    public class LetterAnimation
    {
        public List<int> m_letters_to_animate = new List<int>();
        public List<LetterAction> m_letter_actions = new List<LetterAction> { new LetterAction() };

        public LetterAction GetAction(int index)
        {
            return m_letter_actions[index];
        }
    }

    [Serializable]
    public class TextFxAnimationManager
    {
        const float LettersPerSecond = 10f;

        public float m_animation_speed_factor = 1f;
        public List<LetterAnimation> m_master_animations = new List<LetterAnimation> { new LetterAnimation() };

        [NonSerialized] int m_LetterCount;
        [NonSerialized] float m_Timer;
        [NonSerialized] float m_Delay;
        [NonSerialized] bool m_Playing;
        [NonSerialized] Action m_OnFinish;

        [NonSerialized] int m_LettersShown;

        public LetterAnimation GetAnimation(int index)
        {
            return m_master_animations[index];
        }

        internal void SetText(string text)
        {
            m_LetterCount = text.Length;
        }

        /// <summary>Gets the animations ready for the current text.</summary>
        public void PrepareAnimationData(ANIMATION_DATA_TYPE type)
        {
            m_LettersShown = Math.Min(m_LettersShown, m_LetterCount);
        }

        /// <summary>Back to no letter shown, not playing.</summary>
        public void ResetAnimation()
        {
            m_Playing = false;
            m_Timer = 0f;
            m_LettersShown = 0;
        }

        public void PlayAnimation(float delay = 0f)
        {
            Play(delay, null);
        }

        public void PlayAnimation(Action onFinish)
        {
            Play(0f, onFinish);
        }

        void Play(float delay, Action onFinish)
        {
            m_Delay = delay;
            m_Timer = 0f;
            m_LettersShown = 0;
            m_OnFinish = onFinish;
            m_Playing = true;
        }

        internal void Update(float deltaTime)
        {
            if (!m_Playing)
            {
                return;
            }
            m_Timer += deltaTime;
            float t = m_Timer - m_Delay;
            if (t < 0f)
            {
                return;
            }
            m_LettersShown = Math.Min(m_LetterCount, (int)(t * LettersPerSecond * m_animation_speed_factor));
            if (m_LettersShown >= m_LetterCount)
            {
                m_Playing = false;
                Action done = m_OnFinish;
                m_OnFinish = null;
                if (done != null)
                {
                    done();
                }
            }
        }
    }

    /// <summary>An NGUI label animated by TextFx.</summary>
    public class TextFxNGUI : UILabel
    {
        public TextFxAnimationManager m_animation_manager = new TextFxAnimationManager();

        public TextFxAnimationManager AnimationManager
        {
            get { return m_animation_manager; }
        }

        public void SetText(string text)
        {
            this.text = text;
            m_animation_manager.SetText(this.text);
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            m_animation_manager.Update(Time.deltaTime);
        }
    }
}
