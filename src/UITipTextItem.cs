/*
 * Base tip widget. init hides it, and showTipProvider binds a provider and calls show. show fades
 * alpha in and, when the tip is not always shown, fades it out after durationTime and then runs
 * onTipHideComplete. While enabled, OnUpdate hides the tip once the provider reports it invalid
 * and otherwise repositions it. OnRemove listeners run when a fade-out completes or the widget is
 * destroyed, but not on a forced hide.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using SolneZa;
using COW;
using Winter;

public class UITipTextItem : UIWidget
{
    public object data;
    public ITipInfoProvider_Common tipInfo;
    public ETipType tipType;
    public UILabel labelName;
    public UISprite tipBg;
    private bool _alwaysShow;
    protected Sequence sequence;
    public float durationTime = 2.5f;
    public float hideDurationTime = 0.3f;
    /// <summary>
    /// Callbacks that run when the tip finishes hiding or is destroyed.
    /// </summary>
    public List<EventDelegate> OnRemove = new List<EventDelegate>();

    public virtual void init()
    {
        UIItemReference uiIR = this.GetComponent<UIItemReference>();
        if (uiIR != null)
        {
            this.labelName = uiIR.GetItem<UILabel>("labelName");
            this.tipBg = uiIR.GetItem<UISprite>("tipBg");
        }
        this.alpha = 0;
        this.enabled = false;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if(tipInfo != null)
        {
            if(!tipInfo.TipIsValid(this.tipType))
            {
                this.tipInfo = null;
                this.hide();
            }
            else
            {
                refreshPos();
            }
        }
    }

    public virtual void refreshPos()
    {
        if (tipInfo != null)
        {
            Vector3 pos = tipInfo.GetScreenSpacePosition(tipType);
            // Screen pixels are scaled to a 1280x720 layout: on a 1920x1080 screen, (960, 540)
            // becomes (640, 360).
            pos.x *= 1280f / Screen.width;
            pos.y *= 720f / Screen.height;
            this.transform.localPosition = pos;
        }
    }

    public virtual void setName(string txt)
    {
        if(this.labelName != null)
        {
            this.labelName.text = txt;
        }
        if(this.tipBg != null)
        {
            this.tipBg.width = labelName.width + 35;
        }
    }

    public bool alwaysShow
    {
        get{
            return this._alwaysShow;
        }
        set{
            this._alwaysShow = value;
        }
    }

    public void showTipProvider(ITipInfoProvider_Common tipInfo, ETipType tipType, float durationTime = 1f, bool always = true, float delay = 0f)
    {
        this.enabled = true;
        this.tipInfo = tipInfo;
        this.tipType = tipType;
        // This replaces the 2.5 field default, with 1 second used when the caller passes no
        // duration.
        this.durationTime = durationTime;
        this.show(always, delay);
    }

    public virtual void show(bool always = true, float delayTime = 0f)
    {
        this.enabled = true;
        this.alwaysShow = always;
        // Killing the old sequence stops a pending fade from acting against the new one.
        if (this.sequence != null)
        {
            this.sequence.Kill();
        }
        this.sequence = DOTween.Sequence();
        sequence.Append(
            DOTween.To(() => this.alpha, x => this.alpha = x, 1, 0.3f
            ).SetDelay(delayTime)
            );
        if (!always)
        {
            // Join starts the fade-out alongside the fade-in, so its delay adds durationTime. With
            // delay 0 and duration 1, alpha reaches 1 at 0.3 and starts falling at 1.0.
            sequence.Join(
                DOTween.To(() => this.alpha, x => this.alpha = x, 0, 0.3f
                ).SetDelay(delayTime + this.durationTime).OnComplete(this.onTipHideComplete)
                );
        }
    }

    public void hide(bool forceHide = false)
    {
        // A forced hide is immediate and skips onTipHideComplete, so OnRemove listeners are not
        // notified.
        if (forceHide) 
        {
            this.alpha = 0;
            this.enabled = false;
        }
        else
        {
            if (this.sequence != null)
            {
                this.sequence.Kill();
            }
            this.sequence = DOTween.Sequence();
            sequence.Append(
                DOTween.To(() => this.alpha, x => this.alpha = x, 0, this.hideDurationTime
                ).OnComplete(this.onTipHideComplete)
                );
        }
    }

    protected virtual void onTipHideComplete()
    {
        this.enabled = false;
        EventDelegate.Execute(this.OnRemove);
    }

    protected virtual void OnDestroy()
    {
        this.enabled = false;
        EventDelegate.Execute(this.OnRemove);
    }
}
