/*
 * In OnInit, looks up a UIScrollView and a UIGrid by name in the holder's UIItemReference and
 * stores them in public fields.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    public class UILobbyGameModeView: UIBaseView 
	{
        public UIScrollView ScrollViewGM;
        public UIGrid GridGM;



        protected override void OnInit (Transform holder)
		{
            var uiItemReference = holder.GetComponent<UIItemReference>();
            ScrollViewGM = uiItemReference.GetItem<UIScrollView>("ScrollViewGM");
            GridGM = uiItemReference.GetItem<UIGrid>("GridGM");
        }
    }
}
