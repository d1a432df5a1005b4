using System;
using SolneZa;

namespace COW
{
    /// <summary>
    /// The front end (login, dev helper and lobby screens): the SCENE_FRONTEND scene with the
    /// UIFrontEndScene screens. Once loaded it lets the lobby enter the stage it waits for.
    /// </summary>
    internal class FrontEndGame : COWGameBase
    {
        public override Type GetUISceneType()
        {
            return typeof(UIFrontEndScene);
        }

        public override ResourceID GetSceneResourceID()
        {
            return ResourceIDDef.SCENE_FRONTEND;
        }

        protected override void OnSceneLoaded()
        {
            base.OnSceneLoaded();
            TsiU.TSingleton<UIManager>.instance.SetActiveGroup(EUIGroup.UIGroup_PreInGame);
            TsiU.TSingleton<UIManager>.instance.CurrentOpeningUIGroup = EUIGroup.UIGroup_PreInGame;
            LobbyManager.instance.OnNotifyGameSceneLoaded(this);
        }
    }
}
