/*
 * During OnInit, binds a background UITexture, skip and logout buttons and a name label from the
 * holder's UIItemReference. Each is stored in a public field keyed by its own name.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    public class UILoginView: UIBaseView 
	{

        public UITexture bg_bg;
        public UIButton btnSkip;
        public UIButton btnLogout;
        public UILabel labelFbName;


        protected override void OnInit (Transform holder)
		{
            var uiItemReference = holder.GetComponent<UIItemReference>();
            bg_bg = uiItemReference.GetItem<UITexture>("bg_bg");
            btnSkip = uiItemReference.GetItem<UIButton>("btnSkip");
            btnLogout = uiItemReference.GetItem<UIButton>("btnLogout");
            labelFbName = uiItemReference.GetItem<UILabel>("labelFbName");
        }
    }
}
