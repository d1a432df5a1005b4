/*
 * Builds display names from first- and last-name lists that are loaded once from config data when
 * the class is first used. A random name and an index-based repeatable name are offered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using SolneZa;
using TsiU;

namespace COW
{
    class PlayerNickNameGen
    {
        static readonly List<FirstNameData> firstNameList = TSingleton<ConfigDataManager>.instance.GetDataList<FirstNameData>();
        static readonly List<LastNameData> lastNameList = TSingleton<ConfigDataManager>.instance.GetDataList<LastNameData>();

        public static string GetRandomNickName()
        {
            return string.Format("{0} {1}", firstNameList[UnityEngine.Random.Range(0, firstNameList.Count)].Name, lastNameList[UnityEngine.Random.Range(0, lastNameList.Count)].Name);
        }

        /// <summary>
        /// 使用id取一个由固定名字组成的名字
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public static string GetNickNameSafe(uint idx)
        {
            // The unsigned id is cast to int, and Abs turns ids above int.MaxValue back positive
            // before the modulo. Example: idx 7 with 5 first names and 3 last names picks first[2]
            // and last[1].
            int iidx = Mathf.Abs((int)idx);

            return string.Format("{0} {1}", firstNameList[iidx % firstNameList.Count].Name, lastNameList[iidx % lastNameList.Count].Name);
        }
    }
}
