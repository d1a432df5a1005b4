/*
 * Adds the player's own animator parameters on top of AnimComponent: movement, hand mode, firing
 * and the reload layer, look-at IK, and the "Bored" blend. It also forwards animation events
 * (AnimEvt_*, AnimSfx) to the owning Player. Init must run before those events arrive, since the
 * forwarding methods use m_Player directly. PlayBoredAnim restarts "Move", tweens Bored from idx*2
 * up by one and turns on emotion effects. AnimEvt_BoredEnd tweens Bored back to idx*2, after which
 * StopBored sets it to zero and turns the effects off.
 */
using UnityEngine;
using DG.Tweening;
using Winter;
using SolneZa;
using TsiU;

namespace COW {
public class PlayerAnimComponent : AnimComponent {
	/// <summary>
	/// Layer 1 gets weight 1 during a reload and weight 0 when the reload finishes.
	/// </summary>
	private const int AnimLayerFire = 1;

	private Player m_Player;

	private float _lastRandomBored;

	private bool _isBoredAnimStart;

	private string _lastFaceName = "general";

    public void Init(Player owner) {
        m_Player = owner;
    }

    public void PlayFireAnim(float AttackRotation)
	{
		m_Animator.SetTrigger("Firing");
		m_Animator.SetFloat("AttackRotation", AttackRotation);
	}

	public void StopFireAnim()
	{
		m_Animator.SetFloat("AttackRotation", 0f);
	}

	public void Dead()
	{
		PlayAnimation("HeadShotDead");
	}

	public void BeginCrouch()
	{
	}

	public void EndCrouch()
	{
	}

	public void BeginJump()
	{
	}

	public void Falling()
	{
	}

	public void Landing()
	{
	}

	public void IKRestore()
	{
		m_Animator.SetLookAtWeight(0f);
	}

	public void IKAlive(Vector3 lookAt)
	{
		// The look-at gets full overall weight, applied through the body only; head and eye
		// weights are zero.
		m_Animator.SetLookAtWeight(1, 1, 0, 0);
		m_Animator.SetLookAtPosition(lookAt);
	}

	public void SwitchAnimController(RuntimeAnimatorController runCtrl)
	{
		m_Animator.runtimeAnimatorController = runCtrl;
		// Passing null makes PlayAnimation reset the previous trigger and set "Alive" on the new
		// controller.
		PlayAnimation(null);
	}

    public void SetSpeed(float speed)
    {
        m_Animator.SetFloat("Speed", speed);
    }

    public void SetDropDist(float dropDist01)
    {
        m_Animator.SetFloat("DropDist", dropDist01);
    }

    public void SetWalkAlert(bool alert)
	{
		m_Animator.SetBool("Alert", alert);
	}

	public void SetHandParam(EToolHand toolHand){
		// Tool_0H clears both flags, Tool_1H sets only one-hand and Tool_2H sets only two-hand;
		// any other value leaves the flags as they are.
		switch (toolHand) {
		case EToolHand.Tool_0H:
			m_Animator.SetBool("OneHand", false);
			m_Animator.SetBool("TwoHand", false);
			break;
		case EToolHand.Tool_1H:
			m_Animator.SetBool("OneHand", true);
			m_Animator.SetBool("TwoHand", false);
			break;
		case EToolHand.Tool_2H:
			m_Animator.SetBool("TwoHand", true);
			m_Animator.SetBool("OneHand", false);
			break;
		}
	}

	public void SetWeaponReloadStart()
	{
		m_Animator.SetLayerWeight(AnimLayerFire, 1);
		m_Animator.SetTrigger("ReloadingWeapon");
	}

	public void SetWeaponReloadFinished()
	{
		m_Animator.SetLayerWeight(AnimLayerFire, 0);
	}

	public void SetHoldingState(bool holding)
	{
		// The Hold float is 1 while holding and 0 otherwise.
		m_Animator.SetFloat("Hold", holding ? 1 : 0);
	}

	public void SetAnimationSpeed(float speed)
	{
		m_Animator.speed = speed;
	}

    public void AnimEvt_EndAnim()
    {
        m_Player.AnimEnd();
    }

    public void AnimEvt_Affect()
    {
        m_Player.AnimAffect();
    }

    public bool isBoredAnimStart
    {
        get { return _isBoredAnimStart; }
        set
        {
            _isBoredAnimStart = value;
        }       
    }

    public void PlayBoredAnim(int idx)
    {
        isBoredAnimStart = true;
        // Layer -1 with time 0 restarts "Move" from its start on the first layer that has that
        // state.
        m_Animator.PlayInFixedTime("Move", -1, 0);

        // For example, idx 3 tweens Bored from 6 to 7 over 0.7 seconds.
        _lastRandomBored = idx*2;
        Debug.Log("play :" + idx + "//" + _lastRandomBored);
        DOVirtual.Float(_lastRandomBored, (_lastRandomBored + 1), .7f, onIdleToBored);
        m_Player.ToggleEmotionEfx(true);
    }

    public void AnimEvt_PlayRandomBored()
    {
    }

    public void AnimEvt_ChangeFace(string faceName)
    {
        if (m_Player != null && faceName != null && faceName != "")
        {
            m_Player.changeFaceByName(faceName);

            GameFacade.CurrentGameEventDispatcher().DispatchEvent(SolneZa.EventID.USED_EMOJI, faceName);
        }
    }

    public bool isBoredAnimReady()
    {
        // Returns true only while base layer 0 is transitioning into a state named "Bored".
        return m_Animator.IsInTransition(0) && m_Animator.GetNextAnimatorStateInfo(0).IsName("Bored");
    }

    public void AnimEvt_BoredEnd()
    {
        _isBoredAnimStart = false;

        float curValue = m_Animator.GetFloat("Bored");
        // The tween runs from the current value back to idx*2 over 0.6 seconds (for example 7 to
        // 6), and StopBored then sets Bored to 0.
        DOVirtual.Float(curValue, _lastRandomBored, 0.6f, onIdleToBored).OnComplete(onBoredEndTweenComplete);
    }

    void onIdleToBored(float value)
    {
        m_Animator.SetFloat("Bored", value);
    }

    void onBoredEndTweenComplete()
    {
		StopBored();
    }

	public void StopBored(){
        m_Animator.SetFloat("Bored", 0);
        m_Player.ToggleEmotionEfx(false);
    }
    public float GetBored() {
        return m_Animator.GetFloat("Bored");
    }

    public override void ResetAnimation2()
    {
        base.ResetAnimation2();
    }

    public void AnimEvt_BoneEffectStart(int effectKey)
    {
        m_Player.BoneEffectStart((uint)effectKey);
    }

    public void AnimEvt_BoneEffectStop(int effectKey)
    {
        m_Player.BoneEffectStop((uint)effectKey);
    }

    public void AnimEvt_Drop(float ratio)
    {
        m_Player.AnimDropEvent(ratio);
    }

    public void AnimEvt_Pick(float ratio)
    {
        m_Player.AnimPickEvent(ratio);
    }

    public void AnimEvt_Attack()
    {
        m_Player.AnimDoAttack();
    }

    public void AnimSfx(string sfxIDStr)
    {
        ResourceID sfxID = TSingleton<ResourceManager>.instance.GetResourceIDByName(typeof(ResourceIDDef), sfxIDStr, true);
        // The name is looked up in ResourceIDDef, and the sound plays in 3D at the player's
        // position.
        AudioManager.instance.Play3DShot(sfxID, this.m_Player.Position);
    }

    public void AnimEvt_PlayParticleOnBone(AnimationEvent animEvent)
    {
        // The string is expected as "resource bone" separated by one space. Other counts log an
        // error; fewer than two parts stop here, and more than two use the first two.
        string[] paramsArray = animEvent.stringParameter.Split(' ');
        if(paramsArray.Length != 2)
        {
            BSLog.GeneralError("[AnimEvt_PlayParticleOnBone] Invalid parameters: " + animEvent);
            if(paramsArray.Length < 2)
                return;
        }

        ResourceID resID = TSingleton<ResourceManager>.instance.GetResourceIDByName(typeof(ResourceIDDef), paramsArray[0], true);

        // An unknown resource name is logged and no effect is played.
        if(resID == ResourceID.INVALID)
        {
            BSLog.GeneralError("[AnimEvt_PlayParticleOnBone] Failed to find resource: " + paramsArray[0]);
            return;
        }

        string boneName = paramsArray[1];

        m_Player.PlayEffectOnBoneWithNames(resID, boneName);
    }

	public void AnimEvt_Effect()
    {
        m_Player.AnimPlayEffect();
    }
}
}
