/*
 * A chat tip whose text is set through a TextFx label, which plays its animation each time the
 * text changes. show fades the widget colour in and, unless asked to stay, fades it out
 * afterwards.
 */
using System;
using DG.Tweening;
using TextFx;
using UnityEngine;

public class UITipChattingPopupGeneral : UITipTextItem
{
	/// <summary>
	/// Unlike the other tip items, this does not call base.init. It clears the label text and
	/// starts with the widget disabled.
	/// </summary>
	public override void init()
	{
		SolneZa.UIItemReference component = base.GetComponent<SolneZa.UIItemReference>();
		if (component != null)
		{
			this.labelNameChat = component.GetItem<TextFxNGUI>("labelName");
			this.tipBg = component.GetItem<UISprite>("tipBg");
		}
		this.labelNameChat.SetText(string.Empty);
		base.enabled = false;
	}

	public void setText(string txt)
	{
		if (this.labelNameChat != null)
		{
			this.labelNameChat.SetText(txt);
			this.labelNameChat.AnimationManager.PlayAnimation(new Action(this.onTextFxComplete));
		}
	}

	private void onTextFxComplete()
	{
	}

	public override void show(bool always = true, float delayTime = 0f)
	{
		base.enabled = true;
		this.alwaysShow = always;
		// Killing the old sequence stops overlapping show calls from fighting over the colour.
		if (this.sequence != null)
		{
			this.sequence.Kill(false);
		}
		this.sequence = DOTween.Sequence();
		this.sequence.Append(DOTween.To(() => base.color, delegate(Color x)
		{
			base.color = x;
		}, new Color(1f, 1f, 1f, 1f), 0.3f).SetDelay(delayTime));
		// The fade-out is added only when always is false. It waits for delayTime plus
		// durationTime, then onTipHideComplete runs.
		if (!always)
		{
			this.sequence.Append(DOTween.To(() => base.color, delegate(Color x)
			{
				base.color = x;
			}, new Color(1f, 1f, 1f, 0f), 0.3f).SetDelay(delayTime + this.durationTime).OnComplete(new TweenCallback(this.onTipHideComplete)));
		}
	}

	public TextFxNGUI labelNameChat;
}
