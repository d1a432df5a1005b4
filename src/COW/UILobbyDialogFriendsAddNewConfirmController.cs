/*
 * Confirmation popup for adding a friend. Its Add and Cancel buttons map to the dialog's OnOK and
 * OnCancel, so the caller's callback receives an OK or a non-OK result.
 */
using UnityEngine;
using DG.Tweening;
using SolneZa;

namespace COW
{
	public class UILobbyDialogFriendsAddNewConfirmController : UIPopupDialogController
    {
	    private UIDialogFriendsAddNewConfirmView m_View;

		public static ResourceID GetResourceID()
		{
			return ResourceIDDef.UILOBBY_FRIENDS_ADD_NEW_CONFIRM;
		}

	    protected override void OnUIInit()
	    {
		    base.OnUIInit();
		    m_View = CreateView<UIDialogFriendsAddNewConfirmView>();

		    EventDelegate.Add(m_View.BtnAdd.onClick, delegate()
		    {
			    this.OnOK(); 
		    });
		    EventDelegate.Add(m_View.BtnCancel.onClick, delegate()
		    {
			    this.OnCancel(); 
		    });
	    }

	    protected override void OnUIDestory()
	    {
		    base.OnUIDestory();

	    }
    }
}
