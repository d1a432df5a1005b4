using UnityEngine;

namespace SolneZa
{
    /// <summary>
    /// The settings of the Localization/LocGlobal prefab: the language used until the player
    /// chooses one, and the Resources folder holding one string table per language
    /// (StringFolder/&lt;code&gt;.json, a JSON object of key to text).
    /// </summary>
    public class LocGlobalComponent : MonoBehaviour
    {
        public LocLang DefaultLanguage = LocLang.English;
        public string StringFolder = "Localization";
    }
}
