/*
 * Holds and runs the ordered policy list behind one interaction of a stage. Load turns each
 * configured policy name into an instance of a Winter type by reflection, applies its condition
 * string, and fills its numbered param fields from string arguments. Execute then tries the
 * policies in order for a given player and item and returns the interaction type reported by the
 * first policy that decides. Each policy receives the owner stage when it runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using SolneZa;

namespace Winter
{
    public class Interaction
    {
        private static string CONDITION_PATTERN_LEVEL   = "lvl";
        private static string CONDITION_PATTERN_CHARGE  = "chg";
        private static string CONDITION_PATTERN_GINDEX  = "idx";

        /// <summary>
        /// A condition token has a three-letter tag, the operator at index 3 and the number from
        /// index 4 on, as in lvl&gt;3.
        /// </summary>
        private const int CONDITION_PATTERN_OP_INDEX    = 3;
        private const int CONDITION_PATTERN_VALUE_START = 4;

        protected List<IPolicy> mPolicies = new List<IPolicy>();

        protected EInteractType mInteractType;
        protected InteractStage mOwnerStage;
        public List<IPolicy> Policies { get { return mPolicies; } }

        public Interaction(InteractStage owner)
        {
            mOwnerStage = owner;
        }

        /// <summary>
        /// Skips any policy whose CanRun is false. The first result that is Break or non-negative
        /// stops the loop, and Break is reported as None. Any other negative result lets later
        /// policies run; if nothing stops the loop, the last result is returned, or None if no
        /// policy ran.
        /// </summary>
        public EInteractType Execute(COW.Player p, ItemBase item)
        {
            EInteractType ret = EInteractType.None;
            for (int i = 0; i < this.mPolicies.Count; i++)
            {
                if (this.mPolicies[i].CanRun(p, item))
                {
                    ret = this.mPolicies[i].execute(this.mOwnerStage, p, item);
                    if (ret == EInteractType.Break)
                    {
                        ret = EInteractType.None;
                        break;
                    }
                    else if (ret >= 0)
                    {
                        break;
                    }
                }
            }
            return ret;
        }
        
        /// <summary>
        /// Reads only the character at index 3. Any character other than &gt;, &lt; or = gives
        /// None.
        /// </summary>
        private IPolicy.EConditionOP ParseConditionOp(string cond)
        {
            if (cond[CONDITION_PATTERN_OP_INDEX] == '>')
            {
                return IPolicy.EConditionOP.Larger;
            }
            else if (cond[CONDITION_PATTERN_OP_INDEX] == '<')
            {
                return IPolicy.EConditionOP.Less;
            }
            else if (cond[CONDITION_PATTERN_OP_INDEX] == '=')
            {
                return IPolicy.EConditionOP.Equal;
            }

            return IPolicy.EConditionOP.None;
        }

        /// <summary>
        /// The value is everything after the operator. Text that isn't an integer gives 0, because
        /// TryParse sets its out value to 0 on failure, so lvl&gt;x yields 0.
        /// </summary>
        private int ParseConditionValue(string cond)
        {
            int retValue = -1;
            Int32.TryParse(cond.Substring(CONDITION_PATTERN_VALUE_START), out retValue);

            return retValue;
        }

        private void HandlePolicyCondition_Level(object policyObject, string cond)
        {
            IPolicy policy = (IPolicy)policyObject;
            policy.LevelOP = ParseConditionOp(cond);
            policy.Level = ParseConditionValue(cond);
        }

        private void HandlePolicyCondition_Charge(object policyObject, string cond)
        {
            IPolicy policy = (IPolicy)policyObject;
            policy.ChargeOp = ParseConditionOp(cond);
            policy.Charge = ParseConditionValue(cond);
        }

        private void HandlePolicyCondition_GroupIndex(object policyObject, string cond)
        {
            IPolicy policy = (IPolicy)policyObject;
            policy.GIndexOp = ParseConditionOp(cond);
            policy.GIndex = ParseConditionValue(cond);
        }

        /// <summary>
        /// Space-separated tokens are routed by their first letter only: l to level, c to charge
        /// and i to group index, and any other token is ignored. For example, lvl&gt;3 chg=10 sets
        /// LevelOP to Larger, Level to 3, ChargeOp to Equal and Charge to 10.
        /// </summary>
        private void HandlePolicyCondition(object policyObject, string conditionStr)
        {
            if (conditionStr == null || conditionStr == string.Empty)
            {
                return;
            }

            string[] conditions = conditionStr.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            foreach(var cond in conditions)
            {
                if(cond[0] == 'l')
                {
                    this.HandlePolicyCondition_Level(policyObject, cond);
                }
                else if(cond[0] == 'c')
                {
                    this.HandlePolicyCondition_Charge(policyObject, cond);
                }
                else if(cond[0] == 'i')
                {
                    this.HandlePolicyCondition_GroupIndex(policyObject, cond);
                }
                else
                {
                    // unsupported policy condition parameter
                }
            }
        }

        /// <summary>
        /// Policy names resolve through Type.GetType to types in the Winter namespace. A name that
        /// resolves to nothing is skipped without a report. Init runs before the condition and
        /// params are applied, so configured values override whatever Init sets.
        /// </summary>
        public bool Load(EInteractType interType, InteractionData data)
        {
            mInteractType = interType;

            if(data.policies == null)
            {
                return true;
            }

            for (int i = 0; i < data.policies.Length; i++)
            {
                string policyName = "Winter." + data.policies[i].policyName;
                Type t = Type.GetType(policyName);
                if (t == null)
                {
                    continue;
                }

                object policyObject = Activator.CreateInstance(t);
                if (policyObject == null)
                {
                    return false;
                }

                IPolicy policy = policyObject as IPolicy;
                policy.Init();

                this.HandlePolicyCondition(policyObject, data.policies[i].policyCondition);

                string[] args = data.policies[i].policyParams;
                if (args == null)
                {
                    this.mPolicies.Add((IPolicy)policyObject);
                }
                else
                {
                    int length = args.Length;
                    int paramIndex = 0;
                    // Arguments go in order to the fields param0, param1 and so on. The first
                    // index with no such public field ends the filling and later arguments are
                    // dropped, but the policy is still added.
                    for (int j = 0; j < length; j++)
                    {
                        string arg = args[j];

                        //set parameter value
                        var fieldInfo = policyObject.GetType().GetField("param" + paramIndex);
                        paramIndex++;
                        if (fieldInfo == null)
                        {
                            break;
                        }

                        // An array param fills the array already on the field with space-separated
                        // values, up to the shorter of the two lengths. An int[3] given 4 5 sets
                        // only its first two elements, so the policy must allocate the array
                        // itself.
                        if (fieldInfo.FieldType.IsArray)
                        {
                            System.Collections.IList arrayField = (System.Collections.IList)fieldInfo.GetValue(policyObject);
                            string[] elements = arg.Split(' ');

                            int arrayLength = Math.Min(elements.Length, arrayField.Count);
                            for(int k = 0; k < arrayLength; k++)
                            {
                                object elementObject = arrayField[k];
                                if(!SetArrayElementValue(ref elementObject, fieldInfo.FieldType.GetElementType(), elements[k]))
                                {
                                    // j matches the param field index, since paramIndex advances
                                    // with j.
                                    SolneZa.BSLog.GeneralError("[Interaction.Load] {0} param{1} error", data.policies[i].policyName, j);
                                }
                                else
                                {
                                    // Writes the boxed parsed value back into the array slot.
                                    arrayField[k] = elementObject;
                                }
                            }
                        }
                        else
                        {
                            if (!SetFieldValue(ref policyObject, fieldInfo, arg))
                            {
                                SolneZa.BSLog.GeneralError("[Interaction.Load] {0} param{1} error", data.policies[i].policyName, j);
                            }
                        }
                    }
                    this.mPolicies.Add((IPolicy)policyObject);
                }
            }

            return true;
        }

        /// <summary>
        /// Handles string, int and float fields. Any other type returns false, so Load logs it and
        /// the field keeps its value.
        /// </summary>
        protected static bool SetFieldValue(ref object obj, FieldInfo fieldInfo, string value)
        {
            if (fieldInfo.FieldType == typeof(string))
            {
                fieldInfo.SetValue(obj, value);
            }
            else if (fieldInfo.FieldType == typeof(int))
            {
                // int.Parse and float.Parse throw on bad text, and nothing in Load catches that.
                // Floats are read with the invariant culture.
                int i = int.Parse(value);
                fieldInfo.SetValue(obj, i);
            }
            else if (fieldInfo.FieldType == typeof(float))
            {
                float f = float.Parse(value, CultureInfo.InvariantCulture);
                fieldInfo.SetValue(obj, f);
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Puts the parsed value in obj rather than into a field, and the caller stores it in the
        /// array. Unsupported element types return false and leave the element as it was.
        /// </summary>
        protected static bool SetArrayElementValue(ref object obj, Type type, string value)
        {
            if (type == typeof(string))
            {
                obj = value;
            }
            else if (type == typeof(int))
            {
                int i = int.Parse(value);
                obj = i;
            }
            else if (type == typeof(float))
            {
                float f = float.Parse(value, CultureInfo.InvariantCulture);
                obj = f;
            }
            else
            {
                return false;
            }

            return true;
        }

        public void Unload()
        {

        }
    }
}
