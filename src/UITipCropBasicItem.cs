/*
 * Crop tip that adds a level label to the base name tip. setLV writes the level number, and
 * setName resizes the background to the name with smaller padding than the base and without its
 * null checks.
 */
using UnityEngine;
using Winter;

public class UITipCropBasicItem : UITipTextItem
{

    public UILabel    labelLv;
    public GameObject lvGroup;

    public override void init()
    {
        base.init();
        SolneZa.UIItemReference uiIR = this.GetComponent<SolneZa.UIItemReference>();
        if (uiIR != null)
        {
            this.labelLv = uiIR.GetItem<UILabel>("labelLv");
            this.lvGroup = uiIR.GetItem<GameObject>("lvGroup");
        }
    }

    public void setLV(int lv)
    {
        this.labelLv.text = lv.ToString();
    }

    public override void setName(string txt)
    {
        this.labelName.text = txt;
        this.tipBg.width = labelName.width + 22;
    }
}
