/*
 * Furniture event tip that uses the base text tip behaviour unchanged.
 */
using UnityEngine;
using DG.Tweening;
using SolneZa;
using COW;
using Winter;

public class UITipFurnitureEvent : UITipTextItem
{
    public override void init()
    {
        base.init();
    }
}
