/*
 * Runs an announcement panel that pages through messages read by index from the farm manager.
 * showText sets the starting page from the last-read value and slides the panel in. The previous
 * and next buttons move within 0 to count-1. Close slides the panel out once and then dispatches
 * the close-announcement event.
 */
using UnityEngine;
using SolneZa;
using Winter;
using DG.Tweening;


namespace COW
{
public class UIHudAnnouncementController : UIBaseController
{
    private HudAnnouncementView m_View;
    bool _closed;
    int _msgCount;
    int _currentIdx;

    public static ResourceID GetResourceID()
    {
        return ResourceIDDef.UIHUD_ANNOUNCEMENT;
    }

    protected override void OnUIInit()
    {
        base.OnUIInit();
        m_View = CreateView<HudAnnouncementView>();
        EventDelegate.Add(m_View.BtnClose.onClick, OnCloseClick);
        EventDelegate.Add(m_View.BtnPrev.onClick, OnPrevClick);
        EventDelegate.Add(m_View.BtnNext.onClick, OnNextClick);
    }

    protected override void OnUIOpen()
    {
        base.OnUIOpen();
        _closed = false;
    }
        
    protected override void OnUIDestory()
    {
        base.OnUIDestory();
        _closed = true;
    }
        
	public void showText(int lastRead, int msgCount)
	{
        // lastRead is one-based: a lastRead of 3 opens index 2, shown as (3/N); zero or a negative
        // value starts at the first message.
        if (lastRead > 0)
        {
            _currentIdx = lastRead-1;
        }
        else
        {
            _currentIdx = 0;
        }
        _msgCount = msgCount;
        // show
        m_View.tutrialInfoGroup.transform.DOLocalMoveY (1100, 0, false);
        m_View.tutrialInfoGroup.transform.DOLocalMoveY (550, 1.2f, false).SetEase (Ease.OutElastic, 1);
        showCurrentMsg();
    }


    void OnPrevClick()
    {
        if (_currentIdx > 0)
        {
            _currentIdx -= 1;
            showCurrentMsg();
        }
    }

    void OnNextClick()
    {
        if (_currentIdx < _msgCount-1)
        {
            _currentIdx += 1;
            showCurrentMsg();
        }
    }

    void showCurrentMsg()
    {
        var msg = FarmManager.instance.ReadAnnouncement(_currentIdx);
        // A null message leaves the previous page's text on screen.
        if (msg == null)
        {
            return;
        }
        m_View.titleLabel.text = "(" + (_currentIdx + 1).ToString() + "/" + _msgCount.ToString() + ")" + msg.title;
        m_View.infoLabel.text = msg.content;
    }

    void OnCloseClick()
    {
        // _closed stops the slide-out from starting twice; OnUIOpen resets it.
        if (!_closed)
        {
            _closed = true;
            m_View.tutrialInfoGroup.transform.DOLocalMoveY (1300, 1f, false).OnComplete (onCloseTweenComplete);
        }
    }

    void onCloseTweenComplete()
    {
        GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.UI_CLOSE_ANNOUNCEMENT);
    }

}

}
