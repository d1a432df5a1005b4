using System.Collections;
using System.Collections.Generic;
using LitJson;
using TsiU;
using UnityEngine;
using COW;

namespace SolneZa
{
    /// <summary>
    /// The game's text in the current language. Init reads the language's string table (named by
    /// the LocGlobal prefab); DoLoc answers a key's text, or the key itself when the table lacks
    /// it. The chosen language is kept in PlayerPrefs.
    /// </summary>
    public class LocManager : TSingleton<LocManager>
    {
        private const string PREF_KEY_LANG = "Loc.Language";

        private LocGlobalComponent m_Global;
        private LocLang m_CurrentLanguage = LocLang.None;
        private readonly Dictionary<string, string> m_Strings = new Dictionary<string, string>();
        private readonly List<LocComponent> m_Components = new List<LocComponent>();

        public LocLang CurrentLanguage
        {
            get { return m_CurrentLanguage; }
        }

        /// <summary>
        /// With LocLang.None the saved language is used, or the prefab's default.
        /// </summary>
        public void Init(LocGlobalComponent global, LocLang lang)
        {
            m_Global = global;
            if (lang == LocLang.None || lang == LocLang.eInvalid)
            {
                lang = GetLocLangSetting();
            }
            LoadLanguage(lang);
        }

        /// <summary>
        /// The saved language, or the default one when none is saved.
        /// </summary>
        public LocLang GetLocLangSetting()
        {
            LocLang saved = LocLangConvert.GetLocLang(PlayerPrefs.GetString(PREF_KEY_LANG, string.Empty));
            if (saved != LocLang.eInvalid)
            {
                return saved;
            }
            return m_Global != null ? m_Global.DefaultLanguage : LocLang.English;
        }

        /// <summary>
        /// Switches the text to lang, saves the choice, refreshes every LocComponent and sends
        /// LANGUAGE_CHANGE to the current game.
        /// </summary>
        public void SetAndSaveLocLang(LocLang lang)
        {
            if (lang == LocLang.None || lang == LocLang.eInvalid)
            {
                return;
            }
            PlayerPrefs.SetString(PREF_KEY_LANG, LocLangConvert.GetAbbr(lang));
            PlayerPrefs.Save();
            LoadLanguage(lang);

            LocComponent[] components = m_Components.ToArray();
            for (int i = 0; i < components.Length; i++)
            {
                if (components[i] != null)
                {
                    components[i].Process();
                }
            }
            if (GameFacade.CurrentGame != null)
            {
                GameFacade.DispatchEvent(EventID.LANGUAGE_CHANGE);
            }
        }

        public bool HasLocKey(string key)
        {
            return key != null && m_Strings.ContainsKey(key);
        }

        /// <summary>
        /// The text of key, with {0}, {1}... filled from args.
        /// </summary>
        public string DoLoc(string key, params object[] args)
        {
            string text;
            if (key == null || !m_Strings.TryGetValue(key, out text))
            {
                return key;
            }
            if (args != null && args.Length > 0)
            {
                return string.Format(text, args);
            }
            return text;
        }

        internal void AddComponent(LocComponent component)
        {
            if (!m_Components.Contains(component))
            {
                m_Components.Add(component);
            }
        }

        internal void RemoveComponent(LocComponent component)
        {
            m_Components.Remove(component);
        }

        private void LoadLanguage(LocLang lang)
        {
            m_CurrentLanguage = lang;
            m_Strings.Clear();
            string folder = m_Global != null ? m_Global.StringFolder : "Localization";
            string path = folder + "/" + LocLangConvert.GetAbbr(lang);
            TextAsset table = Resources.Load(path, typeof(TextAsset)) as TextAsset;
            if (table == null)
            {
                Debugger.LogError("[LocManager] no string table " + path);
                return;
            }
            JsonData data = JsonMapper.ToObject(table.text);
            foreach (DictionaryEntry entry in (IDictionary)data)
            {
                m_Strings[(string)entry.Key] = entry.Value.ToString();
            }
        }
    }
}
