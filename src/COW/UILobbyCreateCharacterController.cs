/*
 * Runs the character-creation dialog. It strips spaces from the typed name as it changes and
 * validates the name when Create is pressed. On success it marks the game as online, asks the
 * login model to register the name and closes itself. Errors are shown as a localized error
 * message box, and the dialog stays open.
 */
using UnityEngine;
using SolneZa;
using TsiU;
using System.Linq;

namespace COW
{
    public class UILobbyCreateCharacterController : UIBaseController
    {
        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UICREATECHARACTER;
        }

        UILobbyCreateCharacterView m_View;
        protected override void OnUIInit()
        {
            base.OnUIInit();
            m_View = this.CreateView<UILobbyCreateCharacterView>();

            EventDelegate.Add(m_View.UsernameInput.onChange, OnNameChange);
            EventDelegate.Add(m_View.BtnCreate.onClick, OnCreate);
        }

        public void SetUIContent(string userName, uint avatarID)
        {
            // The input field is written only while this controller is active and enabled.
            if(isActiveAndEnabled)
            {
                m_View.UsernameInput.value = userName;
            }
        }

        /// <summary>
        /// Check name, remove blank
        /// </summary>
        void OnNameChange()
        {
            // Trim removes surrounding whitespace of any kind, and Replace then removes inner
            // spaces, so "a b " becomes "ab".
            m_View.UsernameInput.value = m_View.UsernameInput.value.Trim();
            m_View.UsernameInput.value = m_View.UsernameInput.value.Replace(" ", string.Empty);
        }

        void OnCreate()
        {
            if(string.IsNullOrEmpty(m_View.UsernameInput.value))
            {
                GameFacade.CurrentUIScene().ShowStandardMessageBox(
                        TSingleton<LocManager>.instance.DoLoc("TXT_ACCOUNT_BAD_NAME"),
                        UIPopupMessageBoxController.EStandardMessageBoxType.Error);
                return;
            }

            // For example, "ab" fails on length, "12345" fails as all digits, and "a1b" passes.
            if (m_View.UsernameInput.value.Length < 3 || m_View.UsernameInput.value.All(char.IsDigit))
            {
                Debugger.Log(m_View.UsernameInput.value.Length.ToString());
                GameFacade.CurrentUIScene().ShowStandardMessageBox(
                        TSingleton<LocManager>.instance.DoLoc("TXT_ACCOUNT_BAD_NAME"),
                        UIPopupMessageBoxController.EStandardMessageBoxType.Error);
                return;
            }

            // Inner newlines survive OnNameChange, which removes only spaces, so they are stripped
            // here before registering.
            string userName = m_View.UsernameInput.value.Replace("\n", string.Empty);
            userName = userName.Replace(" ", string.Empty);
            // Set before the register request, which then runs with the online flag already on.
            GameFacade.IsOnlineGameFlag = true;
            SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>().RequestRegister(userName);
            this.Close();
        }
    }
}
