/*
 * Tip showing a sprite icon and a child animation. setIcon finds the first child UISprite on first
 * use and hides it when the sprite name is empty. startAnim plays the Animation's default clip.
 */
using UnityEngine;
using DG.Tweening;
using SolneZa;
using COW;
using Winter;

public class UITipIconItem : UITipTextItem
{
    private UISprite tipIcon;

    public UITipIconItem()
    {

    }

    public void setIcon(string atlasId)
    {
        if (this.tipIcon == null)
        {
            this.tipIcon = base.GetComponentInChildren<UISprite>();
        }
        if (this.tipIcon != null)
        {
            this.tipIcon.enabled = atlasId != string.Empty;
            this.tipIcon.spriteName = atlasId;
        }
    }

    public void startAnim()
    {
        Animation animation = base.GetComponentInChildren<Animation>();
        if(animation != null)
        {
            animation.Play(animation.clip.name);
        }
    }
}
