/*
 * Internal view whose OnInit binds a single UISprite, keyed SpriteConnectStatus, from the holder's
 * UIItemReference.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    internal class UITopMessageBarView : UIBaseView 
	{

        public UISprite SpriteConnectStatus;

        protected override void OnInit (Transform holder)
		{
            var uiItemReference = holder.GetComponent<UIItemReference>();
            SpriteConnectStatus = uiItemReference.GetItem<UISprite>("SpriteConnectStatus");
        }
    }
}
