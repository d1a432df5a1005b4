/*
 * Collects the widgets of a lobby screen made of several groups in a single pass: OnInit reads the
 * holder's UIItemReference once and assigns every public field by name and type. The debug group
 * has user and room ID inputs and buttons to enter a game. There are 3D model objects. The
 * character creator group has sex toggles, a nickname input, three UIColorChoosen pickers, a
 * UIClothChoosen with three cloth icons, and rotation and avatar buttons. A login panel has two
 * login buttons, and a language frame has two icon buttons.
 */
using SolneZa;
using UnityEngine;

namespace COW
{
    public class UILobbyDevHelperView: UIBaseView 
	{
        /// <summary>
        /// BtnToggleDebugGroup and DebugUIGroup are both fetched here, but nothing in this class
        /// wires the button to the group.
        /// </summary>
        public UIButton BtnToggleDebugGroup;
        /// <summary>
        /// group3DModel, modelContainer and itemModel are plain GameObjects, fetched with
        /// GetItem&lt;GameObject&gt; rather than a component type.
        /// </summary>
        public GameObject group3DModel;
        public GameObject modelContainer;
        public GameObject itemModel;
        public GameObject DebugUIGroup;
        public UIInput UserIDInput;
        public UILabel UserIDLabel;
        public UIInput RoomIDInput;
        public UILabel RoomIDLabel;
        public UIButton BtnEnterGameSG;
        public UIButton BtnEnterGameMG;
        public UIButton BtnShowDebugInfo;
        public GameObject CharacterCreaterGroup;
        public UILabel titleLabel;
        /// <summary>
        /// character3D is a UITexture; this class only stores it and never sets what it shows.
        /// </summary>
        public UITexture character3D;
        /// <summary>
        /// ToggleSexFemale and ToggleSexMale are two separate UIToggle fields, and this class gives
        /// them no group or starting state.
        /// </summary>
        public UIToggle ToggleSexFemale;
        public UIToggle ToggleSexMale;
        public UIInput nicknameIpt;
        public UIButton BtnRandomNickname;
        /// <summary>
        /// The three UIColorChoosen fields share one type and differ only by their keys
        /// skinColorChoosen, hairColorChoosen and eyeColorChoosen. Swapping two strings would bind
        /// the wrong picker without any type error.
        /// </summary>
        public UIColorChoosen skinColorChoosen;
        public UIColorChoosen hairColorChoosen;
        public UIColorChoosen eyeColorChoosen;
        public UIClothChoosen clothChoosen;
        /// <summary>
        /// clothIcon0 to clothIcon2 are separate fields numbered from zero, not an array.
        /// </summary>
        public UISprite clothIcon0;
        public UISprite clothIcon1;
        public UISprite clothIcon2;
        public UIButton BtnRandomAvatar;
        public UIButton BtnAvatarDone;
        public UIButton BtnRotationCW;
        public UIButton BtnRotationCCW;
        public GameObject blackbg;
        public GameObject loginPanel;
        public UIButton BtnGuestLogin;
        public UIButton BtnFacebookLogin;

        public UISprite selectLanguageFrame;
        public UIButton taiwanIcon;
        public UIButton indonesiaIcon;

        protected override void OnInit (Transform holder)
		{
            // One UIItemReference serves all the lookups below. Each call assigns only its own
            // field, so the order of the calls does not matter.
            var uiItemReference = holder.GetComponent<UIItemReference>();
            BtnToggleDebugGroup = uiItemReference.GetItem<UIButton>("BtnToggleDebugGroup");
            group3DModel = uiItemReference.GetItem<GameObject>("group3DModel");
            modelContainer = uiItemReference.GetItem<GameObject>("modelContainer");
            itemModel = uiItemReference.GetItem<GameObject>("itemModel");
            DebugUIGroup = uiItemReference.GetItem<GameObject>("DebugUIGroup");
            UserIDInput = uiItemReference.GetItem<UIInput>("UserIDInput");
            UserIDLabel = uiItemReference.GetItem<UILabel>("UserIDLabel");
            RoomIDInput = uiItemReference.GetItem<UIInput>("RoomIDInput");
            RoomIDLabel = uiItemReference.GetItem<UILabel>("RoomIDLabel");
            BtnEnterGameSG = uiItemReference.GetItem<UIButton>("BtnEnterGameSG");
            BtnEnterGameMG = uiItemReference.GetItem<UIButton>("BtnEnterGameMG");
            BtnShowDebugInfo = uiItemReference.GetItem<UIButton>("BtnShowDebugInfo");
            CharacterCreaterGroup = uiItemReference.GetItem<GameObject>("CharacterCreaterGroup");
            titleLabel = uiItemReference.GetItem<UILabel>("titleLabel");
            character3D = uiItemReference.GetItem<UITexture>("character3D");
            ToggleSexFemale = uiItemReference.GetItem<UIToggle>("ToggleSexFemale");
            ToggleSexMale = uiItemReference.GetItem<UIToggle>("ToggleSexMale");
            nicknameIpt = uiItemReference.GetItem<UIInput>("nicknameIpt");
            BtnRandomNickname = uiItemReference.GetItem<UIButton>("BtnRandomNickname");
            skinColorChoosen = uiItemReference.GetItem<UIColorChoosen>("skinColorChoosen");
            hairColorChoosen = uiItemReference.GetItem<UIColorChoosen>("hairColorChoosen");
            eyeColorChoosen = uiItemReference.GetItem<UIColorChoosen>("eyeColorChoosen");
            clothChoosen = uiItemReference.GetItem<UIClothChoosen>("clothChoosen");
            clothIcon0 = uiItemReference.GetItem<UISprite>("clothIcon0");
            clothIcon1 = uiItemReference.GetItem<UISprite>("clothIcon1");
            clothIcon2 = uiItemReference.GetItem<UISprite>("clothIcon2");
            BtnRandomAvatar = uiItemReference.GetItem<UIButton>("BtnRandomAvatar");
            BtnAvatarDone = uiItemReference.GetItem<UIButton>("BtnAvatarDone");
            BtnRotationCW = uiItemReference.GetItem<UIButton>("BtnRotationCW");
            BtnRotationCCW = uiItemReference.GetItem<UIButton>("BtnRotationCCW");
            blackbg = uiItemReference.GetItem<GameObject>("blackbg");
            loginPanel = uiItemReference.GetItem<GameObject>("loginPanel");
            BtnGuestLogin = uiItemReference.GetItem<UIButton>("BtnGuestLogin");
            BtnFacebookLogin = uiItemReference.GetItem<UIButton>("BtnFacebookLogin");


            // The language frame and its two icon buttons are looked up last, through the same
            // reference as the login widgets.
            selectLanguageFrame = uiItemReference.GetItem<UISprite>("selectLanguageFrame");
            taiwanIcon = uiItemReference.GetItem<UIButton>("taiwanIcon");
            indonesiaIcon = uiItemReference.GetItem<UIButton>("indonesiaIcon");
        }
    }
}
