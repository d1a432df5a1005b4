/*
 * Resolves a set of buttons and sprites from the holder's UIItemReference. These are visitor and
 * login buttons each with a sprite, two background sprites, skip, start and logout buttons, and a
 * name label.
 */
using UnityEngine;

namespace COW
{
	public class UIFullInventoryView : SolneZa.UIBaseView
	{
		public UIButton btnVisitor;
		public UISprite sprVisitor;
		public UIButton btnLogin;
		public UISprite sprLogin;
		public UISprite bg_light;
		public UISprite bg_bg;
		public UIButton btnSkip;
		public UIButton btnStart;
		public UIButton btnLogout;
		public UILabel labelFbName;

		public UIFullInventoryView ()
		{
		}

		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
		// Each button's sprite, sprVisitor and sprLogin, is fetched under its own key, so each
		// button and its sprite are distinct entries on the reference.
		btnVisitor = itemReference.GetItem<UIButton>( "btnVisitor");
		sprVisitor = itemReference.GetItem<UISprite>( "sprVisitor");
		btnLogin = itemReference.GetItem<UIButton>( "btnLogin");
		sprLogin = itemReference.GetItem<UISprite>( "sprLogin");
		bg_light = itemReference.GetItem<UISprite>( "bg_light");
		bg_bg = itemReference.GetItem<UISprite>( "bg_bg");
		btnSkip = itemReference.GetItem<UIButton>( "btnSkip");
		btnStart = itemReference.GetItem<UIButton>( "btnStart");
		btnLogout = itemReference.GetItem<UIButton>( "btnLogout");
		labelFbName = itemReference.GetItem<UILabel>( "labelFbName");
		}
	}
}
