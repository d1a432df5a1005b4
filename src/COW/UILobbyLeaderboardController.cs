/*
 * Shows a lobby leaderboard page with up to four tabs, each tied to one entry of MapNames. Picking
 * a tab asks LobbyManager for that entry's results and shows a refresh state until a result-ready
 * event arrives. The event handler scores and sorts the entries and keeps the top 100. It then
 * grows or shrinks a pool of row objects to match, fills each row, and animates the rows that fall
 * within the visible height. ActivateTabButton is shared between tab clicks and OnUIShow, which
 * asks again for the current tab. OnUIInit must run first: it creates the view, the row prefab and
 * the tabs, and registers the event that OnUIDestory removes.
 */
using DG.Tweening;
using SolneZa;
using System;
using System.Collections.Generic;
using System.Linq;
using TsiU;
using UnityEngine;

namespace COW
{
    public class UILobbyLeaderboardController : UIBaseController
    {
        /// <summary>
        /// Wraps one tab GameObject: it routes the UIButton click to the supplied callback, sets
        /// the caption, and swaps the background sprite when the tab is activated or deactivated.
        /// </summary>
        private class TabButton
        {
            public bool IsActivated = false;
            /// <summary>
            /// Called with this tab and false on click, so a click never forces a reload of the tab
            /// that is already active.
            /// </summary>
            private Action<TabButton, bool> activateAction = null;

            /// <summary>
            /// Key passed to LobbyManager.LeaderBoard_GetResult for this tab's results; it is also
            /// the caption text when no localization ID applies.
            /// </summary>
            public string strValue;

            public GameObject itemGO;
            public UILabel labelCaption;
            public UISprite spriteBg;
            public UIButton btnTab;

            private readonly string StrActivateBGSprite = "tab_selected";
            private readonly string StrDeactivateBGSprite = "tab_unselected";

            public TabButton( GameObject go, string InStrBtnNameLocID, Action<TabButton, bool> InActivateAction, string InValue )
            {
                itemGO = go;
                strValue = InValue;
                activateAction = InActivateAction;

                spriteBg = go.GetComponent<UISprite>();
                btnTab = go.GetComponent<UIButton>();
                if ( null != btnTab ) {
                    EventDelegate.Add( btnTab.onClick, OnClick );
                }

                labelCaption = go.transform.Find( "Label" ).GetComponent<UILabel>();
                if ( null != labelCaption ) {
                    LocComponent locComponent = labelCaption.GetComponent<LocComponent>();
                    // Localized only when the label has a LocComponent and the ID is non-empty;
                    // otherwise the raw strValue is shown.
                    if ( locComponent && InStrBtnNameLocID != string.Empty ) {
                        locComponent.StringID = InStrBtnNameLocID;
                        locComponent.Process();
                    } else {
                        labelCaption.text = strValue;
                    }
                }
            }

            public void OnClick()
            {
                if ( null != this.activateAction ) {
                    this.activateAction( this, false );
                }
            }

            public void OnActivate()
            {
                if ( null != this.spriteBg ) {
                    this.spriteBg.spriteName = StrActivateBGSprite;
                }
            }

            public void OnDeactivate()
            {
                if ( null != this.spriteBg ) {
                    this.spriteBg.spriteName = StrDeactivateBGSprite;
                }
            }
        }

        /// <summary>
        /// Standard .NET percent format, so a rate of 0.625 displays as 62.50 % in the current
        /// culture's style.
        /// </summary>
        private static string WinRateFormatString = "P";
        /// <summary>
        /// Players with at least this many wins are ranked mostly by win rate and show their rate;
        /// below it, wins decide the rank and the rate only breaks ties.
        /// </summary>
        private static int LeaderboardWinMatchSortThreshold = 100;
        private static int LeaderboardMaxListItemCount = 100;
        /// <summary>
        /// Row backgrounds take the full grid cell width and 90% of its height, which leaves a gap
        /// between rows.
        /// </summary>
        private static Vector2 ResultListItemOccupyRatio = new Vector2( 1f, 0.9f );

        /// <summary>
        /// Indexed by rank position 0..2 for the top three rows.
        /// </summary>
        private static string[] ResultMedalSprite = {
            "leaderboard_icon_1st",
            "leaderboard_icon_2nd",
            "leaderboard_icon_3rd"
        };
        /// <summary>
        /// Index 0 is for rank 4 and below; indexes 1..3 match ranks 1..3.
        /// </summary>
        private static string[] ResultBackgroundSprite = {
            "leaderboard_playerbg_general",
            "leaderboard_playerbg_1st",
            "leaderboard_playerbg_2nd",
            "leaderboard_playerbg_3rd"
        };
        /// <summary>
        /// Order matches TabBtnLocIDs; the tab named SpriteTabN uses entry N-1 of both arrays.
        /// </summary>
        private static string[] MapNames = {
            "BRAWLER",
            "TDM",
            "BRAWLER2",
            "TDM2"
        };
        private static string[] TabBtnLocIDs = {
            "TXT_LEADERBOARD_GAMEMODE_1",
            "TXT_LEADERBOARD_GAMEMODE_2",
            "TXT_LEADERBOARD_GAMEMODE_3",
            "TXT_LEADERBOARD_GAMEMODE_4"
        };

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UILOBBY_NAV_PAGE_LEADERBOARD;
        }

        //private
        private UILobbyLeaderboardController.TabButton ActivateTabButton = null;
        private UILobbyLeaderboardView m_View;
        private GameObject m_objectItemPrefabRes;

        private List<TabButton> m_lstTabButtons = new List<TabButton>();
        /// <summary>
        /// Pool of row transforms under the grid, reused across results; after each result its
        /// count equals the number of rows shown.
        /// </summary>
        private List<Transform> m_lstResultItems = new List<Transform>();

        /// <summary>
        /// EndRefresh is called with true when a request cannot start or a result is unusable, and
        /// with false when rows follow.
        /// </summary>
        private UIContentRefreshHelper m_uiContentRefreshHelper = new UIContentRefreshHelper();

        protected override void OnUIInit()
        {
            base.OnUIInit();

            m_View = CreateView<UILobbyLeaderboardView>();

            UIScrollViewDragRepositionHelper.AddDragRepositionHelper( m_View.ScrollViewGM );

            m_uiContentRefreshHelper.Init( m_View.SpriteTabBody.transform, m_View.ScrollViewPanel.GetViewSize(), "TXT_LEADERBOARD_NO_CONTENT" );

            // A missing prefab is only logged; OnLeaderboardResultReady then treats every result
            // as unusable.
            m_objectItemPrefabRes = ResourceManager.instance.GetResource( ResourceIDDef.UILOBBY_NAV_PAGE_LEADERBOARD_ITEM ) as GameObject;
            if ( null == m_objectItemPrefabRes ) {
                BSLog.GeneralError( "[UIGameMode] Failed to find item resource '" + ResourceIDDef.UILOBBY_NAV_PAGE_LEADERBOARD_ITEM.ToString() + "'!" );
            }

            // Init Tab button.
            for ( int i = 1; i < 5; ++i ) {
                // Tabs are looked up as SpriteTab1..SpriteTab4; the loop stops at the first
                // missing one, so tabs after a gap are never created.
                Transform go = m_View.SpriteTabBody.transform.Find( "SpriteTab" + i );
                if ( null == go ) {
                    break;
                }
                m_lstTabButtons.Add( new UILobbyLeaderboardController.TabButton( go.gameObject, TabBtnLocIDs[i - 1], OnTabActivate, MapNames[i - 1] ) );
            }

            // Results reach this page only through this event.
            LobbyManager.RegisterEvent( EventID.UI_LOBBY_LEADERBOARD_RESULT_READY, OnLeaderboardResultReady );
        }

        protected override void OnUIDestory()
        {
            base.OnUIDestory();
            LobbyManager.UnregisterEvent( EventID.UI_LOBBY_LEADERBOARD_RESULT_READY, OnLeaderboardResultReady );
        }

        /// <summary>
        /// Every row tween carries this id, so a new tab selection can kill any row animation still
        /// running.
        /// </summary>
        private static string ResultTweenId = "LeaderboardResultTweenId";
        private void OnTabActivate( TabButton btn, bool InToForce = false )
        {
            // Clicking the active tab again does nothing; OnUIShow passes true to request anyway.
            if ( ActivateTabButton == btn && false == InToForce ) {
                return;
            }
            // A null button falls back to the first tab, as happens on the first show when no tab
            // is active yet.
            if ( null == btn && m_lstTabButtons.Count > 0 ) {
                btn = m_lstTabButtons[0];
            }
            ActivateTabButton = btn;
            foreach ( var tabBtn in m_lstTabButtons ) {
                if ( tabBtn == ActivateTabButton ) {
                    tabBtn.OnActivate();
                } else {
                    tabBtn.OnDeactivate();
                }
            }

            if ( null != ActivateTabButton ) {
                m_uiContentRefreshHelper.StartRefresh();

                // If the request cannot start, the refresh state ends at once as failed; otherwise
                // it stays until the result event.
                if ( false == LobbyManager.instance.LeaderBoard_GetResult( ActivateTabButton.strValue ) ) {
                    m_uiContentRefreshHelper.EndRefresh( true );
                }

                // The old rows are hidden and their tweens stopped while the new result loads;
                // OnLeaderboardResultReady shows the grid again.
                m_View.GridGM.gameObject.SetActive( false );
                DOTween.Kill( ResultTweenId );
            }
        }

        protected override bool OnUIShow()
        {
            bool ret = base.OnUIShow();

            if ( ret ) {
                // Forced so the current tab's data is fetched again each time the page is shown.
                OnTabActivate( ActivateTabButton, true );
            }

            return ret;
        }

        private void OnLeaderboardResultReady( params object[] InParams )
        {
            HTTP_GetLeaderboardRes result = ( 0 < InParams.Length ) ? InParams[0] as HTTP_GetLeaderboardRes : null;
            // Any missing piece ends the refresh as failed and leaves the pooled rows and hidden
            // grid as they are.
            if ( InParams.Length <= 0 || null == m_objectItemPrefabRes || null == result || null == result.items ) {
                m_uiContentRefreshHelper.EndRefresh( true );
                return;
            }

            m_uiContentRefreshHelper.EndRefresh( false );

            foreach ( var item in result.items ) {
                // Example: 150 wins in 200 games gives rate 0.75 and score 150 + 0.75*100*100 =
                // 7650; 50 wins in 60 games gives about 50.83. Below the threshold a score is at
                // most 99 + 1, so players at the threshold rank above the rest.
                item.fWinRate = item.game_played > 0 ? (float)item.game_wins / (float)item.game_played : .0f;
                if ( item.game_wins >= LeaderboardWinMatchSortThreshold ) {
                    item.fScore = (float)item.game_wins + item.fWinRate * LeaderboardWinMatchSortThreshold * 100f;
                } else {
                    item.fScore = (float)item.game_wins + item.fWinRate;
                }
            }

            // Highest score first, capped at LeaderboardMaxListItemCount rows.
            HTTP_LeaderboardItem[] sortedResult = result.items.OrderByDescending( item => { return item.fScore; } ).Take( LeaderboardMaxListItemCount ).ToArray();

            int delta = m_lstResultItems.Count - sortedResult.Length;
            if ( delta > 0 ) {
                // Removes the surplus rows from the end of the pool; with 10 pooled and 7 results,
                // delta is 3 and i runs from 9 down to 7.
                for ( int i = m_lstResultItems.Count - 1, iEnd = m_lstResultItems.Count - delta; i >= iEnd; --i ) {
                    Transform trItem = m_lstResultItems[i];
                    m_lstResultItems.RemoveAt( i );// Remove from list first
                    m_View.GridGM.RemoveChild( trItem );
                    NGUITools.Destroy( trItem.gameObject );
                }
            } else if ( delta < 0 ) {
                // Adds |delta| rows from the prefab under the grid.
                for ( int i = Math.Abs( delta ); i > 0; --i ) {
                    GameObject itemGO = NGUITools.AddChild( m_View.GridGM.gameObject, m_objectItemPrefabRes );
                    if ( null == itemGO ) {
                        BSLog.GeneralError( "[UILeaderboard] Failed to instantiate new list item !" );
                        // On this failure the pool stays shorter than the result and the grid
                        // stays hidden.
                        return;
                    }
                    m_lstResultItems.Add( itemGO.transform );
                }
            }

            // Example: a 400x80 cell gives a 400x72 background.
            int cellWidth = (int)( ResultListItemOccupyRatio.x * m_View.GridGM.cellWidth );
            int cellHeight = (int)( ResultListItemOccupyRatio.y * m_View.GridGM.cellHeight );
            // The first animated row starts after 0.3 s, and each later one starts 0.05 s after
            // the previous; intvDelay is the scale duration, and the fade begins when it ends.
            float curtDelay = 0.3f;
            float intvDelay = 0.13f;
            float fViewHeight = m_View.ScrollViewPanel.GetViewSize().y;
            float fPlaceCurtPos = 0f;
            // The pool count now equals sortedResult.Length, so the two indexes line up.
            for ( int i = 0; i < m_lstResultItems.Count; ++i ) {
                HTTP_LeaderboardItem itemData = sortedResult[i];
                Transform itemTr = m_lstResultItems[i];

                // Zero-padded names such as 0001 and 0012 keep the alphabetical order of names
                // equal to rank order.
                itemTr.name = ( i + 1 ).ToString( "D4" );

                UISprite tmpSp = itemTr.transform.Find( "SpriteBG" ).GetComponent<UISprite>();
                Transform itemCont = itemTr.transform.Find( "Container" );
                tmpSp.SetDimensions( cellWidth, cellHeight );
                UILabel tmpLb = itemCont.transform.Find( "LabelOrder" ).GetComponent<UILabel>();
                UISprite tmpMedel = itemCont.transform.Find( "SpriteMedal" ).GetComponent<UISprite>();
                // The top three show a medal in place of the rank number.
                if ( i < 3 ) {
                    // Medal
                    tmpLb.gameObject.SetActive( false );
                    tmpMedel.spriteName = ResultMedalSprite[i];
                    tmpSp.spriteName = ResultBackgroundSprite[i + 1];
                } else {
                    tmpLb.text = ( i + 1 ).ToString();
                    tmpMedel.gameObject.SetActive( false );
                    tmpSp.spriteName = ResultBackgroundSprite[0];
                }

                UILabel tmpLbName = itemCont.transform.Find( "LabelName" ).GetComponent<UILabel>();
                tmpLbName.text = itemData.player_name;

                UILabel tmpLbVictory = itemCont.transform.Find( "LabelVictory" ).GetComponent<UILabel>();
                tmpLbVictory.text = itemData.game_wins.ToString();

                UILabel tmpLbWinRate = itemCont.transform.Find( "LabelWinRate" ).GetComponent<UILabel>();
                // The rate is shown only for players whose rank depends on it.
                if ( itemData.game_wins >= LeaderboardWinMatchSortThreshold ) {
                    tmpLbWinRate.text = itemData.fWinRate.ToString( WinRateFormatString );
                } else {
                    tmpLbWinRate.text = string.Empty;
                }

                // Only rows whose top lies within the view height animate. With a 400 view and 100
                // cells, rows at 0, 100, 200, 300 and 400 animate, which is five rows.
                if ( fPlaceCurtPos <= fViewHeight ) {
                    tmpSp.transform.localScale = new Vector3( 1f, 0f, 1f );
                    tmpSp.transform.DOScaleY( 1f, intvDelay ).SetDelay( curtDelay ).SetId( ResultTweenId );
                    UIWidget widgetContainer = itemCont.GetComponent<UIWidget>();
                    widgetContainer.alpha = 0f;
                    DOTween.To( () => widgetContainer.alpha, x => widgetContainer.alpha = x, 1f, 0.3f ).SetDelay( curtDelay + intvDelay ).SetId( ResultTweenId );
                    curtDelay += 0.05f;
                }
                fPlaceCurtPos += m_View.GridGM.cellHeight;
            }

            // The grid is shown and repositioned only after every row is filled.
            m_View.GridGM.gameObject.SetActive( true );
            m_View.ScrollViewGM.RepositionGrid( m_View.GridGM );
        }
    }
}
