using System.Collections.Generic;
using UnityEngine;
using TsiU;

// UI Manager
// 單例物件
namespace SolneZa
{
    class UIManager : TSingleton<UIManager>
    {
        public UIManager()
        {
            // New controllers are registered into whichever group is current. Until a caller
            // changes this they all go to the pre-in-game group.
            CurrentOpeningUIGroup = EUIGroup.UIGroup_PreInGame;
            // There is one set per group, indexed by the enum value. The list has to hold
            // UIGroup_MAX entries before any index is used.
            for (int iIdx = 0; iIdx < (int)EUIGroup.UIGroup_MAX; iIdx++)
            {
                m_listControllers.Add(new HashSet<UIBaseController>());
            }
        }

        #region Get/Set
        public EUIGroup CurrentOpeningUIGroup { get; set; }
        #endregion

        #region Public 方法
        /// <summary>
        /// 將指定的 UI 物件控制器註冊至當下 UI 繪製群組（<see cref="CurrentOpeningUIGroup"/>）成員清單中
        /// </summary>
        /// <param name="InController">欲註冊的 UI 物件控制器</param>
        public void RegisterController(UIBaseController InController)
        {
            // A controller that is already registered in any group is skipped, so a
            // duplicate keeps its original UIGroup.
            if (IsValidUIGroup(CurrentOpeningUIGroup)
                && !(IsValidUIGroup(InController.UIGroup) && m_listControllers[(int)InController.UIGroup].Contains(InController))
                && m_listControllers[(int)CurrentOpeningUIGroup].Add(InController))
            {// 尚未在成員清單中，則將之登錄
                InController.UIGroup = CurrentOpeningUIGroup;
            }
        }

        /// <summary>
        /// 將指定的 UI 物件控制器從所屬的 UI 繪製群組成員清單中註銷
        /// </summary>
        /// <param name="InController">欲註銷的 UI 物件控制器</param>
        /// <returns>註銷是否成功</returns>
        public bool UnregisterController(UIBaseController InController)
        {
            // The group stored on the controller decides which set it is removed from. If that
            // field was changed after registering, Remove finds nothing and returns false.
            if (IsValidUIGroup(InController.UIGroup))
            {// 指定的 UIGroup 合法，則從對應的成員清單中移除指定的 UI 物件控制器
                return m_listControllers[(int)InController.UIGroup].Remove(InController);
            }

            return false;
        }

        /// <summary>
        /// 將所有註冊的 UI 物件控制器註銷
        /// </summary>
        public void UnregisterAllControllers()
        {
            for (int iIdx = 0; iIdx < (int)EUIGroup.UIGroup_MAX; iIdx++)
            {
                m_listControllers[iIdx].Clear();
            } // of for (int iIdx = 0; iIdx < (int)EUIGroup.UIGroup_MAX; iIdx++)
        }

        /// <summary>
        /// 設定當前觸控系統繪製的 UI 群組
        /// </summary>
        /// <param name="InActiveGroup">當前觸控系統繪製的 UI 群組</param>
        /// <param name="InSwitchVisibility">是否要切換至新的 UI 繪製群組</param>
        public void SetActiveGroup(EUIGroup InActiveGroup, bool InSwitchVisibility = true)
        {
            // Returning early also keeps the previous group unchanged, so SetPreviousActiveGroup
            // still toggles between the last two distinct groups.
            if (m_eCurActiveGroup == InActiveGroup)
            {// 無變化，則略過
                return;
            }

            // This is recorded even when the current group is UnKnow. After the first call, going
            // back to the previous group selects UnKnow, and no panels are shown.
            m_ePreviousActiveGroup = m_eCurActiveGroup;

            if (InSwitchVisibility && IsValidUIGroup(m_eCurActiveGroup))
            {// 切換 UI 群組可視性，並且合法的當前 UI 群組，則隱藏當前所有 UI 物件
                foreach (UIBaseController elememt in m_listControllers[(int)m_eCurActiveGroup])
                {
                    // The active state must be stored before the object is deactivated, so that it
                    // can be restored when the group is shown again.
                    elememt.UpdateStoredActiveState();
                    elememt.gameObject.SetActive(false);
                }
            }

            // The group becomes active even if it is invalid. In that case nothing is shown.
            m_eCurActiveGroup = InActiveGroup;

            if (InSwitchVisibility && IsValidUIGroup(InActiveGroup))
            {// 切換 UI 可見性，並且合法的當前 UI 群組，顯示指定的 UI 群組中所有的 UI 物件
                foreach (UIBaseController element in m_listControllers[(int)InActiveGroup])
                {
                    // Only controllers that were active when last hidden are reactivated. Panels
                    // that were already closed stay closed.
                    if (element != null && element.StoredActiveState)
                    {
                        element.gameObject.SetActive(true);
                    }
                }
            }
        }

        public void SetPreviousActiveGroup(bool InSwitchVisibility = true)
        {
            // Switching back sets the previous group to the one just left, so repeated calls
            // alternate between two groups.
            SetActiveGroup(m_ePreviousActiveGroup, InSwitchVisibility);
        }

        /// <summary>
        /// 獲得當前觸控系統繪製的 UI 群組
        /// </summary>
        /// <returns>當前觸控系統繪製的 UI 群組</returns>
        public EUIGroup GetActiveGroup()
        {
            return m_eCurActiveGroup;
        }

        public EUIGroup GetPreviousActiveGroup()
        {
            return m_ePreviousActiveGroup;
        }
        #endregion
        #region Private 方法
        /// <summary>
        /// 辨別指定的 <see cref="EUIGroup"/> 是否為合法值
        /// </summary>
        /// <param name="InGroup">欲驗證的 <see cref="EUIGroup"/></param>
        /// <returns><see cref="InGroup"/> 是否為合法值</returns>
        private bool IsValidUIGroup(EUIGroup InGroup)
        {
            // UIGroup_MAX and any negative value such as UnKnow fail this check.
            return ((int)InGroup > -1 && (int)InGroup < (int)EUIGroup.UIGroup_MAX);
        }
        #endregion

        #region 成員變數
        EUIGroup m_eCurActiveGroup = EUIGroup.UIGroup_UnKnow;
        EUIGroup m_ePreviousActiveGroup = EUIGroup.UIGroup_UnKnow;
        List<HashSet<UIBaseController>> m_listControllers = new List<HashSet<UIBaseController>>((int)EUIGroup.UIGroup_MAX);
        #endregion

        /// <summary>
        /// Sizes the sprite to fit inside its parent widget, minus the margin on each side, keeping
        /// the atlas sprite's aspect ratio. It returns false if the sprite, its parent widget or
        /// its atlas data is missing, or if the margin leaves no room.
        /// </summary>
        public bool AdjustSlotSpriteSize(UISprite InSprite, Vector2 InMargin)
        {
            if (InSprite == null)
            {// InSprite 非法
                return false;
            }

            // 取得縮放比例最頂層的 UIWidget 物件資訊
            UIWidget refParentWidget = InSprite.gameObject.transform.parent.GetComponent<UIWidget>();
            if (refParentWidget == null)
            {// refParentWidget 為空，則略過
                return false;
            }

            // Sprite UV 資料
            UISpriteData atlasSprite = InSprite.GetAtlasSprite();
            if (atlasSprite == null)
            {// atlasSprite 為空，則略過
                return false;
            }

            // 讀取 UI 尺寸資訊
            Vector2 szMargin = InMargin * 2f;
            float fNormalizeWidth = refParentWidget.localSize.x - szMargin.x;
            float fNormalizeHeight = refParentWidget.localSize.y - szMargin.y;

            if (fNormalizeWidth <= 0f || fNormalizeHeight <= 0f)
            {// fNormalizeWidth 與 fNormalizeHeight 資訊非法，則略過
                return false;
            }

            // 計算 UI 尺寸縮放比例
            float fDimensionRatio = fNormalizeWidth / fNormalizeHeight;
            InSprite.aspectRatio = (float)atlasSprite.width / (float)atlasSprite.height;
            // A slot that is wider than the sprite makes height the limit: the height is set and
            // NGUI derives the width from aspectRatio. For example, a 200x100 slot and a 1:1
            // sprite give 100x100.
            if (fDimensionRatio > InSprite.aspectRatio)
            {// 高度超出 UI 尺寸區域，則依 UI 高度作縮放計算 
                InSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
                InSprite.SetDimensions((int)InSprite.localSize.x, (int)(refParentWidget.localSize.y - szMargin.y));
            }
            else
            {// 寬度超出 UI 尺寸區域，則依 UI 寬度作縮放計算 
                InSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
                InSprite.SetDimensions((int)(refParentWidget.localSize.x - szMargin.x), (int)InSprite.localSize.y);
            }

            return true;
        }

        /// <summary>
        /// 獲得在指定的 UI 框架內可顯示的最大 UI 貼圖尺寸
        /// </summary>
        /// <param name="InSrcImgSize">原始貼圖尺寸</param>
        /// <param name="InDstSize">欲繪製 UI 尺寸大小</param>
        /// <returns>縮放後的貼圖尺寸</returns>
        static public Vector2 GetBestFitSize(Vector2 InSrcImgSize, Vector2 InDstSize)
        {
            Vector2 refSize = new Vector2();
            // Image 比較
            float fSrcImgRate = InSrcImgSize.x / InSrcImgSize.y;
            float fDstImgRate = InDstSize.x / InDstSize.y;
            if (fSrcImgRate >= fDstImgRate)
            {
                refSize.x = InDstSize.x;
                refSize.y = (InDstSize.x / fSrcImgRate);
            }
            else
            {
                refSize.y = InDstSize.y;
                refSize.x = (InDstSize.y * fSrcImgRate);
            }
            return refSize;
        }

        public static Rect SCREEN_MARGIN_RATIO = new Rect(0.05f, 0.02f, 0.02f, 0.02f);

        /// <summary>
        /// Succeeds only when the resource resolves to a GameObject that has a UIAtlas. The sprite
        /// name is taken from the resource ID's name and is not checked against the atlas.
        /// </summary>
        static public bool BindAtlasSpriteByResourceID(ResourceID InResID, UISprite InSprite)
        {
            if (InResID == ResourceID.INVALID || InSprite == null)
            {
                return false;
            }

            GameObject refAtlasObject = ResourceManager.instance.GetResource(InResID, false, null) as GameObject;
            UIAtlas refAtlas = refAtlasObject != null ? refAtlasObject.GetComponent<UIAtlas>() : null;
            string strAtlasSprite = ResourceManager.instance.GetResourceIDName(InResID, true);
            if (refAtlas != null)
            {
                InSprite.atlas = refAtlas;
                InSprite.spriteName = strAtlasSprite;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 獲得貼圖資源 ID 對應的 UISprite 貼圖物件
        /// </summary>
        /// <param name="InResID">貼圖資源 ID</param>
        /// <param name="OutStrSprite">UISprite 貼圖檔名</param>
        /// <param name="OutAtlas">UISprite 貼圖物件</param>
        static public bool GetAtlasSpriteByResourceID(ResourceID InResID, out string OutStrSprite, out UIAtlas OutAtlas)
        {
            OutStrSprite = string.Empty;
            OutAtlas = null;
            if (InResID == ResourceID.INVALID)
            {// InResID 非法
                return false;
            }

            GameObject refAtlasObject = ResourceManager.instance.GetResource(InResID, false, null) as GameObject;
            OutAtlas = refAtlasObject != null ? refAtlasObject.GetComponent<UIAtlas>() : null;
            OutStrSprite = ResourceManager.instance.GetResourceIDName(InResID, true);
            // Both out values are set even when the call fails, so a caller can read them after a
            // false return.
            return OutAtlas != null && OutStrSprite != string.Empty;
        }
    }
}
