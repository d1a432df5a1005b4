/*
 * Binds a settings screen. OnInit reads the holder's UIItemReference and assigns each field by a
 * key equal to its name: a LinkFacebook button with its label, a UIPopupList with a
 * CurrentLanguage label, four UIToggles, a UISlider and a BtTestTut button.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    public class UILobbySettingsView: UIBaseView 
	{

        public UIButton LinkFacebook;
        public UILabel LinkFacebookLabel;

        /// <summary>
        /// LocSelector and CurrentLanguage are separate fields, and this class does not copy the
        /// popup's value into the label.
        /// </summary>
        public UIPopupList LocSelector;
        public UILabel CurrentLanguage;

        public UIToggle ToggleScreenOriLandscape;
        /// <summary>
        /// ToggleRightAxisFollow and ToggleRightAxisRestrict are independent UIToggles here. Any
        /// link between them or to SliderRightAxisFollowDist lies outside this class.
        /// </summary>
        public UIToggle ToggleRightAxisFollow;
        public UIToggle ToggleRightAxisRestrict;
        public UIToggle ToggleHideAllUI;
        public UISlider SliderRightAxisFollowDist;
        public UIButton BtTestTut;


        protected override void OnInit (Transform holder)
		{
            var uiItemReference = holder.GetComponent<UIItemReference>();
            LinkFacebook = uiItemReference.GetItem<UIButton>("LinkFacebook");
            LinkFacebookLabel = uiItemReference.GetItem<UILabel>("LinkFacebookLabel");
            LocSelector = uiItemReference.GetItem<UIPopupList>("LocSelector");
            CurrentLanguage = uiItemReference.GetItem<UILabel>("CurrentLanguage");
            ToggleScreenOriLandscape = uiItemReference.GetItem<UIToggle>("ToggleScreenOriLandscape");
            ToggleRightAxisFollow = uiItemReference.GetItem<UIToggle>("ToggleRightAxisFollow");
            ToggleRightAxisRestrict = uiItemReference.GetItem<UIToggle>("ToggleRightAxisRestrict");
            ToggleHideAllUI = uiItemReference.GetItem<UIToggle>("ToggleHideAllUI");
            SliderRightAxisFollowDist = uiItemReference.GetItem<UISlider>("SliderRightAxisFollowDist");
            BtTestTut = uiItemReference.GetItem<UIButton>("BtTestTut");
        }
    }
}
