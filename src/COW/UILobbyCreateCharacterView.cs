/*
 * In OnInit, looks up two UIInput fields with their labels, a create button and a title label in
 * the holder's UIItemReference, and keeps them in public fields for other code to read.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    public class UILobbyCreateCharacterView: UIBaseView 
	{

        public UIInput UsernameInput;
        public UILabel UsernameLabel;
        public UIInput PasswordInput;
        public UILabel PasswordLabel;
        public UIButton BtnCreate;
        public UILabel titleLabel;



        protected override void OnInit (Transform holder)
		{
            // Every lookup below goes through this one reference, so the widgets can be found only
            // if the holder carries a UIItemReference component.
            var uiItemReference = holder.GetComponent<UIItemReference>();
            UsernameInput = uiItemReference.GetItem<UIInput>("UsernameInput");
            UsernameLabel = uiItemReference.GetItem<UILabel>("UsernameLabel");
            PasswordInput = uiItemReference.GetItem<UIInput>("PasswordInput");
            PasswordLabel = uiItemReference.GetItem<UILabel>("PasswordLabel");
            BtnCreate = uiItemReference.GetItem<UIButton>("BtnCreate");
            titleLabel = uiItemReference.GetItem<UILabel>("titleLabel");
        }
    }
}
