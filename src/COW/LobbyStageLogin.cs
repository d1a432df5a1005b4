namespace COW
{
    /// <summary>
    /// The login screen (with the version). Skip leaves it for the dev helper screen.
    /// </summary>
    internal class LobbyStageLogin : LobbyStageBase
    {
        public override void OnEnter(object[] InParams)
        {
            base.OnEnter(InParams);
            UIFrontEndScene scene = FrontEndScene;
            if (scene != null)
            {
                scene.ShowLoginUI();
            }
        }

        public override void OnLeave()
        {
            UIFrontEndScene scene = FrontEndScene;
            if (scene != null)
            {
                scene.HideLoginUI();
            }
            base.OnLeave();
        }

        public void SkipLoginForDebug()
        {
            LobbyManager.instance.RequestChangeStage(ELobbyStage.ELobbyStage_DevHelper);
        }
    }
}
