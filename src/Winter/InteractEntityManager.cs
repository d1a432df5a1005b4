/*
 * Loads and serves the static definitions of every interactable entity kind, keyed by a ushort ID.
 * Init reads one JSON resource once, walks six top-level arrays and hands each object to AddNew.
 * AddNew builds an InteractEntityData with its stages, interactions and policy descriptors, and
 * Instance returns one lazily created shared manager. GetData(id) and GetStageNames both read the
 * dictionary that Init fills, so Init must run first. A malformed entry is logged and dropped
 * without stopping the other entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Winter
{
    public class InteractEntityManager
    {
        /// <summary>
        /// Null until Init runs.
        /// </summary>
        protected Dictionary<ushort, InteractEntityData> mDataDict;

        private static string configPath = "Config/InteractData";
        private static InteractEntityManager _inst = null;

        public InteractEntityManager()
        {
        }

        /// <summary>
        /// Returns null before Init or for an entity with no stages. An ID missing from the
        /// dictionary throws KeyNotFoundException from the indexer, whereas GetData(id) returns
        /// null.
        /// </summary>
        public string[] GetStageNames(ushort ID)
        {
            if (mDataDict == null)
            {
                return null;
            }

            var data = mDataDict[ID];
            if (data.stages.Count == 0)
            {
                return null;
            }

            string[] names = new string[data.stages.Count];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = data.stages[i].name;
            }

            return names;
        }

        /// <summary>
        /// Created on the first call. Creating it loads no data; that is Init's job.
        /// </summary>
        public static InteractEntityManager Instance()
        {
            if(_inst == null)
            {
                _inst = new InteractEntityManager();
            }

            return _inst;
        }

        /// <summary>
        /// Turns a missing or unreadable field into null so that optional keys can be probed.
        /// </summary>
        private JsonData TryGetField(JsonData data, string field)
        {
            try
            {
                return data[field];
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Requires ID, name, startstage, type and stages, plus interactions on each stage and name
        /// and params on each policy. A missing one throws, is logged, and the entry is dropped.
        /// The dictionary insert is the last step, so no half-built entry is stored, and a
        /// duplicate ID fails there and keeps the first.
        /// </summary>
        protected void AddNew(JsonData data)
        {
            try
            {
                InteractEntityData d = new InteractEntityData();
                // Read as a JSON int and narrowed to ushort.
                d.id = (ushort)(int)data["ID"];
                d.name = (string)data["name"];
                d.startStage = (string)data["startstage"];

                JsonData fixRotationData = this.TryGetField(data, "fixrotation");
                d.fixRotation = fixRotationData == null ? false : (bool)fixRotationData;

                d.layer = COW.EBoxElementLayer.Normal;
                // The layer is stored as a numeric string, such as 2, and cast to
                // EBoxElementLayer. When absent it is Normal.
                JsonData layerData = this.TryGetField(data, "layer");
                if (layerData != null)
                {
                    string sLayer = (string)layerData;
                    int iLayer = int.Parse(sLayer);
                    d.layer = (COW.EBoxElementLayer)iLayer;
                }
                else
                {
                    d.layer = COW.EBoxElementLayer.Normal;
                }

                // Space-separated signed bytes, kept only when there are at least 4 tokens. For
                // example, 0 0 1 0 gives four coords, while 0 0 leaves ShapeCoords unset before
                // InitWidths runs.
                JsonData shapeData = this.TryGetField(data, "shapes");
                if (shapeData != null)
                {
                    string strShape = (string)shapeData;
                    string[] strShapes = strShape.Split(' ');
                    if (strShapes.Length >= 4)
                    {
                        d.ShapeCoords = new sbyte[strShapes.Length];
                        for (int i = 0; i < d.ShapeCoords.Length; i++)
                        {
                            d.ShapeCoords[i] = SByte.Parse(strShapes[i]);
                        }
                    }
                }

                d.InitWidths();
                d.stages = new List<StageData>();

                // Enum.Parse throws on an unknown name, which drops the entry. A numeric string
                // such as 99 parses to an undefined value; IsDefined rejects it and type keeps its
                // default.
                string strType = (string)data["type"];
                EInteractEntityType interactEntityType = (EInteractEntityType)Enum.Parse(typeof(EInteractEntityType), strType);
                if (Enum.IsDefined(typeof(EInteractEntityType), interactEntityType))
                {
                    d.type = interactEntityType;
                }

                JsonData stagesData = data["stages"];
                for (int i = 0; i < stagesData.Count; i++)
                {
                    StageData sd = new StageData();
                    JsonData stageJD = stagesData[i];
                    // Each key of a stage object is matched by reflection to a public StageData
                    // field with the same name. Keys with no such field, or with a field type
                    // other than int, float, bool or string, are ignored.
                    System.Collections.Specialized.IOrderedDictionary od = stageJD;
                    var iter = od.Keys;
                    foreach (var o in iter)
                    {
                        string fieldName = o as string;
                        var finfo = sd.GetType().GetField(fieldName);
                        if (finfo != null)
                        {
                            var fieldType = finfo.FieldType;
                            if (fieldType == typeof(int))
                            {
                                finfo.SetValue(sd, (int)stageJD[fieldName]);
                            }
                            else if (fieldType == typeof(float))
                            {
                                var jsonField = stageJD[fieldName];
                                // Float fields also accept JSON integers, so LengthSeconds: 30
                                // becomes 30f.
                                if(jsonField.IsInt)
                                {
                                    finfo.SetValue(sd, (float)(int)jsonField);
                                }
                                else
                                {
                                    finfo.SetValue(sd, (float)(double)jsonField);
                                }
                            }
                            else if (fieldType == typeof(bool))
                            {
                                finfo.SetValue(sd, (bool)stageJD[fieldName]);
                            }
                            else if (fieldType == typeof(string))
                            {
                                finfo.SetValue(sd, (string)stageJD[fieldName]);
                            }
                        }
                    }

                    sd.interactions = new Dictionary<string, InteractionData>();
                    // Interactions are keyed by name, so two with the same name in one stage throw
                    // on Add and drop the whole entity.
                    var interactionData = stageJD["interactions"];
                    for(int j = 0; j < interactionData.Count; j++)
                    {
                        var singleInteractionData = interactionData[j];
                        string interactionName = (string)singleInteractionData["name"];
                        InteractionData outputInteractionData = new InteractionData();
                        
                        List<PolicyData> policies = new List<PolicyData>();
                        var policiesJD = singleInteractionData["policies"];
                        foreach (JsonData pdL in policiesJD)
                        {
                            PolicyData pData = new PolicyData();
                            pData.policyName = (string)pdL["name"];
                            try
                            {
                                // The condition key is optional; when it is missing,
                                // policyCondition stays null.
                                pData.policyCondition = (string)pdL["condition"];
                            }
                            catch(Exception)
                            {
                                // do noting, we don't have to set policy condition, not all policy need it
                            }

                            List<string> ppL = new List<string>();
                            var ppsJD = pdL["params"];
                            foreach (JsonData ppJD in ppsJD)
                            {
                                ppL.Add((string)ppJD);
                            }

                            // Params are kept only when they say something. An empty list or a
                            // single empty string leaves policyParams null, so Interaction.Load
                            // adds the policy without setting any param field.
                            if ((ppL.Count == 1 && !string.IsNullOrEmpty(ppL[0])) || ppL.Count > 1)
                            {
                                pData.policyParams = ppL.ToArray();
                            }

                            policies.Add(pData);
                        }

                        // An interaction with no policies keeps policies null, which
                        // Interaction.Load treats as success.
                        if (policies.Count > 0)
                        {
                            outputInteractionData.policies = policies.ToArray();
                        }

                        sd.interactions.Add(interactionName, outputInteractionData);
                    }

                    d.stages.Add(sd);
                }

                mDataDict.Add(d.id, d);
            }
            catch(Exception e)
            {
                SolneZa.BSLog.GeneralError("PlantManager: add new data error: " + e.ToString());
            }
        }

        /// <summary>
        /// Runs once. Later calls return immediately, even if the first load failed partway.
        /// </summary>
        public void Init()
        {
            if(mDataDict != null)
            {
                return;
            }

            JsonData jdata = TsiU.TSingleton<SolneZa.ResourceManager>.instance.LoadJsonResouce(configPath);

            try
            {
                if(mDataDict == null)
                {
                    mDataDict = new Dictionary<ushort, InteractEntityData>();

                    System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                    sw.Start();
                    SolneZa.BSLog.GeneralLog("[PF] load config files cost {0} ms", sw.ElapsedMilliseconds);

                    // All six kinds share one ID space. A missing array throws and ends the loop,
                    // keeping the entries already added.
                    string[] typeList = { "plants", "minerals", "animals", "monsters", "furnitures", "buildings"};
                    foreach(var type in typeList)
                    {
                        JsonData data = jdata[type];
                        for (int i = 0; i < data.Count; i++)
                        {
                            this.AddNew(data[i]);
                        }
                    }

                    sw.Stop();
                    SolneZa.BSLog.GeneralLog("[PF] load interact data file cost {0} ms", sw.ElapsedMilliseconds);
                }
            }
            catch(Exception e)
            {
                SolneZa.BSLog.GeneralError("PlantManager: load data error: " + e.ToString());
            }
        }

        public Dictionary<ushort, InteractEntityData> GetData()
        {
            return mDataDict;
        }

        /// <summary>
        /// Throws if Init has not run, because mDataDict is still null.
        /// </summary>
        public InteractEntityData GetData(ushort id)
        {
            if(!mDataDict.ContainsKey(id))
            {
                return null;
            }

            return mDataDict[id];
        }
    }
}
