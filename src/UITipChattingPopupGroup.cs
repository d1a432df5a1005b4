/*
 * Shows chat lines as a stack of popups above a tip anchor. addText shifts every busy popup by
 * INST_SPACING, then reuses the first idle popup or clones the template into the same parent. It
 * resets that popup to a fixed start position and calls show(3) before filling it. Popups are only
 * ever added to the pool, so it grows only when no idle popup is left. init must run first, so the
 * template is both pooled and available for cloning.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolneZa;
using TsiU;
using COW;

public class UITipChattingPopupGroup : UITipTextItem
{
    public Winter.ITipInfoProvider_GSTalk owner;

    public UIChattingPopup chattingPopup;
    private Vector3 _originalPos;
    private List<UIChattingPopup> chattingPopupInsts = new List<UIChattingPopup>();
    private static float INST_SPACING = -75;

    public override void init()
    {
        UIItemReference uiIR = this.GetComponent<UIItemReference>();
        if (uiIR != null)
        {
            this.chattingPopup = uiIR.GetItem<UIChattingPopup>("chattingPopup");
            this.chattingPopup.init();
            this.chattingPopupInsts.Add(this.chattingPopup);
        }
        // This is the fixed start position for a new line; every reused or cloned popup is reset
        // to it.
        this._originalPos = new Vector3(0, 153, 0);
    }

    public override void refreshPos()
    {
        if(tipInfo != null)
        {
            Vector3 pos = tipInfo.GetScreenSpacePosition(tipType);
            pos.x *= 1280f / Screen.width;
            pos.y *= 720f / Screen.height;
            this.transform.localPosition = pos;
        }
    }

    public void addText(string txt)
    {
        UIChattingPopup inst = null;
        for (int i = 0; i < this.chattingPopupInsts.Count; ++i)
        {
            inst = this.chattingPopupInsts[i];
            if(!inst.isIdle)
            {
                inst.MoveUp(INST_SPACING);
            }
        }
        //拿取idle的inst即将下一句话
        inst = getIdleChattingPopupInst();
        inst.show(3);
        // Text of the form state#id#text is parsed. With state 0, the background id and the text
        // are applied. With state 1, only the background is set to -1 and the text is left as it
        // was. Other states change nothing. Any other number of '#'-separated parts is shown
        // verbatim.
        string[] strings = txt.Split('#');
        if(strings.Length == 3)
        {
            int state = StringConverter.ToInt(strings[0], 0);
            int id = StringConverter.ToInt(strings[1], 0);
            switch (state)
            {
                case 0:
                    inst.setBg(id);
                    string text = strings[2];
                    try
                    {
                        inst.setText(text);
                    }
                    catch (Exception e)
                    {
                        BSLog.GeneralLog("[{0}]", txt);
                        BSLog.GeneralError(e.StackTrace);
                    }
                    break;
                case 1:
                    inst.setBg(-1);
                    break;
            }
        }
        else
        {
            inst.setText(txt);
        }
    }

    /// <summary>
    /// Unlike the base, no fade sequence is built here; the group just becomes enabled and stores
    /// alwaysShow.
    /// </summary>
    public override void show(bool always = true, float delayTime = 0)
    {
        this.enabled = true;
        this.alwaysShow = always;
    }

    private UIChattingPopup getIdleChattingPopupInst()
    {
        UIChattingPopup retInst = null;
        bool foundInst = false;
        for (int i = 0; i < this.chattingPopupInsts.Count; ++i)
        {
            retInst = this.chattingPopupInsts[i];
            if(retInst.isIdle)
            {
                foundInst = true;
                retInst.transform.localPosition = this._originalPos;
                break;
            }
        }
        if(!foundInst)
        {
            retInst = UnityEngine.Object.Instantiate<UIChattingPopup>(this.chattingPopup, this.chattingPopup.parent.transform);
            retInst.transform.localPosition = this._originalPos;
            retInst.init();
            this.chattingPopupInsts.Add(retInst);
        }
        return retInst;
    }
}
