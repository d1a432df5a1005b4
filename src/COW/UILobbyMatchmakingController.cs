/*
 * Lobby matchmaking screen whose only behavior is a cancel button that tells LobbyManager to
 * switch back to the main lobby stage.
 */
using SolneZa;

namespace COW
{
    public class UILobbyMatchmakingController : UIBaseController
    {
        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UILOBBYMATCHMAKING;
        }

        //private
        private UILobbyMatchmakingView m_View;
        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_View = CreateView<UILobbyMatchmakingView>();

            EventDelegate.Add( m_View.btnCancel.onClick, OnBtnCancelClick );
        }

        /// <summary>
        /// Cancelling is done only through the stage change.
        /// </summary>
        private void OnBtnCancelClick()
        {
            LobbyManager.instance.RequestChangeStage(ELobbyStage.ELobbyStage_Main);
        }
    }
}
