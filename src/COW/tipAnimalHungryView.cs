/*
 * Subclass of UIBaseView that overrides OnInit and declares no widget fields.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    public class tipAnimalHungryView: UIBaseView 
	{

        protected override void OnInit (Transform holder)
		{
            var uiItemReference = holder.GetComponent<UIItemReference>();
        }
    }
}
