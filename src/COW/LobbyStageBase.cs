using UnityEngine;

namespace COW
{
    /// <summary>
    /// One stage of the lobby, a component on the LobbyManager's object. OnEnter gets the stage's
    /// parameters; OnPostEnter runs once the stage-entered event went out and shows a message left
    /// for the next stage (e.g. the reason of a logout); OnLeave undoes OnEnter.
    /// </summary>
    internal class LobbyStageBase : MonoBehaviour
    {
        public virtual void OnEnter(object[] InParams)
        {
        }

        public virtual void OnPostEnter()
        {
            string message = LobbyManager.instance.GetNextStagePopupMessage();
            if (!string.IsNullOrEmpty(message))
            {
                DialogManager.ShowUIDialogInfo(null, message);
            }
        }

        public virtual void OnLeave()
        {
        }

        protected UIFrontEndScene FrontEndScene
        {
            get { return GameFacade.CurrentGame == null ? null : GameFacade.CurrentGame.UIScene as UIFrontEndScene; }
        }
    }
}
