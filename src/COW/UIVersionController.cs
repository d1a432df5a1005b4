/*
 * Shows a version text on its view, read from the ResHotUpdater singleton each time the screen is
 * shown.
 */
using SolneZa;
using TsiU;

namespace COW
{
    /// <summary>
    /// Shows the game's version on the front-end screens.
    /// </summary>
    internal class UIVersionController : UIBaseController
    {
        private UIVersionView m_View;

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIVERSION;
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_View = CreateView<UIVersionView>();
        }

        protected override bool OnUIShow()
        {
            // The version is read on every show, not once at init, so the label follows the
            // updater's current value.
            m_View.VersionInfo.text = TSingleton<ResHotUpdater>.instance.Version;
            return base.OnUIShow();
        }
    }
}
