/*
 * Money change tip with separate gain and loss icons, both hidden after init. setMoney shows the
 * gain icon and a "+" prefix only for positive amounts, so zero shows the loss icon.
 */
using UnityEngine;
using DG.Tweening;
using SolneZa;
using COW;
using Winter;

public class UITipMoneyChangeItem : UITipTextItem
{
    private UISprite iconGot;
    private UISprite iconLose;

    public override void init()
    {
        base.init();
        UIItemReference uiIR = this.GetComponent<UIItemReference>();
        if (uiIR != null)
        {
            this.iconGot = uiIR.GetItem<UISprite>("iconGot");
            this.iconLose = uiIR.GetItem<UISprite>("iconLose");
            this.iconGot.SetVisible(false);
            this.iconLose.SetVisible(false);
        }
    }

    public void setMoney(int changeCount)
    {
        if(labelName != null)
        {
            // Uses the icons found in init, so init must have run on an object with an item
            // reference.
            this.iconGot.SetVisible(changeCount > 0);
            this.iconLose.SetVisible(changeCount <= 0);
            if (changeCount > 0)
            {
                labelName.text = "+" + changeCount.ToString();
            }
            else
            {
                labelName.text = changeCount.ToString();
            }
        }
    }
}
