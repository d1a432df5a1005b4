namespace COW
{
    /// <summary>
    /// Looking for an online match (LobbyManager.EnterOnlineGame): the matchmaking screen, whose
    /// cancel goes back to the main stage.
    /// </summary>
    internal class LobbyStageMatchMaking : LobbyStageBase
    {
        public override void OnEnter(object[] InParams)
        {
            base.OnEnter(InParams);
            UIFrontEndScene scene = FrontEndScene;
            if (scene != null)
            {
                scene.ShowMatchmakingUI();
            }
        }

        public override void OnLeave()
        {
            UIFrontEndScene scene = FrontEndScene;
            if (scene != null)
            {
                scene.HideMatchmakingUI();
            }
            base.OnLeave();
        }
    }
}
