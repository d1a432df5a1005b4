using SolneZa;
using UnityEngine;

namespace COW
{
    /// <summary>
    /// The offline game: once its scene is loaded it makes the match with the local player (the
    /// selected hero, at the spawner it was sent to) and the in-game HUD, then runs the match on
    /// the frame and simulation clocks. The match starts when the post-load cut-out is shown.
    /// </summary>
    internal class SingleplayerGame : MatchGame
    {
        public override int GetGameType()
        {
            return (int)GameType.Pioneer;
        }

        protected override void OnSceneLoaded()
        {
            base.OnSceneLoaded();

            m_Match = Match.CreateMatch<SPMatch>();
            m_Match.SetLocalTeamID(ETeamID.Team1);
            m_Match.SetModeAndConfig(GameFacade.GetGameModeType(), GameFacade.GetGameConfig());

            UIInGameScene inGameScene = m_UIScene as UIInGameScene;
            inGameScene.RegisterGameEventHandler();
            inGameScene.OpenHud();
            m_Match.Init();

            HeroData hero = LobbyManager.instance.GetSelectHeroData();
            Player player = m_Match.AddPlayer(GameFacade.LocalPlayerUserID, PlayerID.LOCALPLAYER, ETeamID.Team1,
                (ushort)(hero != null ? hero.ID : 0));
            if (player != null)
            {
                player.TeleportTo(GetSpawnerPosition(), Quaternion.identity);
                // Online the server's PlayerJoin_Done reaches Match once the match has started.
                m_Match.RegisterMatchStartCallback(() => m_Match.OnPlayerJoinDone(
                    new message.S2C_RUDP_PlayerJoin_Done_Res { PlayerID = (byte)player.PlayerID }));
            }

            LobbyManager.instance.OnNotifyGameSceneLoaded(this);
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            if (m_Match != null && m_Match.IsStartedOrRunning())
            {
                m_Match.RunOneFrame(m_GameTimer.GameTime, m_GameTimer.DeltaTime);
            }
        }

        protected override void OnFixedUpdate()
        {
            base.OnFixedUpdate();
            if (m_Match != null && m_Match.IsRunning())
            {
                m_Match.SimulationTick(m_SimulationTimer.GameTime, m_SimulationTimer.DeltaTime);
            }
        }
    }
}
