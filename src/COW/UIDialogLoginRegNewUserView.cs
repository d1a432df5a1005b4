/*
 * Looks up a new-user registration dialog's widgets from the holder's UIItemReference. These are a
 * background tween, a textured panel, labels, a nickname input with its inner label, and
 * random-name, OK and cancel buttons.
 */
using UnityEngine;

namespace COW
{
	public class UIDialogLoginRegNewUserView : SolneZa.UIBaseView
	{
		/// <summary>
		/// BgTweenAlpha is typed and fetched as a TweenScale, so the stored component is a scale
		/// tween.
		/// </summary>
		public TweenScale BgTweenAlpha;
		public UITexture DialogPanel;
		public UILabel Title;
		public UILabel LabelUserName;
		public UIInput inputNickName;
		public UILabel LabelInnerUserName;
		public UIButton btnRandomName;
		public UIButton btnOK;
		public UIButton btnCancel;

		public UIDialogLoginRegNewUserView ()
		{
		}
		protected override void OnInit(Transform holder)
		{
			var itemReference = holder.GetComponent<SolneZa.UIItemReference>();
		BgTweenAlpha = itemReference.GetItem<TweenScale>( "BgTweenAlpha");
		DialogPanel = itemReference.GetItem<UITexture>( "DialogPanel");
		Title = itemReference.GetItem<UILabel>( "Title");
		LabelUserName = itemReference.GetItem<UILabel>( "LabelUserName");
		inputNickName = itemReference.GetItem<UIInput>( "inputNickName");
		LabelInnerUserName = itemReference.GetItem<UILabel>( "LabelInnerUserName");
		btnRandomName = itemReference.GetItem<UIButton>( "btnRandomName");
		btnOK = itemReference.GetItem<UIButton>( "btnOK");
		btnCancel = itemReference.GetItem<UIButton>( "btnCancel");
		}
	}
}
