/*
 * Declares I2.Loc's language-data, plural, spreadsheet-update and translation enums.
 */
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// Each value is a single bit (0x01, 0x02, 0x04).
    /// </summary>
    public enum eLanguageDataFlags
    {
        DISABLED = 0x01,
        KEEP_LOADED = 0x02,
        NOT_LOADED = 0x04
    }

    public enum ePluralType
    {
        Zero,
        One,
        Two,
        Few,
        Many,
        Plural
    }

    public enum eSpreadsheetUpdateMode { None, Replace, Merge, AddNewTerms };

    /// <summary>
    /// Stored in one byte; values start at 1, so 0 names no member.
    /// </summary>
    public enum TranslationFlag : byte
    {
        Normal = 0x1,
        AutoTranslated = 0x2
    }
}
