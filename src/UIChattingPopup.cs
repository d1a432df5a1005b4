/*
 * Chat bubble that fades in, stays for a given time, fades out and hides itself, with text wrapped
 * in @ signs highlighted by a TextFx letter animation. init wires the parts from UIItemReference
 * and leaves the popup inactive. Callers then use setText, optionally setBg, and show, and may
 * call MoveUp while it plays. isIdle is false from show until hide, and destroying the popup runs
 * the OnRemove listeners.
 */
using System.Collections.Generic;
using DG.Tweening;
using SolneZa;
using TextFx;
using UnityEngine;

public class UIChattingPopup : UIWidget
{
    public GameObject bg_00_group;
    public GameObject bg_01_group;

    public UISprite Bg_00;
    public UISprite Bg_01;
    public TextFxNGUI LabelChattingTxt;
    public UIWidget bgs;

    private UISprite _currentBg;
    private float _targetPosY;
    private Sequence _sequence;
    public List<EventDelegate> OnRemove = new List<EventDelegate>();
    private bool _isIdle = true;

    private float _duration = 1f;

	public virtual void init()
    {
        UIItemReference uiItemRef = base.GetComponent<UIItemReference>();
        if (uiItemRef != null)
        {
            this.bgs = uiItemRef.GetItem<UIWidget>("bgs");
            this.Bg_00 = uiItemRef.GetItem<UISprite>("Bg_00");
			this.bg_00_group = uiItemRef.GetItem<GameObject>("bg_00_group");
			this.Bg_01 = uiItemRef.GetItem<UISprite>("Bg_01");
			this.bg_01_group = uiItemRef.GetItem<GameObject>("bg_01_group");
            this.LabelChattingTxt = uiItemRef.GetItem<TextFxNGUI>("LabelChattingTxt");
        }
        this.gameObject.SetActive(false);
    }

    private static int FONT_SIZE_GENERAL = 28;
    private static int FONT_SIZE_LOUD = 36;

    /// <summary>
    /// -1 means no replay is pending. setText sets 10, and OnUpdate counts down and replays the
    /// animation on the tenth update after that, then returns to -1.
    /// </summary>
    private int _txtChanged = -1;
    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (_txtChanged > 0)
        {
            _txtChanged--;
        }
        if (_txtChanged == 0)
        {
            _txtChanged = -1;
            LabelChattingTxt.AnimationManager.PlayAnimation(0f);
        }
    }

    void OnDestroy()
    {
        EventDelegate.Execute(OnRemove);
    }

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

    public void show(float duration)
    {
        // The current y becomes the base that MoveUp offsets from.
        _targetPosY = transform.localPosition.y;
        _duration = duration;
        bgs.alpha = 0f;
        this.gameObject.SetActive(true);

        this.isIdle = false;
        // Kill(false) stops an earlier fade without completing it, so that fade's hide callback
        // does not fire before the new sequence starts.
        if (_sequence != null)
        {
            _sequence.Kill(false);
        }
        _sequence = DOTween.Sequence();
        // Fade in over 0.3s, hold for _duration, fade out over 0.3s, then hide; with duration 2
        // the bubble hides about 2.6s after show.
        _sequence.Append(DOTween.To(() => bgs.alpha, x => bgs.alpha = x, 1f, 0.3f));
        _sequence.Append(DOTween.To(() => bgs.alpha, x => bgs.alpha = x, 0f, 0.3f).SetDelay(this._duration).OnComplete(OnShowComplete));
    }

    public void hide()
    {
        bgs.alpha = 0f;
        this.gameObject.SetActive(false);
        this.isIdle = true;
    }

    public void MoveUp(float offsetY)
    {
        // A positive offset lowers the local y, and x and z are set to 0. The move is appended
        // after the steps already in the sequence, so show must run first, since _sequence starts
        // null.
        _targetPosY -= offsetY;
        _sequence.Append(DOTween.To(() => transform.localPosition, x => transform.localPosition = x, new Vector3(0, _targetPosY, 0), 0.3f));
    }

    private void OnShowComplete()
    {
        hide();
    }

    public void setText(string txt)
    {
        // After the split, even-index parts are plain and odd-index parts are highlighted, and the
        // joined text drops the @ signs. For example, "hi @you@ ok" gives string positions 3, 4
        // and 5 to animate.
        string[] arrTxt=txt.Split(new string[]{"@"},System.StringSplitOptions.None);
        LabelChattingTxt.SetText(string.Join("", arrTxt));
        // Both backgrounds take the label width plus 30; only Bg_00 also takes the label height
        // plus 30.
        Bg_00.width = LabelChattingTxt.width+30;
        Bg_01.width = LabelChattingTxt.width + 30;
        Bg_00.height = LabelChattingTxt.height + 30;
        // Only animation 0's letter list is rewritten, so the TextFx setup must have an animation
        // at index 0.
        LetterAnimation highlightAnimtaion = LabelChattingTxt.AnimationManager.GetAnimation(0);
        LetterAction action = highlightAnimtaion.GetAction(0);
        highlightAnimtaion.m_letters_to_animate.Clear();
        int curCount=0;
        for (int i = 0; i < arrTxt.Length; i++)
        {
            if (i % 2 == 0)
            {
                curCount += arrTxt[i].Length;
            }
            else
            {
                for (int j = 0; j < arrTxt[i].Length; j++)
                {
                    highlightAnimtaion.m_letters_to_animate.Add(curCount);
                    curCount++;
                }
            }
        }
        // Animation data is rebuilt after the letter list changes, played at once, and played
        // again through the delayed replay.
        LabelChattingTxt.AnimationManager.PrepareAnimationData(ANIMATION_DATA_TYPE.ALL);
        LabelChattingTxt.AnimationManager.ResetAnimation();
        _txtChanged = 10;
        LabelChattingTxt.AnimationManager.PlayAnimation(0f);
    }

    /// <summary>
    /// -1 hides both background groups, 0 or 1 shows only that group, and any other value leaves
    /// them as they were.
    /// </summary>
    public void setBg(int bgIdx=-1)
    {
        switch(bgIdx)
        {
            case -1:
                bg_00_group.SetActive(false);
                bg_01_group.SetActive(false);
                break;
            case 0:
                bg_00_group.SetActive(true);
                bg_01_group.SetActive(false);
                break;
            case 1:
                bg_00_group.SetActive(false);
                bg_01_group.SetActive(true);
                break;
        }
    }

}
