/*
 * Internal view whose OnInit binds two labels and a cancel button by name from the holder's
 * UIItemReference into public fields.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    internal class UILobbyMatchmakingView: UIBaseView 
	{
        public UILabel LabelMatchmaking;
        public UILabel LabelInfo;
        public UIButton btnCancel;



        protected override void OnInit (Transform holder)
		{
            var uiItemReference = holder.GetComponent<UIItemReference>();
            LabelMatchmaking = uiItemReference.GetItem<UILabel>("LabelMatchmaking");
            LabelInfo = uiItemReference.GetItem<UILabel>("LabelInfo");
            // The key is the lowercase btnCancel, matching the field as declared.
            btnCancel = uiItemReference.GetItem<UIButton>("btnCancel");
        }
    }
}
