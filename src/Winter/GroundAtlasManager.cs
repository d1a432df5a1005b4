/*
 * Loads sprite-atlas JSON configs, several ground atlases and one road atlas, into dictionaries
 * that map a sprite name to a normalized UV rectangle, and answers lookups from them with
 * fallbacks. Init must run before any lookup. It reads each config's meta.size and frames, turns
 * each pixel rectangle into start and end UVs, and keys the result by the frame name minus its
 * last four characters. Ground lookups turn a map type into a dictionary index. A missing name
 * falls back to that index's default, and a found name made of one repeated 'g' or 'n' may get a
 * random variant suffix. Road lookups add a direction suffix, then fall back to the bare name and
 * then a default road sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TsiU;
using SolneZa;
namespace Winter
{
    public class GroundAtlasManager
    {
        /// <summary>
        /// Entry i fills mAtlasInfo[i], so the array length sets how many ground dictionaries
        /// exist. That length must cover every index FromLocationToIndex returns, 0 to 2.
        /// </summary>
        protected static string[] configPath = new string[] { "Config/groundAtlasConfig_farm", "Config/groundAtlasConfig_cave" , "Config/groundAtlasConfig_cave"};
        protected static string roadConfigPath = "Config/roadAtlasConfig";
        /// <summary>
        /// Fallback ground sprite per dictionary index. GetSpriteInfo indexes this array with the
        /// same index as mAtlasInfo, so both need at least three entries.
        /// </summary>
        public static string[] defaultNames = new string[] { "ggggg", "lllll", "ooooo" };
        /// <summary>
        /// Last-resort road sprite for GetRoadSpriteInfo. GroundEntity also reads it through
        /// GetRoadDefaultName and always draws it as a horizontal road.
        /// </summary>
        public static string defaultRoadName = "black";

        /// <summary>
        /// An entry stays null when an earlier config threw during Init, which is why ContainSprite
        /// and GetSpriteInfo test for null.
        /// </summary>
        protected Dictionary<string, GroundAtlasInfo>[] mAtlasInfo; //0-farm, 1-cave, 2-barn
        /// <summary>
        /// Each ground config overwrites this in turn. UVs inside the loop use the current config's
        /// size, and AtlasSize reports the size of whichever config loaded last.
        /// </summary>
        protected Vector2 mAtlasSize;
        protected Dictionary<string, GroundAtlasInfo> mRoadAtlasInfo;
        protected Vector2 mRoadAtlasSize;
        private static GroundAtlasManager _inst = null;

        /// <summary>
        /// Creating the instance loads nothing; Init has to be called before any lookup.
        /// </summary>
        public static GroundAtlasManager Instance()
        {
            if (_inst == null)
            {
                _inst = new GroundAtlasManager();
            }
            return _inst;
        }

        public Vector2 AtlasSize { get { return mAtlasSize; } }
        public Vector2 RoadAtlasSize { get { return mRoadAtlasSize; } }

        /// <summary>
        /// Barn and House share dictionary 2, and any other map type falls back to the farm
        /// dictionary 0.
        /// </summary>
        protected static int FromLocationToIndex(COW.EMapType location)
        {
            switch (location)
            {
                case COW.EMapType.Farm:
                    return 0;
                case COW.EMapType.Cave:
                    return 1;
                case COW.EMapType.Barn:
                case COW.EMapType.House:
                    return 2;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// An exception stops loading where it happened and is only logged. Dictionaries built so
        /// far are kept, the remaining ground entries stay null, and the road dictionary is not
        /// replaced. A key that repeats after suffix stripping makes Add throw and also ends
        /// loading.
        /// </summary>
        public void Init()
        {
            try
            {
                mAtlasInfo = new Dictionary<string, GroundAtlasInfo>[configPath.Length];
                for (int i = 0; i < configPath.Length; i++)
                {
                    LitJson.JsonData jsonData = ResourceManager.instance.LoadJsonResouce(configPath[i]);

                    LitJson.JsonData mtMeta = jsonData["meta"];
                    LitJson.JsonData mtSize = mtMeta["size"];
                    mAtlasSize.x = (int)mtSize["w"];
                    mAtlasSize.y = (int)mtSize["h"];

                    mAtlasInfo[i] = new Dictionary<string, GroundAtlasInfo>();

                    LitJson.JsonData frames = jsonData["frames"];
                    // The frames object is read through its ordered-dictionary view so its keys,
                    // the sprite file names, can be enumerated and then used to index frames
                    // again.
                    var iterator = frames as System.Collections.Specialized.IOrderedDictionary;
                    foreach (var key in iterator.Keys)
                    {
                        string spriteName = key as string;
                        LitJson.JsonData spriteProperty = frames[spriteName];
                        LitJson.JsonData spriteFrame = spriteProperty["frame"];

                        GroundAtlasInfo atlasInfo = new GroundAtlasInfo();
                        // Worked example with a 1024-pixel-wide atlas and a frame at x = 64, w =
                        // 32: start = 63.5 / 1024 ≈ 0.0620, and end = start + 31 / 1024 = 94.5 /
                        // 1024 ≈ 0.0923. The y values use the atlas's own rows; GroundEntity flips
                        // them into UV space.
                        atlasInfo.atlasStart.x = ((int)spriteFrame["x"] - 0.5f) / mAtlasSize.x; //为何要-0.5？ 因为pixel到uv的转换是按照float来操作的
                        atlasInfo.atlasStart.y = ((int)spriteFrame["y"] - 0.5f) / mAtlasSize.y;
                        atlasInfo.atlasEnd.x = atlasInfo.atlasStart.x + ((int)spriteFrame["w"] - 1) / mAtlasSize.x;//原因见上面，而且要-1
                        atlasInfo.atlasEnd.y = atlasInfo.atlasStart.y + ((int)spriteFrame["h"]  - 1) / mAtlasSize.y;

                        //将“xxxxx.png”处理成“xxxxx”的结果
                        string tKey = spriteName.Remove(spriteName.Length - 4);
                        // The key is the frame name without its last four characters, so a name
                        // shorter than four makes Remove throw and ends Init. A key seen twice
                        // throws here.
                        mAtlasInfo[i].Add(tKey, atlasInfo);
                    }
                }

                //Road
                {
                    // The road atlas is parsed exactly like the ground ones, but its UVs are
                    // divided by the road atlas size and stored in a separate dictionary.
                    LitJson.JsonData jsonData = ResourceManager.instance.LoadJsonResouce(roadConfigPath);
                    LitJson.JsonData mtMeta = jsonData["meta"];
                    LitJson.JsonData mtSize = mtMeta["size"];
                    mRoadAtlasSize.x = (int)mtSize["w"];
                    mRoadAtlasSize.y = (int)mtSize["h"];

                    mRoadAtlasInfo = new Dictionary<string, GroundAtlasInfo>();

                    LitJson.JsonData frames = jsonData["frames"];
                    var iterator = frames as System.Collections.Specialized.IOrderedDictionary;
                    foreach (var key in iterator.Keys)
                    {
                        string spriteName = key as string;
                        LitJson.JsonData spriteProperty = frames[spriteName];
                        LitJson.JsonData spriteFrame = spriteProperty["frame"];

                        GroundAtlasInfo atlasInfo = new GroundAtlasInfo();
                        atlasInfo.atlasStart.x = ((int)spriteFrame["x"] - 0.5f) / mRoadAtlasSize.x; //为何要-0.5？ 因为pixel到uv的转换是按照float来操作的
                        atlasInfo.atlasStart.y = ((int)spriteFrame["y"] - 0.5f) / mRoadAtlasSize.y;
                        atlasInfo.atlasEnd.x = atlasInfo.atlasStart.x + ((int)spriteFrame["w"] - 1) / mRoadAtlasSize.x;//原因见上面，而且要-1
                        atlasInfo.atlasEnd.y = atlasInfo.atlasStart.y + ((int)spriteFrame["h"] - 1) / mRoadAtlasSize.y;

                        //将“xxxxx.png”处理成“xxxxx”的结果
                        string tKey = spriteName.Remove(spriteName.Length - 4);
                        mRoadAtlasInfo.Add(tKey, atlasInfo);
                    }
                }
            }
            catch (Exception)
            {
                BSLog.GeneralError("GroundAtlasManager: load data error.");
            }
        }

        public bool ContainSprite(string name, COW.EMapType location)
        {
            int index = FromLocationToIndex(location);
            // A null dictionary means that config failed during Init, and it reports the name as
            // absent.
            if (mAtlasInfo[index] == null)
            {
                return false;
            }

            return mAtlasInfo[index].ContainsKey(name);
        }

        public bool ContainRoadSprite(string name)
        {
            return mRoadAtlasInfo.ContainsKey(name);
        }

        public GroundAtlasInfo GetSpriteInfo(string name, COW.EMapType location)
        {
            int index = FromLocationToIndex(location);
            if (mAtlasInfo[index] == null)
            {
                // When the requested dictionary is missing, this falls back to the farm default
                // sprite; it relies on dictionary 0 having loaded.
                return mAtlasInfo[0][defaultNames[0]];
            }

            if (mAtlasInfo[index].ContainsKey(name))
            {//有完整的条件
                // Only names already present are randomized. "ggggg" may become "ggggg_3"; if that
                // variant is not in the atlas, the error is logged and the plain name is returned
                // instead.
                if (IsCompleteCell(name))
                {//完整格子，需要“随机出来的图片”，获得name不同的图片
                    string randomName = this.GetRandomizedSpriteName(name);
                    if (!mAtlasInfo[index].ContainsKey(randomName))
                    {
                        BSLog.GeneralError("[GetRandomizedSpriteName]random sprite is not exist in the atlas!");
                    }
                    else
                    {
                        name = randomName;
                    }
                }

                return mAtlasInfo[index][name];
            }
            else
            {
                //如果不是完整条件，就返回默认的地面
                string defaultName = defaultNames[index];
                // Example: index 1 uses "lllll". This lookup throws if the default itself is
                // absent from the atlas.
                return mAtlasInfo[index][defaultName];
            }
        }

        /// <summary>
        /// Example: name "stone" with ERoadDir.T tries "stone_t", then "stone", then
        /// defaultRoadName. Horizontal adds no suffix, so it tries the bare name first.
        /// </summary>
        public GroundAtlasInfo GetRoadSpriteInfo(string name, ERoadDir dir)
        {
            string fullname = name;
            if (dir != ERoadDir.Horizontal)
            {
                fullname = fullname + "_" + GetRoadSpriteNameSurfix(dir);
            }

            if (mRoadAtlasInfo.ContainsKey(fullname))
            {
                return mRoadAtlasInfo[fullname];
            }
            else if(mRoadAtlasInfo.ContainsKey(name))
            {//水平方向的不一定找的到
                return mRoadAtlasInfo[name];
            }
            else
            {
                return mRoadAtlasInfo[defaultRoadName];
            }
        }

        public string GetDefaultName(COW.EMapType location)
        {
            int index = FromLocationToIndex(location);
            return defaultNames[index];
        }

        public string GetRoadDefaultName()
        {
            return defaultRoadName;
        }

        /// <summary>
        /// True when every character equals the first, e.g. "ggggg" but not "gghgg". A
        /// one-character name gives true, and an empty string throws on name[0].
        /// </summary>
        public bool IsCompleteCell(string name)
        {
            char first = name[0];
            for (int i = 1; i < name.Length; i++)
            {
                if (first != name[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Draws n in [0, 1] and appends suffix i + 1 for the first threshold i with n &lt;=
        /// threshold. For 'g' that gives _1 up to 0.7 (70%), _2 and _3 10% each, and _4 and _5 5%
        /// each. For 'n' it gives _1 70%, _2 20% and _3 10%. Example: "ggggg" with n = 0.85 becomes
        /// "ggggg_3", and names starting with other letters come back unchanged.
        /// </summary>
        public string GetRandomizedSpriteName(string name)
        {
            switch (name[0])
            {
                case 'g':
                    float[] randomThresholds_g = new float[] { 0.7f, 0.8f, 0.9f, 0.95f, 1.0f };
                    float n_g = UnityEngine.Random.Range(0.0f, 1.0f);//[0.0,1.0]
                    for (int i = 0; i < randomThresholds_g.Length; i++)
                    {
                        if (n_g <= randomThresholds_g[i])
                        {
                            int j = i + 1;
                            return name + "_" + j.ToString();
                        }
                    }
                    break;
                case 'n':
                    float[] randomThresholds_ng = new float[] { 0.7f, 0.9f ,1.0f };
                    float n_ng = UnityEngine.Random.Range(0.0f, 1.0f);//[0.0,1.0]
                    for (int i = 0; i < randomThresholds_ng.Length; i++)
                    {
                        if (n_ng <= randomThresholds_ng[i])
                        {
                            int j = i + 1;
                            return name + "_" + j.ToString();
                        }
                    }
                    break;
                default:
                    break;
            }

            return name;
        }


        /// <summary>
        /// GetRoadSpriteInfo never asks for a Horizontal suffix; any direction not listed,
        /// Horizontal included, maps to "v" here.
        /// </summary>
        public string GetRoadSpriteNameSurfix(ERoadDir dir)
        {        
            switch (dir)
            {
                case ERoadDir.Vertical:
                    return "v";
                case ERoadDir.RightAngle:
                    return "a";
                case ERoadDir.T:
                    return "t";
                case ERoadDir.Cross:
                    return "c";
                default:
                    return "v";
            }
        }
    }
}
