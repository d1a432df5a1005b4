/*
 * Shows one friend list in an NGUI scroll view and reuses item views between results. Init wires
 * the widgets, loads the item prefab and subscribes to the list-result and language-change events,
 * and OnViewDestroy must undo those subscriptions. ShowListResult records the list type and
 * options, starts the refresh indicator and asks LobbyManager for the list. The matching event
 * then calls OnFriendListResultReady, which resizes m_lstResultItems to the result count, binds
 * account data, staggers fade-in tweens under one tween ID and repositions the grid.
 * OnFriendItemActionDone animates an item after a button action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using SolneZa;
using TsiU;
using UnityEngine;

namespace COW
{
    internal class UILobbyFriendListCommonView
    {
        #region member data

        private UIScrollView m_ScrollViewGM;

        public UIPanel m_ScrollViewPanel;
        
        private UIGrid m_GridGM;
        
        //current friend list resource
        private HTTP_FriendBasicAccountInfo[] m_arrFriendItemInfos;
        
        private GameObject m_objectItemPrefabRes;
        
        private LobbyManager.EFriendListType m_eFriendListType = LobbyManager.EFriendListType.None;

        /// <summary>
        /// When true, the grid stays visible during a reload, and only accounts missing from the
        /// previous result get IsNewItem and the fade-in animation.
        /// </summary>
        private bool m_bDistinctEffectOnNewItems;
        
        /// <summary>
        /// Every list tween carries this ID, so DOTween.Kill on a new request stops fade-ins left
        /// over from the previous result.
        /// </summary>
        private string m_strListTweenID = "FriendListListTweenID";
        
        private System.Action m_callbackOnListReady;
        
        private UILobbyFriendListItemHandler m_itemHandler;
        
        /// <summary>
        /// Item views currently in the grid, in display order. Views are reused across results, and
        /// only the count difference is created or destroyed.
        /// </summary>
        private List<UILobbyFriendsItemViewExt> m_lstResultItems = new List<UILobbyFriendsItemViewExt>();

        private UIContentRefreshHelper m_uiContentRefreshHelper = new UIContentRefreshHelper();
        
        private EventID m_idListResultId;
        
        /// <summary>
        /// With the ratio (1,1), a new item is exactly one grid cell. For example, a 600-wide cell
        /// of height 120 gives an item of 600 by 120.
        /// </summary>
        private static readonly Vector2 ResultListItemOccupyRatio = new Vector2(1.0f, 1.0f);

        private static Color ColorItemBgDistinctColor = new Color(222 / 255f, 153 / 255f, 25 / 255f, 0.22f);
        private static Color ColorItemBgDefaultColor = new Color(95 / 255f, 95 / 255f, 95 / 255f, 0.22f);
        
        #endregion

        #region implementation
        
        /// <summary>
        /// Call once per view before ShowListResult, and pair it with OnViewDestroy because it
        /// registers two event handlers. The grid cell width is set to the panel's view width, so
        /// each item spans the viewport.
        /// </summary>
        public void Init(
            UIScrollView InListScrollView,
            UIPanel InScrollPanel, 
            UIGrid InListGrid,
            string InListTweenID, 
            UILobbyFriendListItemHandler InItemHander, 
            EventID InListResultEventId, 
            Transform InContentRefreshHelperParent, 
            string InNoContentDescKey)
        {
            m_ScrollViewGM = InListScrollView;
            m_ScrollViewPanel = InScrollPanel;
            m_GridGM = InListGrid;
            m_strListTweenID = InListTweenID;
            m_itemHandler = InItemHander;
            m_idListResultId = InListResultEventId;
            
            m_uiContentRefreshHelper.Init(InContentRefreshHelperParent, m_ScrollViewPanel.GetViewSize(), InNoContentDescKey);
            
            // Add NGUI scroll view helper for better drag experience
            UIScrollViewDragRepositionHelper.AddDragRepositionHelper(InListScrollView);

            // setup grid maximum width, ensure the width is enough
            m_GridGM.cellWidth = m_ScrollViewPanel.GetViewSize().x;

            //get resource
            m_objectItemPrefabRes = ResourceManager.instance.GetResource(ResourceIDDef.UILOBBY_FRIENDS_ITEM) as GameObject;
            // A missing prefab is only logged here. OnFriendListResultReady then clears the list
            // instead of building items.
            if (m_objectItemPrefabRes == null)
            {
                BSLog.GeneralError("[UILobbyFriends] Failed to find item resource '" + ResourceIDDef.UILOBBY_FRIENDS_ITEM + "'!");
            }
            
            //events
            LobbyManager.RegisterEvent(m_idListResultId, OnFriendListResultReady);
            GameFacade.RegisterEvent(EventID.LANGUAGE_CHANGE, OnLanguageChange);
        }

        /// <summary>
        /// Removes the same two handlers that Init registered; without this, the events keep
        /// calling into this instance.
        /// </summary>
        public void OnViewDestroy()
        {
            LobbyManager.UnregisterEvent(m_idListResultId, OnFriendListResultReady);
            GameFacade.UnRegisterEvent(EventID.LANGUAGE_CHANGE, OnLanguageChange);
        }

        /// <summary>
        /// Clearing drops items whose labels were localized in the old language. They come back
        /// only with the next list result.
        /// </summary>
        private void OnLanguageChange(params object[] InParams)
        {
            //clear list
            ClearList();
        }

        public void SetFriendListType(LobbyManager.EFriendListType InType)
        {
            m_eFriendListType = InType;
        }

        public void HideRefreshIndicatiorUI()
        {
            m_uiContentRefreshHelper.HideUI();
        }
        
        /// <summary>
        /// InParams are passed unchanged to LobbyManager.Friend_GetList. If that call returns
        /// false, the refresh indicator ends at once with true, the same flag used when a result is
        /// unusable. In normal mode the grid is hidden until OnFriendListResultReady re-activates
        /// it. In distinct mode the current items stay visible so that only new ones animate.
        /// </summary>
        public void ShowListResult(LobbyManager.EFriendListType InType, System.Action InListReadyCallback = null, bool InDistinctEffectOnNewItems = false, params object[] InParams)
        {
            m_uiContentRefreshHelper.StartRefresh();
            
            m_eFriendListType = InType;
            m_bDistinctEffectOnNewItems = InDistinctEffectOnNewItems;
            m_arrFriendItemInfos = null;
            m_callbackOnListReady = InListReadyCallback;
            if (!LobbyManager.instance.Friend_GetList(m_eFriendListType, InParams))
            {
                m_uiContentRefreshHelper.EndRefresh(true);
            }
            
            if (!m_bDistinctEffectOnNewItems)
            {
                m_GridGM.SetVisible(false);
            }
            
            // Stops fade-in tweens still pending from an earlier result before the new one
            // arrives.
            DOTween.Kill(m_strListTweenID);
        }
        
        /// <summary>
        /// Runs when the event registered in Init fires. At least two params must arrive, and
        /// InParams[0] must be an HTTP_GetFriendListRes with infos. A failed check, or a missing
        /// prefab, handler or list type, clears the list, still fires the ready callback and ends
        /// the refresh with true.
        /// </summary>
        private void OnFriendListResultReady(params object[] InParams)
        {
            HTTP_GetFriendListRes FriendListUpdateRes = InParams.Length > 0 ? InParams[0] as HTTP_GetFriendListRes : null;
            if (InParams.Length < 2 
                || m_objectItemPrefabRes == null 
                || m_eFriendListType == LobbyManager.EFriendListType.None 
                || m_itemHandler == null
                || FriendListUpdateRes == null
                || FriendListUpdateRes.infos == null)
            {
                ClearList();
                
                if (m_callbackOnListReady != null)
                {
                    m_callbackOnListReady();
                }
                
                m_uiContentRefreshHelper.EndRefresh(true);
                return;
            }
            m_uiContentRefreshHelper.EndRefresh(false);

            m_arrFriendItemInfos = FriendListUpdateRes.infos;
            
            // Built before resizing, so it holds the account IDs shown by the previous result.
            HashSet<UInt64> setExistItems = null;
            if (m_bDistinctEffectOnNewItems)
            {
                setExistItems = new HashSet<ulong>();
                m_lstResultItems.ForEach(x =>
                {
                    if (x.FriendAccountInfo != null)
                    {
                        setExistItems.Add(x.FriendAccountInfo.account_id);
                    }
                });
            }
            
            // item count need to increase or decrease?
            int iItemDeltaCount = (m_lstResultItems.Count - FriendListUpdateRes.infos.Length);
            
            // Example: 5 items and 3 infos give a delta of 2. The loop runs i from 4 down to 3,
            // removing the last two views from the list and the grid and destroying them.
            if (iItemDeltaCount > 0)
            {
                //delete
                for (int i = m_lstResultItems.Count - 1, iEnd = m_lstResultItems.Count - iItemDeltaCount; i >= iEnd;  i--)
                {
                    UILobbyFriendsItemViewExt itemChanged = m_lstResultItems[i];
                    m_lstResultItems.RemoveAt(i);
                    m_GridGM.RemoveChild(itemChanged.itemWidget.transform);
                    NGUITools.Destroy(itemChanged.itemWidget.gameObject);
                }
            }
            else if (iItemDeltaCount < 0)
            {
                int iNewItemWidth = (int)(ResultListItemOccupyRatio.x * m_GridGM.cellWidth);
                int iNewItemHeight = (int)(ResultListItemOccupyRatio.y * m_GridGM.cellHeight);
                
                //instantiate
                for (int i = System.Math.Abs(iItemDeltaCount); i > 0; i--)
                {
                    GameObject newItemGO = NGUITools.AddChild(m_GridGM.gameObject, m_objectItemPrefabRes);
                    // An instantiation failure is logged and returns early, so the ready callback
                    // is not called and the grid is not repositioned.
                    if (newItemGO == null)
                    {
                        BSLog.GeneralError("[UILobbyFriends] Failed to instantiate new list item !");
                        return;
                    }

                    UILobbyFriendsItemViewExt newItemView = new UILobbyFriendsItemViewExt();
                    // New views start with no account info; it is assigned in the passes below.
                    newItemView.Init(null, newItemGO.transform);
                    newItemView.itemWidget.SetDimensions(iNewItemWidth, iNewItemHeight);
                    
                    m_lstResultItems.Add(newItemView);
                }
            }
            
            if (m_bDistinctEffectOnNewItems)
            {
                // Resets the flags so the previous result's new items stop counting as new.
                m_lstResultItems.ForEach(x => x.IsNewItem = false);
                
                //assign: 1. already exist, 2. new
                int iIndex = 0;
                // After resizing, the item count equals infos.Length, so i stays in range. This
                // pass packs accounts already shown to the front, in response order, and nulls
                // them in infos. The next pass fills the remaining views with the rest and flags
                // them new. Example: old IDs {A,B} and infos [C,A,D] give view 0 = A, then views 1
                // and 2 = C and D as new.
                for (int i = 0; i < m_lstResultItems.Count; i++)
                {
                    HTTP_FriendBasicAccountInfo info = FriendListUpdateRes.infos[i];
                    if (setExistItems.Contains(info.account_id))
                    {
                       m_lstResultItems[iIndex++].FriendAccountInfo = info;
                       FriendListUpdateRes.infos[i] = null; 
                    }
                }
                
                for (int i = 0; i < m_lstResultItems.Count; i++)
                {
                    HTTP_FriendBasicAccountInfo info = FriendListUpdateRes.infos[i];
                    if (info != null)
                    {
                        UILobbyFriendsItemViewExt itemView = m_lstResultItems[iIndex++];
                        itemView.FriendAccountInfo = info;
                        itemView.IsNewItem = true;
                    }
                }
                
                // After both passes, iIndex should equal the item count; a mismatch is only
                // logged.
                if (iIndex != m_lstResultItems.Count)
                {
                    BSLog.GeneralError("[UILobbyFriends] Result item process error!");
                }
            }
            else
            {
                // Non-distinct mode binds item i to info i by position.
                for (int i = 0; i < m_lstResultItems.Count; i++)
                {
                    m_lstResultItems[i].FriendAccountInfo = FriendListUpdateRes.infos[i];
                }
            }
            
            // The first animated item waits 0.3 s, and each later animated item adds 0.05 s,
            // giving a top-to-bottom stagger.
            float fDelay = 0.3f;
            float fAlphaFadeInDuration = 0.3f;
            float fScaleDuration = 0.3f;
            float fScrollViewHeight = m_ScrollViewPanel.GetViewSize().y;
            // Running top offset of the current item. It grows by cellHeight for every item,
            // animated or not.
            float fItemPosYIndex = 0;
            
            //set all item info
            for (int i = 0; i < m_lstResultItems.Count; i++)
            {
                UILobbyFriendsItemViewExt itemView = m_lstResultItems[i];
                HTTP_FriendBasicAccountInfo accountInfo = itemView.FriendAccountInfo;
                // In distinct mode only items flagged new animate; otherwise every item does.
                bool bNeedShowAnim = !m_bDistinctEffectOnNewItems || itemView.IsNewItem;
                
                //setup
                itemView.itemWidget.cachedGameObject.name = (i + 1).ToString("D4");

                //labels
                itemView.LabelLevelMedal.text = accountInfo.level.ToString();
                itemView.LabelNickName.text = accountInfo.nickname;
                itemView.LabelPlatformName.text = accountInfo.nickname;
                
                //button visibility and event
                itemView.Setup((uint)m_eFriendListType, m_itemHandler);

                // anim
                if (bNeedShowAnim)
                {
                    // Only items whose top offset lies within the viewport height animate.
                    // Example: a view height of 350 and cellHeight 100 animate the items at 0,
                    // 100, 200 and 300 with delays of 0.3 to 0.45 s. The item at 400 is left as
                    // is.
                    if (fItemPosYIndex <= fScrollViewHeight)
                    {
                        // fade in
                        itemView.ItemBodyContainer.alpha = 0;
                        itemView.SpriteBG.alpha = 0;
                        // Body and background share one tween, which reads its start value from
                        // the body container's alpha.
                        DOTween.To(() =>
                            {
                                return itemView.ItemBodyContainer.alpha;
                            },
                                x =>
                                {
                                    itemView.ItemBodyContainer.alpha = x;
                                    itemView.SpriteBG.alpha = x;
                                },
                            1, fAlphaFadeInDuration).SetDelay(fDelay).SetId(m_strListTweenID);

                        // fade in
                        itemView.SpritePortrait.alpha = 0;
                        DOTween.To(() =>
                                {
                                    return itemView.SpritePortrait.alpha;
                                },
                                x =>
                                {
                                    itemView.SpritePortrait.alpha = x;
                                },
                                1, fAlphaFadeInDuration).SetDelay(fDelay)
                            .SetId(m_strListTweenID);
                        
                        // scale
                        itemView.SpritePortrait.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                        // The portrait scales from half size back to 1 alongside its fade.
                        itemView.SpritePortrait.transform.DOScale(1, fScaleDuration).SetDelay(fDelay).SetId(m_strListTweenID);

                        fDelay += 0.05f;
                    }
                }
                
                fItemPosYIndex += m_GridGM.cellHeight;
            }

            // The callback fires before the grid is re-activated and repositioned.
            if (m_callbackOnListReady != null)
            {
                m_callbackOnListReady();
            }
            
            //reposition scroll view to make sure draggable
            m_GridGM.gameObject.SetActive(true);
            // Runs after the grid object is re-activated above, which undoes the hide done by
            // ShowListResult for normal reloads.
            m_ScrollViewGM.RepositionGrid(m_GridGM);
        }

        /// <summary>
        /// Destroys every item view, walking the list from the end backward, then empties it and
        /// repositions the grid for the empty content. m_arrFriendItemInfos is left as it was.
        /// </summary>
        public void ClearList()
        {
            for (int i = m_lstResultItems.Count - 1; i >= 0 ; i--)
            {
                UILobbyFriendsItemViewExt itemCleared = m_lstResultItems[i];
                m_GridGM.RemoveChild(itemCleared.itemWidget.transform);
                NGUITools.Destroy(itemCleared.itemWidget.gameObject);
            }
            m_lstResultItems.Clear();
            
            //update scroll view
            m_ScrollViewGM.RepositionGrid(m_GridGM);
        }

        /// <summary>
        /// Returns the live list itself, so callers see later additions and removals.
        /// </summary>
        public List<UILobbyFriendsItemViewExt> GetResultList()
        {
            return m_lstResultItems;
        }

        /// <summary>
        /// Marks the action done and plays its end animation. Invite leaves the item unchanged, and
        /// Add fades out only the add button. Accept, Decline and Delete shrink and fade the whole
        /// item. The view is removed from m_lstResultItems and the grid and destroyed only when the
        /// 0.35 s fade completes, so it stays in the list during the fade.
        /// </summary>
        public void OnFriendItemActionDone(FriendItemAction InAction)
        {
            InAction.IsDone = true;
            switch (InAction.ItemActionType)
            {
                case EFrientItemAction.Add:
                    InAction.ItemExt.BtnAdd.GetComponent<UISprite>().DoTweenFadeOut(0.5f);
                    break;
                case EFrientItemAction.Invite:
                    break;
                case EFrientItemAction.Accept:
                case EFrientItemAction.Decline:
                case EFrientItemAction.Delete:
                    InAction.ItemExt.itemWidget.DoTweenScale(1f, 0.9f, 0.3f, Ease.OutCubic);
                    InAction.ItemExt.itemWidget.DoTweenFadeOut(0.35f)
                        .OnComplete(() =>
                        {
                            m_lstResultItems.Remove(InAction.ItemExt);
                            m_GridGM.RemoveChild(InAction.ItemExt.itemWidget.transform);
                            NGUITools.Destroy(InAction.ItemExt.itemWidget.gameObject);
                        });
                    break;
            }
        }

        #endregion
    }
}
