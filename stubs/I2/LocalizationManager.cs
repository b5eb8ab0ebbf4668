// Stand-in for I2 Localization's LocalizationManager (I2.Loc): keeps the current language and looks terms up in the registered language sources.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        internal static readonly List<LanguageSourceData> Sources = new List<LanguageSourceData>();
        static string current;

        static LocalizationManager() { Engine.Resetting += Reset; }

        // The language set last, or the first language of the sources while none is set; a language that no source has is not taken.
        public static string CurrentLanguage
        {
            get { if (current != null) return current; var all = GetAllLanguages(); return all.Count > 0 ? all[0] : ""; }
            set { string l = Supported(value); if (l != null) current = l; }
        }

        static string Supported(string language)
        {
            if (string.IsNullOrEmpty(language)) return null;
            var all = GetAllLanguages();
            return all.Find(l => string.Equals(l, language, StringComparison.OrdinalIgnoreCase))
                ?? all.Find(l => l.StartsWith(language + " (", StringComparison.OrdinalIgnoreCase));
        }

        public static List<string> GetAllLanguages(bool SkipDisabled = true)
        {
            var all = new List<string>();
            foreach (var s in Sources)
                foreach (var l in s.Languages) if (!all.Contains(l)) all.Add(l);
            return all;
        }

        // A term with no translation answers "" (not null), since the game's callers format and concatenate the result.
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthAtRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null, bool allowLocalizedParameters = true)
        {
            string language = overrideLanguage ?? CurrentLanguage;
            foreach (var s in Sources)
                if (s.TryGetTranslation(Term, language, out string text)) return text;
            return "";
        }

        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthAtRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null, bool allowLocalizedParameters = true)
            => GetTranslation(Term, FixForRTL, maxLineLengthAtRTL, ignoreRTLnumbers, applyParameters, localParametersRoot, overrideLanguage, allowLocalizedParameters);

        internal static void Reset() { Sources.Clear(); current = null; }
    }
}
