/*
 * A notification banner showing an icon and a signed count. It fades in, stays visible for a given
 * time, then fades out and marks itself idle so its group can reuse it. init looks up child
 * widgets by name and starts the banner hidden and disabled. MoveUp shifts a visible banner upward
 * and dims its background each time a newer banner appears below it.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class UISideInfoBanner : UIWidget
{
	public bool isIdle
	{
		get
		{
			return this._isIdle;
		}
		set
		{
			this._isIdle = value;
		}
	}

	public virtual void init()
	{
		SolneZa.UIItemReference component = base.GetComponent<SolneZa.UIItemReference>();
		if (component != null)
		{
			this.iconContainer = component.GetItem<UISprite>("iconContainer");
			this.countLabel = component.GetItem<UILabel>("countLabel");
			this.bg = component.GetItem<UISprite>("bg");
		}
		this.alpha = 0f;
		base.enabled = false;
	}

	/// <summary>
	/// The current y becomes the base that later MoveUp calls offset from. The sequence fades in
	/// over 0.3 seconds, waits for duration, fades out over 0.3 seconds, then calls hide.
	/// </summary>
	public void show(float duration)
	{
		this._targetPosY = base.transform.localPosition.y;
		this._duration = duration;
		this.alpha = 0f;
		this.bg.alpha = 1f;
		base.enabled = true;
		this.isIdle = false;
		// Any earlier sequence is killed and a fresh one is created, so appends below always run.
		if (this._sequence != null)
		{
			this._sequence.Kill(false);
			this._sequence = DOTween.Sequence();
		}
		else
		{
			this._sequence = DOTween.Sequence();
		}
		this._sequence.Append(DOTween.To(() => this.alpha, delegate(float x)
		{
			this.alpha = x;
		}, 1f, 0.3f));
		this._sequence.Append(DOTween.To(() => this.alpha, delegate(float x)
		{
			this.alpha = x;
		}, 0f, 0.3f).SetDelay(this._duration).OnComplete(new TweenCallback(this.OnSideInfoComplete)));
	}

	/// <summary>
	/// Marks the banner idle, which is the flag the group checks when reusing banners.
	/// </summary>
	public void hide()
	{
		this.alpha = 0f;
		base.enabled = false;
		this.isIdle = true;
	}

	/// <summary>
	/// The offset is subtracted from the target y. With the group's -30, each call raises the
	/// banner by 30. The background alpha steps from 1 to 0.65 to 0.3, then is clamped to 0.
	/// </summary>
	public void MoveUp(float offsetY)
	{
		this._targetPosY -= offsetY;
		this.bg.alpha -= 0.35f;
		if (this.bg.alpha < 0f)
		{
			this.bg.alpha = 0f;
		}
		DOTween.To(() => base.transform.localPosition, delegate(Vector3 x)
		{
			base.transform.localPosition = x;
		}, new Vector3(0f, this._targetPosY, 0f), 0.3f);
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
	}

	private void OnSideInfoComplete()
	{
		this.hide();
	}

	public string icon
	{
		get
		{
			return this.iconContainer.spriteName;
		}
		set
		{
			this.iconContainer.spriteName = value;
		}
	}

	/// <summary>
	/// Positive values get a plus sign, so 5 shows "+5", while -3 shows "-3" and 0 shows "0".
	/// </summary>
	public void setAmount(int value)
	{
		if (value > 0)
		{
			this.countLabel.text = "+" + value;
		}
		else
		{
			this.countLabel.text = value.ToString();
		}
	}

	/// <summary>
	/// Listeners registered in OnRemove run when this object is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		EventDelegate.Execute(this.OnRemove);
	}

	public float durationTime = 2.5f;

	public float hideDurationTime = 0.3f;

	public List<EventDelegate> OnRemove = new List<EventDelegate>();

	public object data;

	public UISprite iconContainer;

	public UILabel countLabel;

	public UISprite bg;

	/// <summary>
	/// Time the banner stays fully visible between the fade-in and the fade-out.
	/// </summary>
	private float _duration = 1f;

	private float _targetPosY;

	private bool _isIdle = true;

	private Sequence _sequence;
}
