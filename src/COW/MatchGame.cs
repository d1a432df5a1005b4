/*
 * Base class for match scenes. It holds a Match, a registry of replicated entities keyed by
 * replication ID, and a pool of replicated game values whose change handlers update the match UI
 * model or write a log. OnAwake seeds the pool and subscribes to the return-to-lobby event.
 * InitParam queues hero IDs, which GetPreloadResourceID turns into hero and sound resources once
 * and then discards. While loading is polled, UpdatePostLoadedStatus waits for the cut-in and the
 * lobby music, then hides the cut scene and either sends a join request (online) or starts the
 * match locally.
 */
using System;
using DG.Tweening;

namespace COW {
	using UnityEngine;
	using SolneZa;
	using System.Collections.Generic;
	using System.Linq;
	using message;
	using Winter;
	using TsiU;

internal abstract class MatchGame : COWGameBase
{
    protected Match m_Match;

    // Replication entitys
    protected Dictionary<uint, ReplicationEntity> m_ReplicationEntitis = new Dictionary<uint, ReplicationEntity>();

    // Replication game data
    protected GRIDataPool m_GRIDataPool = new GRIDataPool(2);
    // Precache heroIDs in external protocols
    protected List<uint> m_PrecacheHeroIDs = new List<uint>();
    /// <summary>
    /// Stays -1 until InitParam supplies a value; GetSpawnerPosition returns the zero vector when
    /// no spawner is found for the ID.
    /// </summary>
    protected int mSpawnerID = -1;

    /// <summary>
    /// Holds the LeanTween id of the scheduled lobby entry, or -1 while none is scheduled, so the
    /// lobby entry is only scheduled once.
    /// </summary>
    protected int m_ReturnToLobbyRequest;

    /// <summary>
    /// Records Time.time at the moment the join request is sent.
    /// </summary>
    protected float m_SendJoinTime;

    protected MatchGame()
    {
    }

    public override bool LoadAdditive { get { return true; } }

    public Match GetMatch()
    {
        return m_Match;
    }

    public virtual bool IsOnlineGame()
    {
        return false;
    }

    public override Type GetUISceneType()
    {
        return typeof(UIInGameScene);
    }

    protected override void InitParam(object param)
    {
        MatchGameInitParam gameParam = param as MatchGameInitParam;
        // A null param, or one of another type, leaves the hero list and spawner ID unchanged.
        if (gameParam == null) return;

        m_PrecacheHeroIDs.AddRange(gameParam.PrecacheHeroIDs);
        mSpawnerID = gameParam.SpawnerID;
    }

    protected override void OnAwake()
    {
        base.OnAwake();

        ///////////////////////// game logic data ///////////////////////////
        m_ReturnToLobbyRequest = -1;

        GameEventDispatcher.RegisterEvent(EventID.RETURN_TO_LOBBY, OnReturnToLobby);

        // game replication data
        m_GRIDataPool.AddData((uint)GameReplicationData.AlivePlayerCount, (byte)0);
        // The alive count is stored as a byte and popularity as an int; the handlers and
        // GetHomePopularValue read them back with those same types.
        m_GRIDataPool.AddData((uint)GameReplicationData.HomePopularValue, 0);

        m_GRIDataPool.RegisterDataChangedHanlder((uint)GameReplicationData.AlivePlayerCount,
            OnAlivePlayerCountChanged);
        m_GRIDataPool.RegisterDataChangedHanlder((uint)GameReplicationData.HomePopularValue,
            OnHomePopularValueChanged);
    }

    protected override void OnSceneLoaded() {
        base.OnSceneLoaded();

        // Ping and network statistics start fresh for the new scene.
        PingCounter.instance.Clear();
        NetworkStats.instance.Clear();

        // in game effect
        if(m_HadPrevGame) {
            // The cut-in flag ends as true, so UpdatePostLoadedStatus goes straight to the music
            // wait, and the false cut-out flag lets the cut-out run once.
            m_CutInFinished = false;
            m_CutOutShowed = false;
            m_CutInFinished = true;
        }

        //load inventory animal
        EGameModeType mode = TSingleton<GameMapsManager>.instance.GetSelectedModeType();
        // Inventory animals are spawned only in offline animal-survive games.
        if (GameFacade.IsOnlineGameFlag == false && mode == EGameModeType.EGMT_AnimalSurvive) {
            BarnManager.instance.SpawnAllInventoryAnimals();
        }
    }
    protected override void OnDestroy()
    {
        // The lobby music is stopped before the base teardown and the match's Destroy call.
        SceneBgm lobbyBgm = SceneBgm.Instance;
        if (lobbyBgm != null && lobbyBgm.enabled) {
            lobbyBgm.StopCurrentBgms();
        }

        base.OnDestroy();

        if (m_Match != null) {
            m_Match.Destroy();
        }
    }

    void OnReturnToLobby(params object[] data)
    {
        // tell server about leaving
        GameFacade.LeaveServerNotify();

        // The leave notice goes out on every call, but only the first call schedules the lobby
        // entry, because later calls return here while the id is non-negative.
        if (m_ReturnToLobbyRequest >= 0)
            return;

        // data[0] is the delay in seconds and data[1] an optional message. For example, (2f,
        // "text") shows the text and enters the lobby 2 seconds later; arguments of any other type
        // make the casts throw.
        float time = data.Length > 0 ? (float)data[0] : 0.0f;
        string msg = data.Length > 1 ? (string)data[1] : string.Empty;

        if (!string.IsNullOrEmpty(msg) && m_UIScene != null) {
            var inGameScene = m_UIScene as UIInGameScene;
            if (inGameScene != null) {
                // Errors from the dialog are swallowed, so the lobby entry is still scheduled.
                try {
                    DialogManager.ShowUIDialogInfo(null, msg);
                }
                catch (System.Exception) {
                }
            }
        }


        this.m_ReturnToLobbyRequest = LeanTween.delayedCall(time, () => LobbyManager.instance.EnterLobby(string.Empty)).id;
    }

    public void RegisterRepEntity(ReplicationEntity entity) {
        // Dictionary.Add throws when the same replication ID is registered twice.
        m_ReplicationEntitis.Add(entity.GetReplicationID(), entity);
    }

    public void UnRegisterRepEntity(ReplicationEntity entity) {
        // Removing an ID that is not registered does nothing.
        m_ReplicationEntitis.Remove(entity.GetReplicationID());
    }

    public ReplicationEntity GetRepEntity(uint id) {
        ReplicationEntity entity;

        if (m_ReplicationEntitis.TryGetValue(id, out entity))
            return entity;

        return null;
    }

    public void OnSyncReplicationData(System.IO.BinaryReader reader)
    {
        // The pool reads its replicated values straight from the caller's reader.
        m_GRIDataPool.SyncReplicationData(reader);
    }

    protected virtual void OnAlivePlayerCountChanged(byte oldValue, byte newValue)
    {
        // present alive player count
        UIModelMatch model = SingletonModule<UIModelManager>.instance.GetModel<UIModelMatch>();
        model.OnAlivePlayerCountChanged(newValue);
    }

    protected virtual void OnHomePopularValueChanged(int oldValue, int newValue)
    {
        BSLog.GeneralLog("HomePopularChanged from {0} to {1}", oldValue, newValue);
    }

    public int GetHomePopularValue()
    {
        return this.m_GRIDataPool.GetData<int>((uint)GameReplicationData.HomePopularValue);
    }

    public override List<ResourceID> GetPreloadResourceID()
    {
        var list = base.GetPreloadResourceID();

        foreach (var hero in m_PrecacheHeroIDs)
        {
            // The cast keeps only the low 16 bits of each uint ID.
            AppendHeroResouceIDs((ushort)hero, list);
        }
        // The queue is emptied after one use, so a second call adds no hero resources.
        m_PrecacheHeroIDs.Clear();

        return list;
    }

    protected void AppendHeroResouceIDs(ushort heroID, List<ResourceID> list)
    {
        // IDs 0 and ushort.MaxValue add nothing.
        if (heroID == 0 || heroID == ushort.MaxValue) return;

        var heros = TSingleton<ConfigDataManager>.instance.GetDataList<HeroData>();
        if (heros != null) {
            // Each sound kind remembers the last ID it saw, so a sound repeated across matching
            // hero rows is skipped before the list search.
            ResourceID lastSound = ResourceID.INVALID;
            ResourceID lastDeathSound = ResourceID.INVALID;
            ResourceID lastRespawnSound = ResourceID.INVALID;
            foreach (var hero in heros) {
                var h = hero;
                if (h.ID == heroID) {
                    list.Add(h.ResID);

                    CheckAddSoundRes(h.WalkSoundID, ref lastSound, list);
                    CheckAddSoundRes(h.DeathSoundID, ref lastDeathSound, list);
                    CheckAddSoundRes(h.RespawnSoundID, ref lastRespawnSound, list);
                }
            }
        }
    }

    void CheckAddSoundRes(ResourceID id, ref ResourceID old, List<ResourceID> list) {
        // Because old starts as INVALID, an INVALID sound ID is skipped. Any other new ID is
        // remembered and added only if the list does not already hold it.
        if (id == old) return;

        old = id;
        if (!list.Contains(id)) {
            list.Add(id);
        }
    }

	public override GamePostLoadedStatus UpdatePostLoadedStatus(float prevSceneUnloadProcess) {
        // With no previous game there is no cut-in or music to wait for.
        if(!m_HadPrevGame) {
            return GamePostLoadedStatus.Finished;
        }

        bool allFinished = false;

        // Initial is returned while the cut-in is still running.
        if(!m_CutInFinished) {
            return GamePostLoadedStatus.Initial;
        }

        SceneBgm lobbyBgm = SceneBgm.Instance;
        // When there is no lobby music, or it is disabled, nothing is waited for.
        if(lobbyBgm == null || !lobbyBgm.enabled) {
            allFinished = true;
        }
        else if(lobbyBgm.Started) {
            // With a gap of 0, any started music counts, because PlayedTimeMs is at least 0 once
            // StartTimeMs is set.
            int gapTimeMs = 0;
            allFinished = lobbyBgm.PlayedTimeMs >= gapTimeMs;
        }
        else {
            // Music was requested but has not started yet: wait at most 3000 ms from the request.
            // For example, a request at 10000 ms finishes at 13000 ms.
            int playedTimeMs = (int)(Time.realtimeSinceStartup * 1000) - lobbyBgm.RequestStartTimeMs;
            int timeWaitLimitMs = 3000;// limit waiting in case of lobby bgm not played

            allFinished = playedTimeMs >= timeWaitLimitMs;
        }

        if(allFinished) {
            // The flag makes the cut-out, the event and the join or start happen once, even though
            // this method keeps being polled.
            if(!m_CutOutShowed) {
                m_CutOutShowed = true;

                GameFacade.ShowCutScene(false, UIBaseScene.SceneUIRoot, null);

                GameFacade.DispatchEvent(EventID.CUT_SCENE_ENTER_MATCH);

                // in game effect
                if(IsOnlineGame()) {
                    SendJoinGame();
                    m_SendJoinTime = Time.time;
                }
                else {
                    // Offline matches start locally with the arguments 0 and -1.
                    m_Match.OnMatchStart(0, -1);
                }
            }

            return GamePostLoadedStatus.Finished;
        }

        // ReadyToShow is returned while the music wait is still going.
        return GamePostLoadedStatus.ReadyToShow;
    }

    protected virtual void SendJoinGame()
    {
    }

    protected Vector3 GetSpawnerPosition() {
        // If no spawner is found for mSpawnerID, the zero vector is returned.
        Vector3 pos = MathUnity.Vector3_0;
        Spawner spawner = TSingleton<SpawnerManager>.instance.GetSpawner(mSpawnerID);

        if (spawner != null)
            pos = spawner.Position;

        return pos;
    }

    protected int GetSelectedMapID() {
        return TSingleton<GameMapsManager>.instance.GetSelectedMapID();
    }

    public void LeaveServerNotify()
    {
        // Only online games send the map-change message; offline calls do nothing.
        if (IsOnlineGame()) {
            C2S_RUDP_MapChange_Req req = new C2S_RUDP_MapChange_Req();
            req.MapID = byte.MaxValue;
            req.InitPosition = ProtoUtil.PackVector3(MathUnity.Vector3_0);
            GameFacade.Send((uint)MatchUDPMessageID.RUDP_PLAYER_MAP_CHANGE, req, (int)ChannelType.Unsequenced);
        }
    }
}
}
