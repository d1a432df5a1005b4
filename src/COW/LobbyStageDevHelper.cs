namespace COW
{
    /// <summary>
    /// The dev helper screen: version, server select and the dev helper (language, debug options,
    /// guest and Facebook login, character creation).
    /// </summary>
    internal class LobbyStageDevHelper : LobbyStageBase
    {
        public override void OnEnter(object[] InParams)
        {
            base.OnEnter(InParams);
            UIFrontEndScene scene = FrontEndScene;
            if (scene != null)
            {
                scene.ShowLobbyDevHelper();
            }
        }

        public override void OnLeave()
        {
            UIFrontEndScene scene = FrontEndScene;
            if (scene != null)
            {
                scene.HideLobbyDevHelper();
            }
            base.OnLeave();
        }
    }
}
