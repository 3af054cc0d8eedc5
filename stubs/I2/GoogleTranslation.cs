// Stand-in for I2 Localization's GoogleTranslation (I2.Loc): only the two case helpers the game
// calls (no online translation).
using System.Globalization;

namespace I2.Loc
{
    public static class GoogleTranslation
    {
        /// <summary>First letter upper case, the rest as it is ("select car" → "Select car").</summary>
        public static string UppercaseFirst(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            return char.ToUpper(s[0]) + s.Substring(1);
        }

        /// <summary>Each word's first letter upper case, the rest lower case; all-capital words (acronyms) stay.</summary>
        public static string TitleCase(string s)
        {
            return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(s);
        }
    }
}
