/*
 * Popup for a team invitation. At init it places a player slot into the view's placeholder. When
 * data is bound, it fills that slot and the labels from a description string and the inviting
 * account, and its Yes and No buttons go to OnYes and OnNo.
 */
using UnityEngine;
using SolneZa;

namespace COW
{
    public class UILobbyDialogTeamInviteController : UIPopupDialogController
    {
        private UIDialogTeamInviteView m_View;

        LobbyTeamPlayerUISlot	m_playerPortrait = null;
        
        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UILOBBY_TEAM_INVITE_DIALOG;
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_View = CreateView<UIDialogTeamInviteView>();
            m_playerPortrait =
                LobbyTeamPlayerUISlot.InstantiateItem(m_View.PlayerPortraitPlaceholder.gameObject, false, "TeamInvitePlayerSlot");
            EventDelegate.Add(m_View.btnYes.onClick, OnYes);
            EventDelegate.Add(m_View.btnNo.onClick, OnNo);
        }

        protected override void OnUIDestory()
        {
            base.OnUIDestory();
        }

        protected override void OnUIDynBindingData(params object[] InParams)
        {
            base.OnUIDynBindingData(InParams);
            // The slot is cleared before any checks, so short or missing data never leaves the
            // previous inviter shown.
            m_playerPortrait.SetupControl(null);
            // Expects InParams[0] as the description string and InParams[1] as an
            // HTTP_AccountInfo; fewer than two leaves only the cleared slot.
            if (InParams.Length < 2)
            {
                return;
            }			
			
            var desc = InParams[0] as string;
            // A missing or non-string description shows "N/A".
            m_View.LabelDesc.text = desc ?? "N/A";
            HTTP_AccountInfo profile = InParams[1] as HTTP_AccountInfo;
            if (profile == null || m_playerPortrait == null)
            {
                return;
            }
            m_playerPortrait.BindingData(profile, false, false);
            m_View.LabelPlayerName.text = profile.nickname;
            m_View.LabelPlatformName.text = profile.nickname;
        }
    }
}
