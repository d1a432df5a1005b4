/*
 * Shows a popup that fades a message in, holds it, fades it out and then hides itself. The binding
 * parameters are the text and an optional display time in seconds. With the default of 2, the
 * whole cycle takes 0.15 + 2 + 0.15 = 2.3 s.
 */
using UnityEngine;
using SolneZa;
using DG.Tweening;

namespace COW
{
public class UIPopupTimedMessageController : UIPopupDialogController
{
    UITimedMessageView m_View;

    Tweener m_ShowTween;
    Tweener m_HideTween;

    public static ResourceID GetResourceID()
    {
        return ResourceIDDef.UIDIALOG_TIMED_MESSAGE;
    }

    protected override void OnUIInit()
    {
        base.OnUIInit();
        m_View = CreateView<UITimedMessageView>();
    }

    protected override void OnUIDynBindingData(params object[] InParams)
    {
        if (InParams.Length == 0)
            return;

        string StrDesc = InParams[0] as string;
        if (StrDesc != null)
            m_View.LabelDesc.text = StrDesc;
        else
            m_View.LabelDesc.text = string.Empty;

        // The second parameter is unboxed with a cast, so it must be passed as a float; an int
        // throws InvalidCastException.
        float time = (InParams.Length == 1) ? 2f : (float)InParams[1];

        m_View.Content.alpha = 0;

        // Killing both tweens lets a new message restart the cycle. Because the hide tween is
        // stored when the show callback creates it, it can be stopped here too.
        if (m_ShowTween != null)
        {
            m_ShowTween.Kill();
        }
        if (m_HideTween != null)
        {
            m_HideTween.Kill();
        }

        m_ShowTween = DOTween.To(() => m_View.Content.alpha, x => m_View.Content.alpha = x, 1, 0.15f).OnComplete(() =>
        {
            m_ShowTween = null;
            m_HideTween = DOTween.To(() => m_View.Content.alpha, x => m_View.Content.alpha = x, 0, 0.15f).SetDelay(time).OnComplete(() =>
            {
                Hide();
                m_HideTween = null;
            });
        });
    }
}

}
