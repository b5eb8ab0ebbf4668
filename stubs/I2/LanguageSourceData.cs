// Stand-in for I2 Localization's LanguageSourceData (I2.Loc): a language source with its languages and a translation per language for each term.
using System.Collections.Generic;

namespace I2.Loc
{
    public class LanguageSourceData
    {
        internal readonly List<string> Languages = new List<string>();
        readonly Dictionary<string, Dictionary<string, string>> terms = new Dictionary<string, Dictionary<string, string>>();

        internal void AddLanguage(string language) { if (!Languages.Contains(language)) Languages.Add(language); }

        internal void SetTranslation(string term, string language, string text)
        {
            AddLanguage(language);
            if (!terms.TryGetValue(term, out var byLanguage)) terms[term] = byLanguage = new Dictionary<string, string>();
            byLanguage[language] = text;
        }

        internal bool TryGetTranslation(string term, string language, out string text)
        {
            text = null;
            return term != null && terms.TryGetValue(term, out var byLanguage) && byLanguage.TryGetValue(language, out text) && !string.IsNullOrEmpty(text);
        }
    }
}
