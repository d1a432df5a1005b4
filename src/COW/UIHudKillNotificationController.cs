using SolneZa;

namespace COW
{
    /// <summary>
    /// The kill notification HUD, preloaded with the in-game screens.
    /// </summary>
    internal class UIHudKillNotificationController : UIBaseController
    {
        private UIHudKillNotificationView m_View;

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIHUDKILLNOTIFICATION;
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_View = CreateView<UIHudKillNotificationView>();
        }
    }
}
