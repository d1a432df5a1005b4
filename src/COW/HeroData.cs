/*
 * Turns one hero table row into resource IDs, HP and SP caps, pick and drop times, and per-level
 * HP and SP additions. ParseData reads each cell by header and resolves resource names through
 * ResourceManager against the ResourceIDDef type. It logs a warning when the icon or show model
 * doesn't resolve. ReadResID does the same resolution for the three sound cells.
 */
using UnityEngine;
using SolneZa;

namespace COW
{
	/// <summary>
	/// Hero data.
	/// </summary>
	public class HeroData : CSVBaseData
	{
		public uint ID;
		public string Name;
		public string NameCapitalized;
		
		public ResourceID ResID;
		public ResourceID ResIcon;
		public ResourceID ResShowModel;
		public ResourceID WalkSoundID = ResourceID.INVALID;
		public ResourceID DeathSoundID = ResourceID.INVALID;
		public ResourceID RespawnSoundID = ResourceID.INVALID;

        public int[] LevelAddonHP;
        public int[] LevelAddonSP;

        public int MaxHp = 100;
        public int MaxSp = 100;

        public float[] PickTime = {0, 0, 1};
		public float[] DropTime = {0, 0, 1};

		
		public HeroData() {}
		
		public override uint GetID()
		{
			return ID;
		}
		
		public override string GetName()
		{
			return Name;
		}
		
		public override string GetPrimaryKey()
		{
            return ID.ToString();
		}
		
		public override void ParseData(long index, int fieldCount, string[] headers, string[] values)
		{
			// The ID passes through ushort, so only its low 16 bits survive: 70000 becomes 4464.
			// The value 1 is the fallback given to ReadInt.
			ID = (ushort)ReadInt("id", headers, values, 1);
			Name = ReadString("name", headers, values, string.Empty);
			if (Name != null && Name != string.Empty)
				NameCapitalized = Name.ToUpper();

			string resIdStr = ReadString("resId", headers, values);
			// resId is checked only for null and is resolved with true as the last argument. The
			// other lookups here pass false.
			if (resIdStr != null)
			{
				ResID = ResourceManager.instance.GetResourceIDByName(typeof(ResourceIDDef), resIdStr, true);
			}
			else
			{
				ResID = ResourceID.INVALID;
			}
			
			string iconStr = ReadString("icon", headers, values);
			if (iconStr != string.Empty)
			{
				ResIcon = ResourceManager.instance.GetResourceIDByName(typeof(ResourceIDDef), iconStr, false);
			}
			// With an empty icon cell no lookup runs and ResIcon keeps its previous value, which
			// this check still tests.
			if(ResIcon == ResourceID.INVALID)
			{
				Debugger.LogWarning("[Hero Dictionary] Icon '" + iconStr + "' of item '" + Name + "' is unavailable!");
			}
			
			string showModelStr = ReadString("show_model", headers, values);
			if (showModelStr != string.Empty)
			{
				ResShowModel = ResourceManager.instance.GetResourceIDByName(typeof(ResourceIDDef), showModelStr, false);
			}
			if (ResShowModel == ResourceID.INVALID)
			{
				Debugger.LogWarning("[Hero Dictionary] Show Model '" + showModelStr + "' of item '" + Name + "' is unavailable!");
			}

            PickTime = ReadFloatArray("picktime", headers, values);
            DropTime = ReadFloatArray("droptime", headers, values);


            // The current field value is the fallback, which is 100 on a fresh instance.
            MaxHp = ReadInt("max_hp", headers, values, MaxHp);
            MaxSp = ReadInt("max_sp", headers, values, MaxSp);

            WalkSoundID = ReadResID("walk_sound", headers, values);
            DeathSoundID = ReadResID("death_sound", headers, values);
            RespawnSoundID = ReadResID("respawn_sound", headers, values);

            // Each element must parse as an int, or int.Parse throws. The array length equals the
            // number of elements read.
            string[] hpStr = ReadStringArray("level_addon_hp", headers, values);
            LevelAddonHP = new int[hpStr.Length];
            for (int i = 0; i < LevelAddonHP.Length; i++) {
                LevelAddonHP[i] = int.Parse(hpStr[i]);
            }

            string[] spStr = ReadStringArray("level_addon_sp", headers, values);
            LevelAddonSP = new int[spStr.Length];
            for (int i = 0; i < LevelAddonSP.Length; i++) {
                LevelAddonSP[i] = int.Parse(spStr[i]);
            }
        }

        protected static ResourceID ReadResID(string key, string[] headers, string[] values)
        {
            string resIdStr = ReadString(key, headers, values);
            // A null or empty cell gives INVALID without calling ResourceManager.
            if (string.IsNullOrEmpty(resIdStr))
                return ResourceID.INVALID;
            return ResourceManager.instance.GetResourceIDByName(typeof(ResourceIDDef), resIdStr, false);
        }
	}
}
