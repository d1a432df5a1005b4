/*
 * Floating health change number. setValue flips the sign of its argument. A positive input shows
 * as a red negative number that hops sideways and down. A negative input shows in green with "+"
 * and drifts slightly up. Each call kills the previous tween, so motions do not stack.
 */
using System;
using UnityEngine;
using DG.Tweening;
using SolneZa;
using COW;
using Winter;

public class UITipHPLoseItem : UITipTextItem
{
    private static Color COLOR_REDUCE_COL = new Color(1f, 0, 0f);
    private static Color COLOR_INCREASE_COL = new Color(0.01f, 0.81f, 0.11f);
    private Sequence _labelSequence;
    private Vector3 _originalPos;

    public override void init()
    {
        base.init();
        durationTime = 0.65f;
        // The label's start position is captured once, and every motion target is offset from it.
        _originalPos = this.labelName.transform.localPosition;
    }

    public void setValue(int val)
    {
        val = -val;
        if(labelName != null)
        {
            if(val > 0)
            {
                labelName.text = "+" + val.ToString();
                labelName.color = COLOR_INCREASE_COL;
            }
            else
            {
                labelName.text = val.ToString();
                labelName.color = COLOR_REDUCE_COL;
            }
        }
        if(_labelSequence != null)
        {
            this._labelSequence.Kill();
        }
        _labelSequence = DOTween.Sequence();
        float hDistance = UnityEngine.Random.Range(30f, 70f);
        if(UnityEngine.Random.Range(0f, 1f) > 0.5f)
        {
            hDistance = -hDistance;
        }
        Debug.Log("SHOW HP LOSE TIP:" + labelName.text + "//" + alwaysShow + "//" + durationTime + "//");
        if (val > 0)
        {
            Vector3 toPos = _originalPos + new Vector3(UnityEngine.Random.Range(0f, 10f) - 5, 15, 0);
            _labelSequence.Join(labelName.transform.DOLocalMove(toPos, durationTime));
        }
        else
        {
            Vector3 toPos = _originalPos + new Vector3(hDistance, UnityEngine.Random.Range(-10, -50), 0);
            float jumpHeight = UnityEngine.Random.Range(8, 20);
            // The hop count grows with horizontal distance: 50 gives floor(3.33) = 3, capped at 4,
            // so the 30 to 70 range yields 2 to 4 hops.
            int jumpTimes = Mathf.Min(4, Mathf.FloorToInt(Mathf.Abs(hDistance / 15)));
            _labelSequence.Join(labelName.transform.DOLocalJump(toPos, jumpHeight, jumpTimes, durationTime));
        }
    }
}
