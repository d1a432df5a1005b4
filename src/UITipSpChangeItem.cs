/*
 * Sp change tip: setValue writes a signed number into the name label, adding "+" only for positive
 * values, so zero shows as "0".
 */
using UnityEngine;
using DG.Tweening;
using SolneZa;
using COW;
using Winter;

public class UITipSpChangeItem : UITipTextItem
{
    public override void init()
    {
        base.init();
    }

    public void setValue(int changeCount)
    {
        if(labelName != null)
        {
            if(changeCount > 0)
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
