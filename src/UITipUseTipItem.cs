/*
 * Icon tip that follows the local player and plays its animation once it appears.
 */
using UnityEngine;
using DG.Tweening;
using SolneZa;
using COW;
using Winter;

public class UITipUseTipItem : UITipIconItem
{
    private COW.Player _currentPlayer;

    protected override void OnUpdate()
    {
        // The base update already hides an invalid tip and repositions it from the provider. The
        // position set below replaces that on every valid frame once the player is cached.
        base.OnUpdate();
        if (tipInfo != null)
        {
            if (!tipInfo.TipIsValid(this.tipType))
            {
                this.tipInfo = null;
                this.hide();
            }
            else
            {
                if (_currentPlayer == null)
                {
                    _currentPlayer = GameFacade.CurrentLocalPlayer();
                }
                else
                {
                    // The player's screen point is scaled by 1280 over the screen width on all
                    // three axes.
                    base.transform.localPosition = GameFacade.GetLocalCamera().WorldToScreenPoint(_currentPlayer.Position) * (1280f / Screen.width);
                }
            }
        }
    }

    public override void show(bool always = true, float delayTime = 0f)
    {
        this.enabled = true;
        this.alwaysShow = always;
        this.alpha = 0;
        if (this.sequence != null)
        {
            this.sequence.Kill();
        }
        this.sequence = DOTween.Sequence();
        // This tween keeps alpha at 0 for 0.1. It only serves to call OnAppearComplete, whose
        // animation start sets alpha to 1.
        sequence.Append(
            DOTween.To(() => this.alpha, x => this.alpha = x, 0, 0.1f
            ).SetDelay(delayTime).OnComplete(this.OnAppearComplete)
            );
        if (!always)
        {
            // Append queues this after the first tween, so the fade begins after 0.1 plus
            // delayTime and durationTime.
            sequence.Append(
                DOTween.To(() => this.alpha, x => this.alpha = x, 0f, 0.3f
                ).SetDelay(delayTime + this.durationTime).OnComplete(this.onTipHideComplete)
                );
        }
    }

    private void OnAppearComplete()
    {
        this.startAnim();
    }

    private void startAnim()
    {
        // Unity's overloaded equality treats destroyed objects as null, so a callback that arrives
        // after destruction does nothing.
        if(this != null && this.gameObject != null)
        {
            Animation animation = base.GetComponentInChildren<Animation>();
            if (animation != null)
            {
                animation.Play(animation.clip.name);
                this.alpha = 1;
            }
        }
    }
}
