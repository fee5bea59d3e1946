// Stand-in for I2 Localization (I2.Loc): languages and term tables come from the game's
// Resources/I2Languages.json or from a test; GetTermTranslation gives the current language's text.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// The data file is JSON: {"languages":["English","Spanish"],"terms":{"TermA":["Hello","Hola"]}},
    /// one translation per language in the languages' order. It is read on first use and again
    /// after EngineLoop.Reset.
    /// </summary>
    public static class LocalizationManager
    {
        private static readonly List<string> s_Languages = new List<string>();
        private static readonly Dictionary<string, string[]> s_Terms = new Dictionary<string, string[]>();
        private static readonly List<Localize> s_ActiveLocalizes = new List<Localize>();
        private static string s_CurrentLanguage;
        private static bool s_Loaded;

        static LocalizationManager()
        {
            EngineLoop.OnReset += Clear;
        }

        /// <summary>
        /// The language in use; the first language until another is set. Setting a language that
        /// is not known changes nothing. A change re-localizes every enabled Localize.
        /// </summary>
        public static string CurrentLanguage
        {
            get
            {
                EnsureLoaded();
                if (s_CurrentLanguage == null && s_Languages.Count > 0)
                {
                    s_CurrentLanguage = s_Languages[0];
                }
                return s_CurrentLanguage;
            }
            set
            {
                EnsureLoaded();
                if (!s_Languages.Contains(value) || value == CurrentLanguage)
                {
                    return;
                }
                s_CurrentLanguage = value;
                foreach (Localize localize in s_ActiveLocalizes.ToArray())
                {
                    localize.Apply();
                }
            }
        }

        public static List<string> GetAllLanguages()
        {
            EnsureLoaded();
            return new List<string>(s_Languages);
        }

        /// <summary>
        /// The term's text in the current language (or in overrideLanguage), or null when the term
        /// or its translation is missing. Right-to-left fixing and parameters are not applied.
        /// </summary>
        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            EnsureLoaded();
            string language = overrideLanguage ?? CurrentLanguage;
            string[] translations;
            if (Term == null || language == null || !s_Terms.TryGetValue(Term, out translations))
            {
                return null;
            }
            int index = s_Languages.IndexOf(language);
            if (index < 0 || index >= translations.Length)
            {
                return null;
            }
            return translations[index];
        }

        /// <summary>
        /// Not I2 API: adds a language after the known ones (a known one is left as it is).
        /// </summary>
        public static void AddLanguage(string language)
        {
            EnsureLoaded();
            if (!s_Languages.Contains(language))
            {
                s_Languages.Add(language);
            }
        }

        /// <summary>
        /// Not I2 API: sets a term's translations, one per language in the languages' order.
        /// </summary>
        public static void AddTerm(string term, params string[] translations)
        {
            EnsureLoaded();
            s_Terms[term] = (string[])translations.Clone();
        }

        internal static void Register(Localize localize)
        {
            if (!s_ActiveLocalizes.Contains(localize))
            {
                s_ActiveLocalizes.Add(localize);
            }
        }

        internal static void Unregister(Localize localize)
        {
            s_ActiveLocalizes.Remove(localize);
        }

        private static void EnsureLoaded()
        {
            if (s_Loaded)
            {
                return;
            }
            s_Loaded = true;
            TextAsset asset = Resources.Load<TextAsset>("I2Languages");
            if (asset == null || string.IsNullOrWhiteSpace(asset.text))
            {
                return;
            }
            JObject root = JObject.Parse(asset.text);
            JArray languages = root["languages"] as JArray;
            if (languages != null)
            {
                foreach (JToken language in languages)
                {
                    AddLanguage((string)language);
                }
            }
            JObject terms = root["terms"] as JObject;
            if (terms != null)
            {
                foreach (KeyValuePair<string, JToken> term in terms)
                {
                    AddTerm(term.Key, term.Value.ToObject<string[]>());
                }
            }
        }

        private static void Clear()
        {
            s_Languages.Clear();
            s_Terms.Clear();
            s_ActiveLocalizes.Clear();
            s_CurrentLanguage = null;
            s_Loaded = false;
        }
    }
}
