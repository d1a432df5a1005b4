/*
 * Debug console commands. Each Cmd method takes one string parameter, parses it and changes game
 * state through shared singletons such as GameFacade, FarmManager, BarnManager, ExploreManager and
 * SaveLoadManager. Handlers that change the local player's gold, items, tools, experience, HP or
 * SP then call PushPlayerInfo2Server. Most handlers use the throwing Parse methods, so malformed
 * input raises an exception. CmdAddGold and CmdTestFishProbability catch it and keep a default,
 * and CmdDebugAxis uses TryParse. Replies go through Send, which this class overrides with an
 * empty body.
 */
using System;
using UnityEngine;
using SolneZa;
using Winter;

namespace COW
{
    public class RemoteConsole : RemoteConsoleBase
    {
        public RemoteConsole()
        {
        }

        /// <summary>
        /// Empty override, so every reply the handlers pass to Send produces no output from this
        /// class.
        /// </summary>
        public override void Send(string msg)
        {
        }

        /// <summary>
        /// Forwards the raw parameter to the game server as a remote console message on the
        /// reliable sequenced channel. Outside an online game the command is dropped without a
        /// reply.
        /// </summary>
        protected override void CmdServerCommand(string param)
        {
            if (GameFacade.IsOnlineGame())
            {
                message.C2S_RUDP_DBG_Remote_Console proto = new message.C2S_RUDP_DBG_Remote_Console();
                proto.RemoteCommand = param;

                GameFacade.Send((uint)message.MatchUDPMessageID.RUDP_DBG_REMOTE_CONSOLE, proto, (int)message.ChannelType.ReliableSequenced);
            }
        }

        protected override void InitializeConsoleCommands()
        {
        }

		/// <summary>
		/// ulong.Parse throws on an empty or non-numeric parameter, and the override is left
		/// unchanged.
		/// </summary>
		void CmdSetTargetUserID(string param)
		{
			ulong userid = ulong.Parse(param);
			Winter.FarmManager.instance.TargetUserIDOverride = userid;
		}

        /// <summary>
        /// The parameter is passed through as the job name. When no tutorial is current, nothing
        /// happens.
        /// </summary>
        void CmdStartTutorialJob(string param)
        {
			Winter.TutorialDirector director = Winter.FarmManager.instance.GetCurrentTutorial();
			if (director != null)
			{
				director.ForceStartJob(param);
			}
        }

        /// <summary>
        /// An empty parameter resets the wind force to 0 instead of leaving it unchanged.
        /// </summary>
        void CmdSetWindForce(string param)
        {
			float mag = 0.0f;

			if (!string.IsNullOrEmpty(param))
			{
				mag = float.Parse(param);
			}

			FarmManager.instance.WindForce = mag;
        }

        /// <summary>
        /// Expects three comma-separated floats, e.g. "1,0,0.5" gives (1, 0, 0.5). An empty
        /// parameter sets the zero vector, and fewer than three tokens throws before WindDir is
        /// written.
        /// </summary>
        void CmdSetWindDir(string param)
        {
			Vector3 dir = Vector3.zero;

			if (!string.IsNullOrEmpty(param))
			{
				string[] tokens = param.Split(',');

				dir.x = float.Parse(tokens[0]);
				dir.y = float.Parse(tokens[1]);
				dir.z = float.Parse(tokens[2]);
			}

			FarmManager.instance.WindDir = dir;
        }

		void CmdAddGold(string param)
		{
            // Falls back to 100 when the parameter does not parse. For example, "abc" or an empty
            // string adds 100 gold, while "50" adds 50.
            int gold = 100;
			try
			{
				gold = Int32.Parse(param);
			}
			catch (System.Exception)
			{
			}

			// add gold
			Player player = GameFacade.CurrentLocalPlayer();
			if (player != null)
			{
                player.AddGold(gold);

				Send("Added gold: " + gold);

				// save
				Winter.SaveLoadManager.instance.PushPlayerInfo2Server(player);
			}
		}

		void CmdAddItem(string param)
		{
			// Tokens are type, count and item type, and missing trailing tokens default to 1. An
			// empty first token, as from a leading space, also gives type 1, so " 5" creates type
			// 1 with count 5. "5 3" creates type 5 with count 3 and item type 1.
			string[] tokens = param.Split(' ');
            if (tokens.Length < 1)
            {
                return;
            }

			uint type = (tokens[0] != string.Empty) ? UInt32.Parse(tokens[0]) : 1;
			int count = 1;
            if (tokens.Length >= 2)
            {
                count = Int32.Parse(tokens[1]);
            }
            int itemType = 1;
            if (tokens.Length >= 3)
            {
                itemType = Int32.Parse(tokens[2]);
            }

			// create new item
			Player player = GameFacade.CurrentLocalPlayer();
			Inventory inv = player.GetInventory();
			// count and itemType are narrowed to short and byte with no range check. In the
			// default unchecked context a count of 70000 therefore wraps to 4464.
			ItemEntity newItem = ItemManager.instance.CreateItem(type, player, (short)count, (byte)itemType);
			int slot = inv.AddItem(newItem);
			// save
			Winter.SaveLoadManager.instance.PushPlayerInfo2Server(player);

			Send("add new item to slot " + slot);
		}

		void CmdAddTool(string param)
		{
			// An empty parameter maps to -1, and zero or negative tool types return without
			// creating anything. A non-numeric parameter throws.
			int type = (param != string.Empty) ? Int32.Parse(param) : -1;
			if (type <= 0)
			{
				return;
			}

			// create new item
			Player player = GameFacade.CurrentLocalPlayer();
			Inventory inv = player.GetInventory();
			ToolEntity newTool = ItemManager.instance.CreateTool((uint)type, player, 0, 0);
			int slot = inv.AddItem(newTool);
			// save
			Winter.SaveLoadManager.instance.PushPlayerInfo2Server(player);

			Send("add new item to slot " + slot);
		}

		void CmdActor2D(string param)
		{
            int v = Int32.Parse(param);
			// Any positive value enables the 2D atlas display; zero or negative disables it.
			GameFacade.enableShow2DAtlas = v > 0 ? true : false;
		}

		void CmdTakeDamage(string param)
		{
			Player player = GameFacade.CurrentLocalPlayer();
			if (player == null)
			{
				return;
			}

			// Int16.Parse throws for values outside -32768..32767, so an oversized damage value
			// never reaches TakeDamage.
			short damage = Int16.Parse(param);
			player.TakeDamage(damage);
		}

		void CmdTeleportToNearbyPlayer(string param)
		{
			Player player = GameFacade.CurrentLocalPlayer();

			if (player != null)
			{
				float minDistance = float.MaxValue;
				Player nearestPlayer = null;

				// Scans every Player in the scene, skips the local one and keeps the one with the
				// smallest squared distance. Squared distances sort in the same order as distances
				// and need no square root.
				Player[] otherPlayers = UnityEngine.Object.FindObjectsOfType<Player>();
				foreach (var otherPlayer in otherPlayers)
				{
					Player p = otherPlayer;
					if (p != null && p != player)
					{
						Vector3 distance = player.transform.position - p.transform.position;
						if (distance.sqrMagnitude < minDistance)
						{
							minDistance = distance.sqrMagnitude;
							nearestPlayer = p.GetComponent<Player>();
						}
					}
				}

				if (nearestPlayer != null)
				{
					Send("Teleporting");
                    player.transform.position = nearestPlayer.transform.position;
				}
				else
				{
					Send("Did not find other players");
				}
			}
			else
			{
				Send("Local player not found.");
			}
		}

        void CmdSetDeadZoneSize(string param)
        {
			// The first token sets the initial dead-zone ratio, and an optional second token sets
			// the leave-move ratio, e.g. "0.2 0.5". With one token the second setting keeps its
			// old value.
			string[] arr = param.Split(' ');

            if (arr == null || arr.Length < 1)
            {
                return;
            }

			float val = float.Parse(arr[0]);
            UserControlConfigs.InitialDeadZoneSizeRatio = val;

            if (arr.Length < 2)
            {
                return;
            }

            val = float.Parse(arr[1]);
            UserControlConfigs.LeaveDeadZoneMoveLengthRatio = val;
        }

        /// <summary>
        /// New bot IDs continue from 20000 or the highest existing bot's user ID,
        /// whichever is larger, and increment once per bot.
        /// </summary>
        void CmdAddBlindPlayers(string param)
        {
			ulong id = 20000UL;

            Match match = GameFacade.CurrentMatch();
            var objs = match.GetPlayers();
            foreach (var item in objs)
            {
                var p = item.Value;
                if (p is PlayerBlind && p.UserID > id)
                {
                    id = p.UserID;
                }
            }

			int numBots = Int32.Parse(param);
			Player player = GameFacade.CurrentLocalPlayer();
			// All bots are placed at the local player's current position.
			Vector3 spawnPos = player.CachedTransform.position;

			ulong objID = id;
			for (int i = 0; i < numBots; i++)
			{
				++objID;

				// PlayerID keeps only the low byte of the user ID, e.g. 20001 gives 33 (20001 −
				// 78×256).
				PlayerID playerID = (PlayerID)(byte)objID;

				// Team alternates by parity: even IDs join kPlayer and odd IDs join kCollaborator.
				// Adding two bots after 20000 puts 20001 in kCollaborator and 20002 in kPlayer.
				var bot = match.AddBlindPlayer(
					objID, 
					playerID, 
					(objID % 2UL == 0UL) ? ETeamID.kPlayer : ETeamID.kCollaborator,
                    ushort.MaxValue);

				bot.CachedTransform.position = spawnPos;
			}
        }

        void CmdSetBlindFireInterval(string param)
        {
            float interval = Single.Parse(param);
            // Writes a static field shared by all PlayerBlind instances.
            PlayerBlind.FIRE_INTERVAL = interval;
        }

        void CmdDebugAxis(string param)
        {
            bool flag = false;
            bool out1;

            // Accepts "true" or "false" in any letter case, or an integer where any nonzero value
            // means true, e.g. "0" is false and "2" is true. Anything else reports an error and
            // leaves the flag unchanged.
            if (Boolean.TryParse(param, out out1))
            {
                flag = out1;
            }
            else
            {
                int out2;
                if (Int32.TryParse(param, out out2))
                {
                    flag = out2 != 0 ? true : false;
                }
                else
                {
                    Send("failed parse error");
                    return;
                }
            }

            Send("set UserControlConfigs.DebugAxis to " + flag);
            UserControlConfigs.DebugAxis = flag;
        }
        
        void CmdSmoother(string param)
        {
			// Toggles drawing. When turned on, the graph is bound to the first non-local Player
			// found; when turned off, nothing else is done.
			Graph2D.DRAW = !Graph2D.DRAW;
			if (Graph2D.DRAW)
			{
			    var graph2d = UnityEngine.GameObject.FindObjectOfType<Graph2D>();
				if (graph2d == null)
				{
					Send("Cannot find Graph2D game object");
					return;
				}

                Player[] otherPlayers = UnityEngine.GameObject.FindObjectsOfType<Player>();
                foreach (var otherPlayer in otherPlayers)
                {
                    Player p = otherPlayer;
                    if (p != null && p.IsLocalPlayer() == false)
                    {
                        // The as cast yields null when that player is not a PlayerNetwork, and
                        // SetGraph then receives null.
                        PlayerNetwork otherPlayerNet = p as PlayerNetwork;
                        
						graph2d.SetGraph(otherPlayerNet);
						return;
                    }
                }
                
				Send("Failed to find a 3p player!");
			}
        }

        void CmdSendGameMessage(string param)
        {
            // Only the first space-separated token is used, as an integer message ID.
            string[] arr = param.Split(' ');
            int msg = Int32.Parse(arr[0]);

			GameFacade.SendGameMessage(msg);
        }

        void CmdDropPickup(string param)
		{
            // The parameter must parse as an unsigned integer, or the method throws before any
            // action. Like CmdPickup, it starts the DropPick fire type.
            uint id = UInt32.Parse(param);
            Player player = GameFacade.CurrentLocalPlayer();
            if (player == null)
            {
                return;
            }

			player.StartFire(Player.EFireType.DropPick);
		}

		void CmdPickup(string param)
		{
			Player player = GameFacade.CurrentLocalPlayer();
            if (player == null)
            {
                return;
            }

            player.StartFire(Player.EFireType.DropPick);
		}

        void CmdSpawnAnimal(string param)
		{
			// Online, only the inventory entry is added, through CmdAddOfflineAnimal, and the
			// player info is pushed. Nothing is spawned in the barn.
			if (GameFacade.IsOnlineGame())
			{
				// Just do the offline version and push it.
				CmdAddOfflineAnimal(param);
				CmdSL_PushPlayerInfo2Server(string.Empty);
				return;
			}

			Player player = GameFacade.CurrentLocalPlayer();
            if (player == null)
            {
                return;
            }

			string[] tokens = param.Split(' ');
			if (tokens.Length < 1)
			{
				Send("Invalid parameters");
				return;
			}

			ushort resID = ushort.Parse(tokens[0]);

			// random impression & size
			float maxImpression = BarnManager.instance.RandMaxImpressionGen();
			float size = BarnManager.instance.RandSizeGen();
			// The same random impression and size feed both the inventory entry and the spawned
			// animal.
			BarnManager.instance.AddAnimalToInventory(resID, maxImpression, size, "CmdSpawnAnimal");

			// The optional second token names the stage and is matched exactly against the
			// animal's stage names. An absent or unmatched name leaves stage at -1.
			string stageName = (tokens.Length >= 2) ? tokens[1] : null;
			int stage = -1;
			string[] names = InteractEntityManager.Instance().GetStageNames(resID);
			for (int i = 0; i < names.Length; i++)
			{
				if (names[i] == stageName)
				{
					stage = i;
					break;
				}
			}
			BarnManager.instance.SpawnOneAnimalInBarn(EPickupType.EAnimal, resID, stage, maxImpression, size);

            Send("Done");
		}

		void CmdAddOfflineAnimal(string param)
		{
			string[] tokens = param.Split(' ');
			// Accepts one or two tokens but uses only the first, as the animal's resource ID. Any
			// other count reports invalid parameters.
			if (tokens.Length < 1 || tokens.Length > 2)
			{
				Send("Invalid parameters");
				return;
			}

			ushort resID = ushort.Parse(tokens[0]);

			// random impression & size
			float maxImpression = BarnManager.instance.RandMaxImpressionGen();
			float size = BarnManager.instance.RandSizeGen();
			BarnManager.instance.AddAnimalToInventory(resID, maxImpression, size, "CmdAddOfflineAnimal");

			Send("Done");
		}

        /// <summary>
        /// The parameter is ignored; the pet-dog entry is added with random impression and size.
        /// </summary>
        void CmdAddOfflinePet(string param)
        {
            // random impression & size
            float maxImpression = BarnManager.instance.RandMaxImpressionGen();
            float size = BarnManager.instance.RandSizeGen();
            BarnManager.instance.AddAnimalToInventory(
				BarnManager.INTERACT_ID_PET_DOG, 
				maxImpression, 
				size,
				"Doggy");
            Send("Done");
        }

		void CmdSpawnMonster(string param)
		{
			Player player = GameFacade.CurrentLocalPlayer();
			if (player == null)
			{
				return;
			}

			// Takes a resource ID and an optional exact stage name, as in CmdSpawnAnimal, and
			// spawns at the player's FocusPos instead of in the barn.
			string[] tokens = param.Split(' ');
			if (tokens.Length < 1 || tokens.Length > 2)
			{
				Send("Invalid parameters");
				return;
			}

			ushort resID = ushort.Parse(tokens[0]);

			string stageName = (tokens.Length == 2) ? tokens[1] : null;
			int stage = -1;
			string[] names = InteractEntityManager.Instance().GetStageNames(resID);
			for (int i = 0; i < names.Length; i++)
			{
				if (names[i] == stageName)
				{
					stage = i;
					break;
				}
			}
			BarnManager.instance.SpawnAnimal(player.FocusPos, EPickupType.EMonster, resID, stage, 1.0f, -1);
		}

		void CmdSL_Save(string param)
		{
			// Writes to local disk only; nothing is pushed to the server here.
			Winter.SaveLoadManager.instance.SaveCurrentMaps();

			Player player = GameFacade.CurrentLocalPlayer();
			Winter.SaveLoadManager.instance.SavePlayerInfoToDisk(player, false);

			Send("Saved");
		}

		void CmdSL_PushPlayerInfo2Server(string param)
		{
			if (!GameFacade.IsOnlineGame())
			{
				Send("Failed to push PlayerInfo to the GameServer because it is not an online game!");
				return;
			}

			Player player = GameFacade.CurrentLocalPlayer();
			Winter.SaveLoadManager.instance.PushPlayerInfo2Server(player);

			Send("Pushed PlayerInfo to Game Server");
		}

        void CmdAddExp(string param)
        {
			string[] tokens = param.Split(' ');
			// Expects exactly two tokens, skill ID then experience, e.g. "3 50". Any other count
			// prints the usage text.
			if (tokens.Length != 2)
			{
				Send("Usage: param1:skillID, param2:expValue");
				return;
			}

			int skillID = Int32.Parse(tokens[0]);
			int addValue = Int32.Parse(tokens[1]);

			// add exp
			Player player = GameFacade.CurrentLocalPlayer();
            if (player != null)
            {
                player.SkillSet.AddSkillExp(skillID, addValue);

                // save
                Winter.SaveLoadManager.instance.PushPlayerInfo2Server(player);
            }
        }

		void CmdAddHP(string param)
		{
			int hp = Int32.Parse(param);

			Player player = GameFacade.CurrentLocalPlayer();
            if (player != null)
            {
                // Healing is done as negative damage, so "20" calls TakeDamage(-20) and a negative
                // parameter deals damage.
                player.TakeDamage(-hp);

                // save
                Winter.SaveLoadManager.instance.PushPlayerInfo2Server(player);
            }
        }

		void CmdAddSP(string param)
		{
			int sp = Int32.Parse(param);

			Player player = GameFacade.CurrentLocalPlayer();
            if (player != null)
            {
                player.AddSp(sp);
                Winter.SaveLoadManager.instance.PushPlayerInfo2Server(player);
            }
        }

		void CmdToggleInvincible(string param)
		{
			// Toggle invincible
			Player player = GameFacade.CurrentLocalPlayer();
            if (player != null)
            {
                // ToggleInvincible returns the new state, which is echoed back.
                bool invincible = player.ToggleInvincible();
                Send("Now is invincible: " + invincible);
            }
        }

		void CmdShowTimed(string param)
		{
			DialogManager.ShowTimedMessage(param, 1f);
		}

		void CmdShowConfirm(string param)
		{
			DialogManager.ShowUIDialogConfirm(null, param);
		}

		void CmdShowInfo(string param)
		{
			DialogManager.ShowUIDialogInfo(null, param);
		}

		void CmdToggleMoveCompensation(string param)
		{
			Player player = GameFacade.CurrentLocalPlayer();
            if (player != null)
            {
                bool compensate = player.ToggleMoveCompensation();
                Send("Done, it is on: " + compensate);
            }
        }

		void CmdSaveGrassRateData(string param)
		{
			Winter.SaveLoadManager.instance.SaveGrassRateData();
		}

		void CmdVisitFriend(string param)
		{
			// The ID is parsed before the online check, so bad input throws even offline. Zero
			// means the local player's own home.
			ulong targetAccountId = UInt64.Parse(param);
			
			if (!GameFacade.IsOnlineGame())
			{
				Send("Failed to visit a friend because it is not an online game!");
				return;
			}

			if (targetAccountId == 0)
			{
				targetAccountId = GameFacade.GetLocalPlayerUserID();
			}

			Send("set target to " + targetAccountId + ", current at " + GameFacade.CurrentHomeOwner + "'s home, self userId is " + GameFacade.GetLocalPlayerUserID());
            // Without the online service flag a random match ID is picked. Random.Range with ints
            // excludes the maximum, so the ID lies in 1000..9998.
            if (!GameFacade.HasOnlineServiceFlag)
            {
                GameConfig.GameServerMatchID = (ulong)UnityEngine.Random.Range(1000, 9999);
            }

            GameMapsManager.instance.SetSelectedMapByName("Brawler");

			// The connect is delayed 0.1 through LeanTween and runs after the map selection above.
			LeanTween.delayedCall(0.1f, () => {
				UIModelLogin login = SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>();
                login.LoadAndConnectToGameServer(targetAccountId);
			});
		}

		void CmdVisitBigMarket(string param)
		{
			UIModelLogin login = SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>();
			login.SwitchToMarketGame();
		}

		void CmdGenExplore(string param)
		{
			string[] tokens = param.Split(' ');
			// Needs five tokens in this order: min rank, max rank, min spawn HP, max spawn HP and
			// spawn max, e.g. "1 5 10 20 8". The level is generated right after the parameters are
			// set.
			if (tokens.Length < 5)
			{
                Send("3 parameters!");
				return;
			}

			uint minRank = UInt32.Parse(tokens[0]);
			uint maxRank = UInt32.Parse(tokens[1]);
			uint spawnMinHp1 = UInt32.Parse(tokens[2]);
			uint spawnMaxHp1 = UInt32.Parse(tokens[3]);
            uint spawnMax = UInt32.Parse(tokens[4]);

            ExploreManager.instance.SetParams(minRank, maxRank, spawnMinHp1, spawnMaxHp1, spawnMax);
            ExploreManager.instance.GenerateLevel();
		}

		void CmdToggleServerSelection(string param)
		{
			bool flag = GameFacade.GetGameConfig().EnableServerSelection;
			GameFacade.GetGameConfig().EnableServerSelection = !flag;
		}

		void CmdSetLastExploreLevel(string param)
		{
			uint level = UInt32.Parse(param);
			ExploreManager.instance.LastExploreLevel = level;
		}

		void CmdSetNextExploreLevel(string param)
		{
			uint nextLevel = UInt32.Parse(param);
			ExploreManager.instance.SetNextLevel(nextLevel);
		}

		void CmdTestFishProbability(string param)
		{
			// Defaults to 20 samples when the parameter does not parse. Each of the three water
			// ground types is sampled that many times, and every drawn fish name is sent.
			int numSamples = 20;
            try
			{
				numSamples = Int32.Parse(param);
			}
			catch (System.Exception)
			{
			}

			Send("Testing fish in water");
			for (int i = 0; i < numSamples; i++)
			{
				uint fishID = FishingManager.instance.GenerateFishID(EServerGroundType.EWater);

				Send((i + 1) + " - " + ConfigDataManager.instance.GetDataItemById<FishData>(fishID).Name);
			}

			Send("Testing fish in water2");
			for (int i = 0; i < numSamples; i++)
			{
				uint fishID = FishingManager.instance.GenerateFishID(EServerGroundType.EWater2);

				Send((i + 1) + " - " + ConfigDataManager.instance.GetDataItemById<FishData>(fishID).Name);
			}

			Send("Testing fish in water3");
			for (int i = 0; i < numSamples; i++)
			{
				uint fishID = FishingManager.instance.GenerateFishID(EServerGroundType.EWater3);

				Send((i + 1) + " - " + ConfigDataManager.instance.GetDataItemById<FishData>(fishID).Name);
			}
		}

		void CmdSetToolDurability(string param)
		{
			int durability = Int32.Parse(param);
			// Zero or negative values are raised to 1, so durability can't be set to 0 here. The
			// message is sent even when no tool is selected.
			if (durability <= 0)
			{
				durability = 1;
			}

			Player player = GameFacade.CurrentLocalPlayer();
			if (player != null)
			{
				ToolEntity tool = player.GetInventory().GetCurrentSelectTool();
				if (tool != null)
				{
					tool.Durability = (uint)durability;
				}
                Send("durability set to: " + durability);
			}
		}

		void CmdVisitOtherPlayer(string param)
		{

		}

		void CmdDeletePlayerPrefs(string param)
		{
			// Clears every PlayerPrefs key, the same as CmdPlayerPrefsClear.
			PlayerPrefs.DeleteAll();
		}

		void CmdOpenHouseRoom(string param)
		{
			string[] tokens = param.Split(' ');
			if (tokens.Length < 3)
			{
				return;
			}
			int houseIndex = Int32.Parse(tokens[0]);
			int floorIndex = Int32.Parse(tokens[1]);
			int roomIndex = Int32.Parse(tokens[2]);

			// Only the upper bound is checked, so a negative house index makes the list indexer
			// throw.
			if (houseIndex >= FarmManager.instance.HouseList.Count)
			{
				return;
			}
			House house = FarmManager.instance.HouseList[houseIndex];
			FarmManager.instance.EnableHouseRoom(house.BuildingID, floorIndex, roomIndex);
		}

        void CmdSyncDayTime(string param)
        {
           // Only periods strictly between EDP_Invalid and EDP_Max are applied. The day-time
           // manager is enabled before it is synced.
           EDayPeriod period = (EDayPeriod)Int32.Parse(param);

            if (period <= EDayPeriod.EDP_Invalid || period >= EDayPeriod.EDP_Max)
            {
                return;
            }

            if(FarmManager.instance.DayTimeMgr != null)
            {
                FarmManager.instance.DayTimeMgr.enabled = true;
                FarmManager.instance.DayTimeMgr.SyncToPeriod(period);
            }
        }

		void CmdTalk(string param)
		{
			if (param != string.Empty)
			{
                Player player = GameFacade.CurrentLocalPlayer();
                player.GSTalk(param);
			}
		}

		void CmdEndTutorial(string param)
		{
            Winter.FarmManager.instance.ForceEndTutorial();
		}

		void CmdSendEvent(string param)
		{
			// Enum.Parse matches the name case-sensitively and also accepts a numeric string; an
			// unknown name throws. The event is dispatched with no data.
			EventID id = (EventID)Enum.Parse(typeof(EventID), param);
            GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)id);
		}

		void CmdSetLoadMapID(string param)
		{
			int mapID = Int32.Parse(param);
			GameMapsManager.instance.SetSelectedMapByID(mapID);
			Send("Done");
		}

		void CmdSetLang(string param)
		{
			// LocLangConvert decides which codes are valid, and eInvalid stops the command before
			// anything is saved.
			LocLang lang = LocLangConvert.GetLocLang(param);
			if (lang == LocLang.eInvalid)
			{
                Send("Err: invalid lang, need one of there: [en, vn, zh-tw, zh-cn, th]");
				return;
			}

			LocManager.instance.SetAndSaveLocLang(lang);
		}

		void CmdSetPlayerSpeed(string param)
		{
			// Sets the global speed factor directly, with no range check.
			GameConfig.PlayerSpeedFactor = Single.Parse(param);
		}

		void CmdPlayerPrefsClear(string param)
		{
			PlayerPrefs.DeleteAll();
		}
		
		void CmdEnableAchievements(string param)
		{
			// This is a toggle, so a second call turns the achievement unlock back off.
			UIHudAchievementController.HackAchievements = !UIHudAchievementController.HackAchievements;

			if (UIHudAchievementController.HackAchievements)
            {
                Send("All achievements unlocked");
            }
			else
			{
			    Send("We dont hack now");
            }
        }

		void CmdT(string param)
		{
		}

    }
}
