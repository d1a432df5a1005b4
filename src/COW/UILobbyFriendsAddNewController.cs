/*
 * Friend search dialog. Submitting the search field hands the trimmed text to a shared friend list
 * view that shows the results. Actions on result items arrive as queued entries and run one at a
 * time in Update, so only one confirmation is ever open. An add asks for confirmation, and a
 * confirmed add is passed to LobbyManager, whose completion refreshes the list item.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SolneZa;

namespace COW
{
	public class UILobbyFriendsAddNewController : UIPopupDialogController, UILobbyFriendListItemHandler
    {
		private UIDialogFriendsAddNewView m_View;

	    /// <summary>
	    /// Shared list component that runs the search and creates the item views; it reports item
	    /// actions back through OnFriendItemAction.
	    /// </summary>
	    UILobbyFriendListCommonView m_FriendListView = new UILobbyFriendListCommonView();

		static Vector2 ResultListItemOccupyRatio = new Vector2(1.0f, 0.9f);

		public static ResourceID GetResourceID()
		{
			return ResourceIDDef.UILOBBY_FRIENDS_ADD_NEW;
		}

	    protected override void OnUIInit()
	    {
		    base.OnUIInit();
		    m_View = CreateView<UIDialogFriendsAddNewView>();
		    m_FriendListView.Init(
			    m_View.ScrollViewGM,
			    m_View.ScrollViewPanel,
			    m_View.GridGM,
			    "FriendSearchResultTweenId",
			    this,
			    EventID.UI_LOBBY_FRIEND_SEARCH_RESULT_READY,
			    m_View.DialogPanel.transform,
			    "TXT_LOBBY_FRIEND_ADD_DLG_NO_CONTENT_DESC"
			);
		    EventDelegate.Add(m_View.BtnClose.onClick, this.OnOK);
			    
		    EventDelegate.Add(m_View.InputSearch.onSubmit, delegate() {
			    // Each submit starts a new search-result listing with the field's text trimmed of
			    // surrounding whitespace.
			    m_FriendListView.ShowListResult(LobbyManager.EFriendListType.SearchResult, OnListResultReady, false, m_View.InputSearch.value.Trim());
		    });
	    }

	    protected override void OnUIDestory()
	    {
		    base.OnUIDestory();
		    m_FriendListView.OnViewDestroy();
	    }

	    protected override bool OnUIShow()
	    {
		    bool ret = base.OnUIShow();
		    // Each time the dialog is shown, it starts with an empty list and no refresh
		    // indicator.
		    m_FriendListView.ClearList();
		    m_FriendListView.HideRefreshIndicatiorUI();

		    return ret;
	    }

	    private void OnListResultReady()
	    {
		    	
	    }

	    /// <summary>
	    /// Pending item actions. Only the head is ever worked on, and it stays in the queue until
	    /// marked done.
	    /// </summary>
	    Queue<FriendItemAction> m_queueItemActions = new Queue<FriendItemAction>();

	    public void OnFriendItemAction(EFrientItemAction InActionType, UILobbyFriendsItemViewExt InItemExt)
	    {
		    m_queueItemActions.Enqueue(new FriendItemAction(InActionType, InItemExt));
		    enabled = true;	// wakeup Update to excute item action process
	    }
	    
	    /// <summary>
	    /// Handles the head action once. Processed means a confirmation is on screen, and the entry
	    /// waits until the confirm callback or the self-add branch marks it done. It is then
	    /// dequeued on a later frame. The component disables itself when the queue is empty.
	    /// </summary>
	    public void Update()
	    {
		    if (m_queueItemActions.Count == 0)
		    {
			    enabled = false;	// nothing to handle, sleep
			    return;
		    }
		    
		    FriendItemAction itemAction = m_queueItemActions.Peek();
		    if (itemAction.IsDone) // pop out if it is done
		    {
			    m_queueItemActions.Dequeue();
			    return;
		    }
		    else if (itemAction.IsProcessed)	// waiting confirm dialog return
		    {
			    return;
		    }
		    switch (itemAction.ItemActionType)
		    {
			    case EFrientItemAction.Friend_Add:
			    {
				    // Adding one's own account is refused with a warning; the action is finished
				    // at once and the item's Add button is re-enabled.
				    if (itemAction.GetAccountID() == LobbyManager.instance.GetAccountId())
				    {
					    DialogManager.ShowUIDialogInfo(null, LocManager.instance.DoLoc("TXT_LOBBY_FRIEND_ADD_DLG_ADD_SELF_WARNING"));
					    itemAction.IsDone = true;	
					    itemAction.ItemExt.BtnAdd.enabled = true;
				    }
				    else
				    {
					    DialogManager.ShowUIDialog<UILobbyDialogFriendsAddNewConfirmController>(EUIDialogOverlayType.Normal, OnFriendItemAddNewConfirm);
				    }
			    }break;
			   
			 }
			 itemAction.IsProcessed = true;
	    }

	    
	    /// <summary>
	    /// The result belongs to the head action, because Update only opens a confirmation for the
	    /// head.
	    /// </summary>
	    void OnFriendItemAddNewConfirm(EUIDialogResult InDlgResult)
	    {
		    if (m_queueItemActions.Count == 0)
		    {
			    return;
		    }
		    FriendItemAction itemAction = m_queueItemActions.Peek();
		    
		    // Any non-OK result ends the action and re-enables the item's Add button.
		    if (InDlgResult != EUIDialogResult.UIDialogResult_OK)  // if canceled, done
		    {
			    itemAction.IsDone = true;	
			    itemAction.ItemExt.BtnAdd.enabled = true;
			    return;
		    }
		    if (!itemAction.IsProcessed || itemAction.IsDone)
		    {
			    BSLog.GeneralError("[Friend Item] incorrect process status on item! Friend item name:" + itemAction.GetFriendName());
			    return;
		    }
		    // The add goes to LobbyManager, and its completion callback updates the matching list
		    // item through the list view.
		    LobbyManager.instance.Friend_DoItemAction(itemAction, delegate(FriendItemAction InAction)
		    {
			    m_FriendListView.OnFriendItemActionDone(InAction);
		    });
	    }
    }
}
