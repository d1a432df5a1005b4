/*
 * Internal view whose OnInit binds a UIWidget keyed NavBar and a UITexture keyed Bg from the
 * holder's UIItemReference.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    internal class UILobbyNavView: UIBaseView 
	{
        public UIWidget NavBar;
        public UITexture Bg;



        protected override void OnInit (Transform holder)
		{
            var uiItemReference = holder.GetComponent<UIItemReference>();
            NavBar = uiItemReference.GetItem<UIWidget>("NavBar");
            Bg = uiItemReference.GetItem<UITexture>("Bg");
        }
    }
}
