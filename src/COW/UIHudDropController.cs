/*
 * Puts a drop-match button on the HUD. After a confirmation dialog, it returns the player to the
 * lobby, resets farm state and, in online games, logs out.
 */
using COW;
using SolneZa;
using TsiU;

namespace COW
{
    internal class UIHudDropController : UIBaseController
    {
        private UIHudDropView m_View;

        public UIHudDropController()
        {
        }
        public static SolneZa.ResourceID GetResourceID()
        {
            return ResourceIDDef.UIHUDDROP;
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();
            this.m_View = base.CreateView<UIHudDropView>();
            this.m_View.BtnDrop.SetVisible(GameFacade.GetGameConfig().EnableServerSelection);
            this.m_View.BtnDrop.onClick.Add(new EventDelegate(this.OnBtnDrop));

            // The button's object is set inactive right after its visibility and click handler are
            // configured, so it starts hidden.
            this.m_View.BtnDrop.gameObject.SetActive(false);
        }

        private void OnBtnDrop()
        {
            // The dialog text is looked up by localization key and takes no format arguments.
            DialogManager.ShowUIDialogConfirm(new UIDialogCallback(this.OnDropMatchUIDialogConfirm), TSingleton<LocManager>.instance.DoLoc("TXT_INGAME_DROP_CONFIRM_QUESTION", new object[0]));
        }

        /// <summary>
        /// Any result other than YES does nothing. The logout check is separate, so it runs after
        /// the lobby return and the farm reset.
        /// </summary>
        private void OnDropMatchUIDialogConfirm(EUIDialogResult InResult)
        {
            if (InResult == EUIDialogResult.UIDialogResult_YES)
            {
                // RETURN_TO_LOBBY is dispatched with a 0f float argument before the farm state is reset.
                // The order is kept as is.
                GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.RETURN_TO_LOBBY, new object[]
                {
                    0f
                });
                Winter.FarmManager.instance.ResetOnQuiteMatch();
            }
            if (InResult == EUIDialogResult.UIDialogResult_YES && GameFacade.IsOnlineGameFlag)
            {
                SolneZa.SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>().RequestLogout(UIModelLogin.ELogoutType.Manually, true);
            }
        }
    }
}
