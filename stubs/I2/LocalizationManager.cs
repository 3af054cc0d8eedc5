// Stand-in for I2 Localization's LocalizationManager (I2.Loc): terms per language read from the
// data file Resources/I2Languages.json ({ "English": { "TERM": "text", ... }, "Spanish": { ... } }),
// the current language, and the event raised when it changes.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public delegate void OnLocalizeCallback();

        public static event OnLocalizeCallback OnLocalizeEvent;

        private static Dictionary<string, Dictionary<string, string>> s_languages;
        private static string s_currentLanguage = "English";

        private static Dictionary<string, Dictionary<string, string>> languages
        {
            get
            {
                if (s_languages == null)
                {
                    var data = Resources.Load<TextAsset>("I2Languages");
                    s_languages = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(data.text);
                }
                return s_languages;
            }
        }

        /// <summary>Setting a different language raises OnLocalizeEvent.</summary>
        public static string CurrentLanguage
        {
            get { return s_currentLanguage; }
            set
            {
                if (s_currentLanguage == value) return;
                s_currentLanguage = value;
                if (OnLocalizeEvent != null) OnLocalizeEvent();
            }
        }

        /// <summary>
        /// The term's text in the current (or override) language; false when that language lacks
        /// the term. The RTL and parameter options change nothing (no right-to-left languages or
        /// parameters in the data).
        /// </summary>
        public static bool TryGetTermTranslation(string Term, out string Translation, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            Translation = null;
            Dictionary<string, string> terms;
            return languages.TryGetValue(overrideLanguage ?? CurrentLanguage, out terms) && terms.TryGetValue(Term, out Translation);
        }
    }
}
