/*
 * Holds the tunable settings for one game mode and fills them from a JSON config by reflection.
 * Init merges two sections of the config, the base section first and then the named one, into a
 * key-to-value map, so named entries override base ones. Each public field whose name appears as a
 * key gets the converted JSON value, and fields with no key keep the initializers declared here.
 * JSON values are converted by kind to float, int, string, bool or arrays of these. Bgms is
 * handled separately to turn names into resource IDs, and a few helpers read per-level values out
 * of the loaded arrays.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SolneZa;
using LitJson;
using TsiU;
using System.Reflection;

namespace COW
{
    public class GameModeConfig
    {
        public const string DefaultKey = "default";
        protected const string Key = "key";
        protected const string Value = "value";

        public string Name;
        public float RedOnHitTime = 0.4f;
        public float ActorOutlineWidth = 0.05f;
        public float[] ActorOutlineColor = { 0f, 0f, 0f, 1f };
        public bool ShowDeathTimeCountDown = true;
        public float RespawnTime = 3f;
        public float MaxRespawnTime;
        public float respawnTimeScaleStart;
        public float respawnTimeScaleEnd = 1f;
        public float RespawnInvulnerableTime = 3f;
        public int MaxPlayers = 6;
        public int TeamCount = 2;
        /// <summary>
        /// Squared value of a 20-unit radius.
        /// </summary>
        public float SoundRadiusSqr = 20f * 20f;
        public int BgmFadeTime;
        public int BgmPitchTime;
        public int WarnCloseToEndTime;
        public int GameEndCountDownTime;
        public ResourceID[] BgmIDs = new ResourceID[] { };
        public bool PrecacheBgmInLobby;
        public float SceneCutInTime = 0.5f;
        public float SceneCutOutTime = 0.5f;
        public float PortraitViewSize = 10.7f;
        public float LandscapeViewSize = 7.0f;
        public float[] LandscapeViewOffset = { 2, 0, 0 };
        public float PreMatchScanMaxSpeed = 12f;
        public bool PreMatchScanSinglePass = true;
        public float BuffPreSpawnMsgAdvanceTime = -1;
        public float GemPreSpawnMsgAdvanceTime = -1;
        public int GMScoreLimit = 10;
        public float AccumTime_1 = 0.5f;
        public float AccumTime_2 = 1.5f;
        public bool LoadMapFromSave;
        public float GroundIndicatorDist = 1.5f;
        public float GroundSnapOffset = 0.85f;
        public float FieldLifeTime = 30f;
        public float FieldDryTime = 10f;
        public float PlantTickInterval = 10f;
        public bool EnableWater = true;
        public bool EnableRefraction = true;
        public float MaxImpression = 100f;
        public float OutlineWidth = 2f;
        public float[] OutlineColor = { 1, 0, 0 };
        public bool RotateScene;
        public int ExploreLevelCount = 5;
        public float[] CharMaxRaiseDifficulty;
        public int[] SkillLevel_Char;
        public int[] SkillLevel_Veggies;
        public int[] SkillLevel_Fruit;
        public int[] SkillLevel_Tree;
        public int[] SkillLevel_Flower;
        public int[] SkillLevel_Axe;
        public int[] SkillLevel_Mine;
        public int[] SkillLevel_Fishing;
        public int[] SkillLevel_Fight;
        public int[] SkillLevel_Cook;
        public int[] SkillLevel_Forge;
        public float[] Farm_DefaultSpawnLevelScales;
        public float[] Farm_TreesSpawnLevelScales;
        public int[] BarnAnimalCountMaxForLevels;
        public float MonsterTipVisibleDistanceSq = 25f;
        public float RespawnInFarmDelaySeconds = 3f;
        public int CharSkillGain_Irrigate;
        public int CharSkillGain_Hoe;
        public int CharSkillGain_Sickle;

        public int CharEnergyGenIntervalSec;
        public int CharEnergyEachGenSP;
        public int CharEnergyEachGenSP_AtHome;
        public int SkillLevel_FarmMax = 15;
        public float Farm_ExpLevelScale = 0.2f;
        public float Farm_PriceLevelScale = 0.02f;
        public float Farm_AddHPLevelScale = 0.05f;
        public float[] FarmFishIdleRadius;
        public float[] FarmFishDetectRadius;
        public float[] FarmFishStruggleLengthSeconds;
        public float[] FarmFishHoldStrengthLastSeconds;
        public float[] FarmFishHoldStrengthIncrPerClick;
        public int[] HouseRoomPrice;
        public int[] BarnRoomPrice;
        public float RandAnimalMaxImpressionStart;
        public float RandAnimalMaxImpressionStep;
        public bool RandAnimalMaxImpressionSnap;
        public int[] RandAnimalMaxImpressionPossibilities;
        public float RandAnimalSizeStart;
        public float RandAnimalSizeStep;
        public bool RandAnimalSizeSnap;
        public int[] RandAnimalSizePossibilities;
        public int ExploreLevelCountEachStep = 5;
        public bool EnableServerSelection = true;
        public bool AlwaysEnableCaveTutorial;
        public int[] MonsterBallItemIDs;

        public int TaskBoardListSize = 2;
        public int NumSpOnSow = 1;
        public int DayLengthInSec = 120;
        public int TreeZoneOffset = 1;
        public int DayUpdateHour = 5;

        public int PushNTFMinInterval = 60 * 30; // 30 minutes
        public float DefaultPlantEliteRatio = 0.1f;
        public float RequestAnnouncementInterval = 60 * 5;

        /// <summary>
        /// If the data is null, the config keeps its defaults and only Name is set. A conversion or
        /// SetValue failure on one field is logged and skips only that field, leaving its default.
        /// </summary>
        public virtual void Init(JsonData data, string name, string baseKey = "default")
        {
            Name = name;
            var parsedMap = BuildMapFromArray(data, name, baseKey);
            if (parsedMap == null)
            {
                Debugger.LogError("null dic for " + name + "/" + baseKey);
                return;
            }
            // GetType() lets the same sections load a subclass's public fields as well.
            var fields = this.GetType().GetFields();
            foreach (var field in fields)
            {
                JsonData jsonData;
                if (parsedMap.TryGetValue(field.Name, out jsonData))
                {
                    try
                    {
                        var value = GetJsonDataValue(jsonData);
                        // A null value, such as from an empty array or a JSON object, leaves the
                        // field's default in place.
                        if (value != null)
                        {
                            field.SetValue(this, value);
                        }
                    }
                    catch (Exception e)
                    {
                        Debugger.LogError("failed parse field " + field.Name + " " + jsonData + " " + e);
                    }
                }
            }

            JsonData bgmData;
            // Bgms holds resource names rather than IDs, so each name is resolved through
            // ResourceManager. An empty or missing list leaves BgmIDs as it was.
            if (parsedMap.TryGetValue("Bgms", out bgmData))
            {
                var bgms = GetJsonDataValue(bgmData) as string[];
                if (bgms != null && bgms.Length > 0)
                {
                    BgmIDs = new ResourceID[bgms.Length];
                    for (int i = 0; i < bgms.Length; ++i)
                    {
                        BgmIDs[i] = TSingleton<ResourceManager>.instance.GetResourceIDByName(typeof(ResourceIDDef), bgms[i], true);
                    }
                }
            }
        }

        private object GetJsonDataValue(JsonData d)
        {
            object value = null;
            // Doubles narrow to float and longs to int.
            if (d.IsDouble)
            {
                var dVal = (double)d;
                value = (float)dVal;
            }
            else if (d.IsInt || d.IsLong)
            {
                value = (int)d;
            }
            else if (d.IsString)
            {
                value = (string)d;
            }
            else if (d.IsArray)
            {
                // The array type comes from the first element: [1.5, 2.5] yields float[] and [1,
                // 2] yields int[]. Later elements are cast to that same kind, so a mixed array
                // like [1, 2.5] throws and Init logs the field. An array whose first element is
                // itself an array or an object gives null.
                int count = d.Count;
                if (count == 0)
                {
                    return null;
                }

                object val = GetJsonDataValue(d[0]);
                if (val == null)
                {
                    return null;
                }

                if (val is float)
                {
                    ParseJsonArray(d, (float)val, out value);
                }
                else if (val is int)
                {
                    ParseJsonArray(d, (int)val, out value);
                }
                else if (val is string)
                {
                    ParseJsonArray(d, (string)val, out value);
                }
                else if (val is bool)
                {
                    ParseJsonArray(d, (bool)val, out value);
                }
            }
            else if (d.IsBoolean)
            {
                value = (bool)d;
            }
            else if (d.IsObject)
            {
                // not support yet
            }
            return value;
        }

        /// <summary>
        /// Fills index 0 from the first element, already converted, and casts the rest; the
        /// overloads below do the same for int, string and bool.
        /// </summary>
        private void ParseJsonArray(JsonData d, float val, out object value)
        {
            int count = d.Count;
            float[] ret = new float[count];
            ret[0] = val;
            for (int i = 1; i < count; ++i)
            {
                double doubleVal = (double)d[i];
                ret[i] = (float)doubleVal;
            }

            value = ret;
        }

        private void ParseJsonArray(JsonData d, int val, out object value)
        {
            int count = d.Count;
            int[] ret = new int[count];
            ret[0] = val;
            for (int i = 1; i < count; ++i)
            {
                ret[i] = (int)d[i];
            }

            value = ret;
        }

        private void ParseJsonArray(JsonData d, string val, out object value)
        {
            int count = d.Count;
            string[] ret = new string[count];
            ret[0] = val;
            for (int i = 1; i < count; ++i)
            {
                ret[i] = (string)d[i];
            }
            value = ret;
        }

        private void ParseJsonArray(JsonData d, bool val, out object value)
        {
            int count = d.Count;
            bool[] ret = new bool[count];
            ret[0] = val;
            for (int i = 1; i < count; ++i)
            {
                ret[i] = (bool)d[i];
            }

            value = ret;
        }

        /// <summary>
        /// Example: if the default section sets RespawnTime 3 and the farm section sets 5, the map
        /// ends with 5, because the named section is applied second. When key equals baseKey, the
        /// same section is read twice.
        /// </summary>
        private Dictionary<string, JsonData> BuildMapFromArray(JsonData data, string key, string baseKey)
        {
            if (data == null)
            {
                return null;
            }

            var dic = new Dictionary<string, JsonData>();

            ParseAndFillDic(data, baseKey, dic);
            ParseAndFillDic(data, key, dic);
            return dic;
        }

        private void ParseAndFillDic(JsonData data, string key, Dictionary<string, JsonData> dic)
        {
            int count = 0;
            var arr = TryGetField(data, key);

            // A missing section only logs a warning, so the other section still fills the map.
            if (arr == null)
            {
                BSLog.GeneralWarning("[GameModeConfig.ParseAndFillDic]gamemode: {0} config not found", key);
                return;
            }

            // A section that is not an array adds nothing.
            if (arr.IsArray)
            {
                count = arr.Count;
            }
            else
            {
                arr = null;
            }

            // Each entry must be an object with a string key field and a value field. Entries
            // missing either are skipped, and a later duplicate key overwrites an earlier one.
            for (int i = 0; i < count; ++i)
            {
                var item = arr[i];

                var keyObj = TryGetField(item, Key);
                if (keyObj == null || !keyObj.IsString)
                {
                    continue;
                }

                var valueObj = TryGetField(item, Value);
                if (valueObj == null)
                {
                    continue;
                }

                dic[keyObj.ToString()] = valueObj;
            }
        }

        /// <summary>
        /// LitJson's indexer throws when the field is absent or the data is not an object; this
        /// turns that into null so callers can check for it.
        /// </summary>
        private JsonData TryGetField(JsonData data, string field)
        {
            try
            {
                return data[field];
            }
            catch (Exception)
            {
                return null;
            }
        }

        public int GetBarnAnimalCountMax(int level)
        {
            // Levels past the end use the last entry; e.g. with 4 entries, level 10 reads index 3.
            level = Mathf.Min(level, BarnAnimalCountMaxForLevels.Length - 1);
            return BarnAnimalCountMaxForLevels[level];
        }

        public float GetDefaultSpawnScale(int level)
        {
            // Levels up to 7 use scale 1, levels 8 to 11 use entry 0, and level 12 or more uses
            // entry 1, so the array needs at least two entries.
            if (level <= 7)
            {
                return 1f;
            }
            var idx = level >= 12 ? 1 : 0;
            return Farm_DefaultSpawnLevelScales[idx];
        }

        public float GetTreesSpawnScale(int level)
        {
            // Same level bands as GetDefaultSpawnScale, read from the tree scales.
            if (level <= 7)
            {
                return 1f;
            }
            var idx = level >= 12 ? 1 : 0;
            return Farm_TreesSpawnLevelScales[idx];
        }
    }
}
