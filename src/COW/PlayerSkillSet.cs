/*
 * Tracks experience and level for eleven player skills, each with a table of level thresholds from
 * the game config. Setting or adding experience recomputes the level through
 * PlayerSkillData.UpdateLevel, which reports changes to the owning player. The adding paths also
 * dispatch an experience tip event and, when the level changes, a level-up event carrying the new
 * level and the skill index.
 */
using SolneZa;

namespace COW
{
	public class PlayerSkillSet
	{
		public PlayerSkillSet(Player owner)
		{
			Owner = owner;
			GameModeConfig gameConfig = GameFacade.GetGameConfig();
			// The order here must match the EPlayerSkillType values, because index i is cast to
			// the skill type and selects its table.
			int[][] skillLevels = new int[][]
			{
				gameConfig.SkillLevel_Char,
				gameConfig.SkillLevel_Veggies,
				gameConfig.SkillLevel_Fruit,
				gameConfig.SkillLevel_Tree,
				gameConfig.SkillLevel_Flower,
				gameConfig.SkillLevel_Axe,
				gameConfig.SkillLevel_Mine,
				gameConfig.SkillLevel_Fishing,
				gameConfig.SkillLevel_Fight,
				gameConfig.SkillLevel_Cook,
				gameConfig.SkillLevel_Forge
			};

			Skills = new PlayerSkillData[11];

			for (int i = 0; i < Skills.Length; ++i)
			{
				EPlayerSkillType type = (EPlayerSkillType)i;
				Skills[i] = new PlayerSkillData(type, skillLevels[i]);
				Skills[i].UpdateLevel(Owner);
			}
		}

		public int SkillCount { get { return Skills.Length; } }

		/// <summary>
		/// Copies experience by index without dispatching any events. The array must not be longer
		/// than the skill count.
		/// </summary>
		public void InitPlayerSkills(uint[] expArray)
		{
			for (int i = 0; i < expArray.Length; ++i)
			{
				Skills[i].Experience = expArray[i];
				Skills[i].UpdateLevel(Owner);
			}
		}

		public uint GetSkillExp(int iSkillIndex) { return Skills[iSkillIndex].Experience; }

		private void SendLevelChangeEvent(int iSkillIndex, bool bLevelChanged)
		{
			if (bLevelChanged)
			{
				GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.PLAYER_LEVEL_UP,
					new object[] {
						Skills[iSkillIndex].Level,      // 新technical等级
						iSkillIndex
					});

			}
		}

		public bool SetSkillExp(int iSkillIndex, uint exp)
		{
			Skills[iSkillIndex].Experience = exp;
			bool bLevelChanged = Skills[iSkillIndex].UpdateLevel(Owner);
			return bLevelChanged;
		}

		public bool SetSkillExpForAdding(int iSkillIndex, uint expNew, uint expOld)
		{
			bool bLevelChanged = SetSkillExp(iSkillIndex, expNew);
			// Here the tip shows expNew - expOld and goes out before the level-up event, whereas
			// AddSkillExp sends the level-up event first.
			int expGained = (int)(expNew - expOld);
			Winter.EXPTip tip = new Winter.EXPTip(expGained);
			GameFacade.DispatchEvent(EventID.TIP_ACTIVE, new object[] { Winter.ETipType.ChangeEXP, tip });
			SendLevelChangeEvent(iSkillIndex, bLevelChanged);
			return bLevelChanged;
		}

		public void AddSkillExp(int iSkillIndex, int exp)
		{
			int newExp = (int)Skills[iSkillIndex].Experience + exp;
			Skills[iSkillIndex].Experience = (uint)newExp;
			bool bLevelChanged = Skills[iSkillIndex].UpdateLevel(Owner);
			SendLevelChangeEvent(iSkillIndex, bLevelChanged);
			Winter.EXPTip tip = new Winter.EXPTip(exp);
			GameFacade.DispatchEvent(EventID.TIP_ACTIVE, new object[] { Winter.ETipType.ChangeEXP, tip });
		}

		public byte GetSkillLevel(EPlayerSkillType skill)
		{
			return Skills[(int)skill].Level;
		}

		public float GetLevelExpProgress(int iSkillIndex, int iLv)
		{
			// Returns the fraction of the way through level iLv, so iLv must be at least 1. With
			// thresholds {0, 100, 300}, 150 experience at level 2 gives (150 - 100) / (300 - 100)
			// = 0.25.
			return (float)(Skills[iSkillIndex].Experience - Skills[iSkillIndex].LevelEntries[iLv - 1]) / (float)(Skills[iSkillIndex].LevelEntries[iLv] - Skills[iSkillIndex].LevelEntries[iLv - 1]);
		}

		public int GetLevelMaxExp(int iSkillIndex, int iLv)
		{
			return Skills[iSkillIndex].LevelEntries[iLv] - Skills[iSkillIndex].LevelEntries[iLv - 1];
		}

		public byte GetFieldLevelFromSeedConfig(Winter.ItemData data)
		{
			switch (data.SubType)
			{
				case Winter.EItemSubType.Farming_Veggies:
					return GetSkillLevel(EPlayerSkillType.Veggies);
				case Winter.EItemSubType.Farming_Fruit:
					return GetSkillLevel(EPlayerSkillType.Fruit);
				case Winter.EItemSubType.Farming_Tree:
					return GetSkillLevel(EPlayerSkillType.Tree);
				case Winter.EItemSubType.Farming_Flower:
					return GetSkillLevel(EPlayerSkillType.Flower);
				default:
					// Items that are not a farming sub type count as level 1.
					return 1;
			}
		}

		private Player Owner;
		private PlayerSkillData[] Skills;
	}

	public class PlayerSkillData
	{
		public EPlayerSkillType SkillType;
		public uint Experience;
		public byte Level;
		public int[] LevelEntries;

		public PlayerSkillData(EPlayerSkillType skillType, int[] levelEntries)
		{
			SkillType = skillType;
			Experience = 0;
			Level = 0;
			LevelEntries = levelEntries;
		}

		/// <summary>
		/// Level becomes the first index, scanning up from the current level, whose threshold
		/// exceeds Experience, or the last index if none does. Because the scan never starts below
		/// the current level, lowering experience keeps the level. With thresholds {0, 100, 300},
		/// 150 experience takes level 0 to 2, and 500 also gives 2.
		/// </summary>
		public bool UpdateLevel(Player owner)
		{
			byte oldLevel = Level;
			bool isLevelChanged = false;
			bool bFoundMatchingLevel = false;
			for (int i = Level; i < LevelEntries.Length; ++i)
			{
				if (Experience < LevelEntries[i])
				{
					Level = (byte)i;
					bFoundMatchingLevel = true;
					break;
				}
			}

			if (!bFoundMatchingLevel)
			{
				Level = (byte)(LevelEntries.Length - 1);
			}

			if (oldLevel != Level)
			{
				owner.OnLevelChanged(SkillType, oldLevel, Level);
				isLevelChanged = true;
			}
			return isLevelChanged;
		}
	}
}
