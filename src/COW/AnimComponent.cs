/*
 * Drives a child Animator through named triggers and remembers the last trigger it set, so the
 * next call can clear that trigger before setting another. PlayAnimation skips a repeat of the
 * same name unless forced, and uses "Alive" when the name is null or empty. PlayAnimation2 and
 * ResetAnimation2 work as a pair: the first sets a trigger at a given speed, and the second
 * restores the stored speed and fires "Idle".
 */
using UnityEngine;

namespace COW {
public class AnimComponent : MonoBehaviour {
	//动画
	protected Animator m_Animator;
	protected string m_LastTriggeredAnimation;

	protected float m_animSpeed = 1;

	void Awake()
	{
		// GetComponentInChildren also checks this object itself, and the result may be null, which
		// is why the play methods check HasAnimator first.
		m_Animator = gameObject.GetComponentInChildren<Animator>();

		m_LastTriggeredAnimation = string.Empty;
	}

	void Update()
	{
		
	}

	public Animator GetAnimator()
	{
		return m_Animator;
	}

	public bool HasAnimator()
	{
		return m_Animator != null;
	}

	public void PlayAnimation2(string name, float speed = 1, bool force = false)
    {
        if (!HasAnimator())
            return;
        m_LastTriggeredAnimation = name;
        m_Animator.ResetTrigger("Idle");
        m_Animator.SetFloat("Bored", 0);
        m_Animator.SetTrigger(m_LastTriggeredAnimation);
        m_Animator.speed = speed;
    }

    public virtual void ResetAnimation2()
    {
        m_Animator.speed = m_animSpeed;
        if (m_LastTriggeredAnimation != string.Empty) {
            m_Animator.ResetTrigger(m_LastTriggeredAnimation);
            m_LastTriggeredAnimation = string.Empty;
            m_Animator.SetTrigger("Idle");
        }
    }
    public void PlayAnimation(string name, bool force = false)
	{
		if (!HasAnimator())
			return;
		//相同动作不重复播放
		if (!force && m_LastTriggeredAnimation == name)
			return;

		// A trigger that is left set stays pending in the Animator, so the previous one is reset
		// before the new one is set.
		if (!string.IsNullOrEmpty(m_LastTriggeredAnimation)) {
			//清除上一个动作
			m_Animator.ResetTrigger(m_LastTriggeredAnimation);
		}
			
		//记录上一次动作
		m_LastTriggeredAnimation = name;

		//设置动作
        if (string.IsNullOrEmpty(m_LastTriggeredAnimation))
        {
            // A null or empty name, as SwitchAnimController passes, falls back to "Alive". For
            // example, a last trigger of "Run" is reset and then "Alive" is set.
            m_LastTriggeredAnimation = "Alive";
        }

		m_Animator.SetTrigger(m_LastTriggeredAnimation);
	}
}
}
