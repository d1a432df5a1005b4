/*
 * Registration dialog where a new user picks a nickname, prefilled with a random one. Pressing OK
 * with a blank or whitespace-only name tints the input red, shakes it, and waits for the next edit
 * to fade the colour back. Otherwise it dispatches the registration request with the trimmed name
 * and closes through OnOK. Cancel dispatches the cancel event and closes through OnCancel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using SolneZa;
namespace COW
{
	public class UILoginRegNewUserController :UIPopupDialogController
	{
		private UIDialogLoginRegNewUserView m_View = null;
		/// <summary>
		/// Holds the running shake tween, or null; its OnComplete clears it.
		/// </summary>
		private Tweener m_TweenNickName = null;
		public UILoginRegNewUserController() :
			base()
		{
		}
		public static ResourceID GetResourceID(){
			return ResourceIDDef.UILOGIN_REG_NEW_USER;
		}
		protected override void OnUIInit ()
		{
			base.OnUIInit ();
			m_View = CreateView<UIDialogLoginRegNewUserView> ();
			EventDelegate.Add (m_View.btnRandomName.onClick, OnBtnRandomNicknameClick);
			EventDelegate.Add (m_View.btnOK.onClick, OnBtnOKClick);
			EventDelegate.Add (m_View.btnCancel.onClick, OnBtnCancelClick);
			m_View.inputNickName.value = LobbyManager.instance.GenerateRandomNickname ();
			m_View.inputNickName.isSelected = true;
		}
		protected override void OnUIDestory ()
		{
			base.OnUIDestory ();
		}
		private void OnBtnOKClick(){
            // if the user didn't typed 名字 input value would be empty string
            if (m_View.inputNickName.value.Trim() == string.Empty)
            {
                m_View.inputNickName.isSelected = true;
                m_View.inputNickName.GetComponent<UISprite>().color = new Color(1f, 0.6f, 0.6f);
                // Finishes any earlier shake before starting another, so only one tween moves the
                // field at a time.
                if (m_TweenNickName != null)
                    m_TweenNickName.Complete(false);
                m_TweenNickName = m_View.inputNickName.transform.DOLocalMoveY(m_View.inputNickName.transform.localPosition.y + 10f, 1f).SetEase(Ease.InOutFlash, 40, 0f).OnComplete(() => { m_TweenNickName = null; });
                // A one-shot listener that puts the colour back as soon as the user edits the
                // name.
                EventDelegate.Add(m_View.inputNickName.onChange, this.OnInputNicknameChange);
            }
            else {
                // The name is trimmed before sending, so surrounding spaces never reach the
                // request.
                LobbyManager.DispatchEvent(SolneZa.EventID.UI_LOGIN_REG_USER_REQUEST, new object[]{
				m_View.inputNickName.value.Trim()
			});
                OnOK();
            }
		}
		private void OnBtnCancelClick(){
			LobbyManager.DispatchEvent (SolneZa.EventID.UI_LOGIN_REG_USER_CANCELED, new object[]{ });
			OnCancel ();
		}
		private void OnBtnRandomNicknameClick(){
			m_View.inputNickName.value = LobbyManager.instance.GenerateRandomNickname ();
		}
		/// <summary>
		/// Removes itself on the first edit, so the fade runs once per failed submit, going back to
		/// white over one second.
		/// </summary>
		private void OnInputNicknameChange() {
			EventDelegate.Remove(m_View.inputNickName.onChange, this.OnInputNicknameChange);
			m_View.inputNickName.GetComponent<UISprite>().DoTweenColor(Color.white, 1f, Ease.OutCubic);
		}		
	}
}
