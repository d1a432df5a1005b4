/*
 * Monster health bar tip that fades out faster than the base tip and sets its slider each frame to
 * current health over maximum health.
 */
using UnityEngine;
using DG.Tweening;
using SolneZa;
using COW;
using Winter;

public class UITipHPBarItem : UITipTextItem
{
    private UISlider hpbarSlider;

    public UITipHPBarItem()
    {

    }

    public override void init()
    {
        base.init();
        this.hideDurationTime = 0.1f;
        UIItemReference uiIR = this.GetComponent<UIItemReference>();
        if (uiIR != null)
        {
            this.hpbarSlider = uiIR.GetItem<UISlider>("hpbarSlider");
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // The provider must implement the monster interface, or this cast throws.
        ITipInfoPorvider_MonsterBasic tipInfo = (ITipInfoPorvider_MonsterBasic)this.tipInfo;
        if(this.tipInfo != null)
        {
            this.hpbarSlider.value = (float)tipInfo.TipGetHealth() / (float)tipInfo.TipGetHealthMax();
        }
    }
}
