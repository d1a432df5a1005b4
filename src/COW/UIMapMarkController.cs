/*
 * Creates a UIMapMarkView when the UI framework initialises this controller, and otherwise only
 * forwards lifecycle calls to UIBaseController. GetResourceID returns ResourceIDDef.UIMAPMARK, and
 * no events, buttons or data are wired here.
 */
using SolneZa;

namespace COW
{
    /// <summary>
    /// UI控制器
    /// </summary>
    internal class UIMapMarkController : UIBaseController
    {
        private UIMapMarkView m_View;
        //----------------------------------------------------------------------------
        // 静态函数提供
        //----------------------------------------------------------------------------
        public static ResourceID GetResourceID()
        {
            return (ResourceIDDef.UIMAPMARK);
        }

        //----------------------------------------------------------------------------
        // 基类接口
        //----------------------------------------------------------------------------
        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_View = CreateView<UIMapMarkView>();
        }

        protected override void OnUIDestory()
        {
            base.OnUIDestory();
        }

    }
}
