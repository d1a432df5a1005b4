/*
 * Holds the match HUD state: elapsed match time, the local player's kill count and the number of
 * players still alive. It turns match events into NotifyDataChanged calls that the UI listens for.
 * StartMatch resets the counters without notifying, so listeners only refresh on the next update.
 * Kills and quits both raise PropID_KillOccurs with a killer, a victim and an empty string.
 */
namespace COW
{
	internal class UIModelMatch : SolneZa.UIBaseModel
	{
		public const uint PropID_MatchTime = 2u;

		public const uint PropID_LocalPlayerKillCount = 4u;

		public const uint PropID_RemainingPlayer = 8u;

		public const uint PropID_KillOccurs = 16u;

		public const uint PropID_MedkitCountChanged = 32u;

		public const uint PropID_PickupListChanged = 64u;

		private int m_MatchTimeMS;

		private int m_LocalPlayerKillCount;

		private int m_RemainingPlayer;

		public int MatchTimeMS {
			get {
				return this.m_MatchTimeMS;
			}
		}

		public int LocalPlayerKillCount {
			get {
				return this.m_LocalPlayerKillCount;
			}
		}

		public int RemainingPlayer {
			get {
				return this.m_RemainingPlayer;
			}
		}

		public UIModelMatch()
		{
		}

		public override uint GetModelType()
		{
			return (uint)UIModelId.Match;
		}

		/// <summary>
		/// Notifies only when the value changes, so repeated updates with the same time send no
		/// event.
		/// </summary>
		public void UpdateMatchTime(int timeMS)
		{
			if (this.m_MatchTimeMS != timeMS) {
				this.m_MatchTimeMS = timeMS;
				this.NotifyDataChanged(PropID_MatchTime, new object[0]);
			}
		}

		public void StartMatch()
		{
			this.m_MatchTimeMS = 0;
			this.m_LocalPlayerKillCount = 0;
			this.m_RemainingPlayer = 0;
		}

		/// <summary>
		/// The local kill count goes up only when the local player kills someone else; self-kills
		/// are not counted. The kill feed event needs both players to be found in the current
		/// match.
		/// </summary>
		public void OnKill(PlayerID killerID, PlayerID beKilledID, int weaponDataID)
		{
			Player player = GameFacade.CurrentLocalPlayer();
			if (player != null && killerID == player.PlayerID && beKilledID != player.PlayerID) {
				this.m_LocalPlayerKillCount++;
				this.NotifyDataChanged(PropID_LocalPlayerKillCount, new object[0]);
			}
			Player killer = GameFacade.CurrentMatch().GetPlayer(killerID);
			Player victim = GameFacade.CurrentMatch().GetPlayer(beKilledID);
			if (killer != null && victim != null) {
				this.NotifyDataChanged(PropID_KillOccurs, new object[]
				{
					killer,
					victim,
					string.Empty
				});
			}
		}

		/// <summary>
		/// A quit reuses the kill feed event with the same player as killer and victim; unknown
		/// players are ignored.
		/// </summary>
		public void OnPlayerQuit(PlayerID playerID)
		{
			Player player = GameFacade.CurrentMatch().GetPlayer(playerID);
			if (player == null) {
				return;
			}
			this.NotifyDataChanged(PropID_KillOccurs, new object[]
			{
				player,
				player,
				string.Empty
			});
		}

		public void OnAlivePlayerCountChanged(int remainingPlayer)
		{
			this.m_RemainingPlayer = remainingPlayer;
			this.NotifyDataChanged(PropID_RemainingPlayer, new object[0]);
		}
	}
}
