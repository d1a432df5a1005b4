/*
 * A slot button that shows an item's icon, its level as "Lv.N" and its count as "xN", keeps the
 * level and count as bytes for callers to read back, and runs its OnSelected listeners on click.
 * Init clears both labels, hides the slot and hooks the click handler, so it must run before
 * setDat fills the slot.
 */
using System.Collections.Generic;
using SolneZa;

public class SplitItemSlotBtn: UnityEngine.MonoBehaviour{


    public UISprite                 iconSplitItem;
    public UILabel                  splitAmountLabel;
    public UILabel                  splitLevelName;
    public UIButton                 splitItemSlotBtn;
    public int                      index=-1;

    public List<EventDelegate>      OnSelected = new List<EventDelegate>();

    private byte                    _level;
    private byte                    _amount;

    public void Init()
    {
        splitAmountLabel.text = string.Empty;
        splitLevelName.text = string.Empty;
        this.SetVisible(false);
        EventDelegate.Add(splitItemSlotBtn.onClick, OnSplitItemSlotBtnClick);
    }

    public void setDat(byte level, byte count, string iconName)
    {
        _level = level;
        _amount = count;
        iconSplitItem.spriteName = iconName;
        splitLevelName.text = "Lv."+ _level;
        splitAmountLabel.text = "x" + _amount;
    }

    public byte getAmount()
    {
        return _amount;
    }

    public byte getLevel()
    {
        return _level;
    }

    private void OnSplitItemSlotBtnClick()
    {
        EventDelegate.Execute(OnSelected);
    }
}
