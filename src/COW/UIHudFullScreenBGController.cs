/*
 * Full-screen background panel: it sets the general background texture. While it is open, it
 * raises a static flag and applies a low-pass filter to the background music.
 */
using UnityEngine;
using SolneZa;

namespace COW
{
    public class UIHudFullScreenBGController : UIBaseController
    {
        /// <summary>
        /// True between OnUIOpen and OnUIDestory, so other code can test whether a full-screen UI
        /// is up.
        /// </summary>
        public static bool IsFullScreenUIOn = false;

        private HudFullScreenBGView m_View;
        private Texture2D fullbg_general;

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UIHUDFULLSCREENBG;
        }

        public UIHudFullScreenBGController()
            : base()
        {
        }

        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_View = CreateView<HudFullScreenBGView>();
            fullbg_general = SolneZa.ResourceManager.instance.GetResource(ResourceIDDef.UI_FULLBG_GENERAL) as Texture2D;            
            m_View.bg.mainTexture = fullbg_general;
           
        }
        protected override void OnUIOpen()
        {
            IsFullScreenUIOn = true;
            base.OnUIOpen();

            SolneZa.AudioManager.instance.BGMLowPass(true);
        }

        protected override void OnUIDestory()
        {
            base.OnUIDestory();

            SolneZa.AudioManager.instance.BGMLowPass(false);

            IsFullScreenUIOn = false;
        }

        /// <summary>
        /// Resizes and repositions the inner window background. The defaults are width 1270 at x =
        /// -1.
        /// </summary>
        public void changeWindowBg(int sizeW=1270, int posX=-1)
        {
            m_View.windowBg.width = sizeW;
            m_View.windowBg.SetLocalPosX(posX);
        }
    }
}
