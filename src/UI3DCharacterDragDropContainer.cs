/*
 * Drop container that shows its hint sprite and label only between a drag entering and leaving it.
 * Start hides both, and each override runs the base behavior before toggling them.
 */
using UnityEngine;

public class UI3DCharacterDragDropContainer : UIBaseDragDropContainer 
{
    public UISprite dropAbleHint;
    public UILabel dropHintLabe;
    void Start ()
    {
        dropAbleHint.enabled = false;
        dropHintLabe.enabled = false;
    }

    public override void dragIn(GameObject target = null)
    {
        base.dragIn(target);
        dropAbleHint.enabled = true;
        dropHintLabe.enabled = true;
    }

    public override void dragOut(GameObject target = null)
    {
        base.dragOut(target);
        dropAbleHint.enabled = false;
        dropHintLabe.enabled = false;
    }
}
