using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Talrotro.Util
{
    /// <summary>
    /// Languages of the terminal's services: the language names the services take, and whether a
    /// language can be used (typed and shown) on this machine.
    /// </summary>
    public static class LanguageUtil
    {
        public enum Language
        {
            ENGLISH,
            GERMAN,
            FRENCH,
            ITALIAN,
            SPANISH,
            PORTUGUESE,
            RUSSIAN,
            JAPANESE,
            KOREAN,
            CHINESE_SIMPLIFIED_CHINA,
            CHINESE_TRADITIONAL_TAIWAN
        }

        /// <summary>The culture of each language; Chinese by region, the others by language.</summary>
        private static readonly Dictionary<Language, string> Cultures = new Dictionary<Language, string>
        {
            { Language.ENGLISH, "en" }, { Language.GERMAN, "de" }, { Language.FRENCH, "fr" },
            { Language.ITALIAN, "it" }, { Language.SPANISH, "es" }, { Language.PORTUGUESE, "pt" },
            { Language.RUSSIAN, "ru" }, { Language.JAPANESE, "ja" }, { Language.KOREAN, "ko" },
            { Language.CHINESE_SIMPLIFIED_CHINA, "zh-CN" }, { Language.CHINESE_TRADITIONAL_TAIWAN, "zh-TW" }
        };

        /// <summary>The service language name of a culture, e.g. "GERMAN" for de-CH; ENGLISH when there is none.</summary>
        public static string GetGarnetoLanguageString(CultureInfo culture)
        {
            foreach (var pair in Cultures)
            {
                if (Matches(culture, pair.Value))
                {
                    return pair.Key.ToString();
                }
            }
            return Language.ENGLISH.ToString();
        }

        /// <summary>True when an input language of that language is installed on this machine.</summary>
        public static bool IsLanguageAvailable(Language language)
        {
            return InputLanguage.InstalledInputLanguages.Cast<InputLanguage>().Any(l => Matches(l.Culture, Cultures[language]));
        }

        private static bool Matches(CultureInfo culture, string name)
        {
            return name.Contains("-") ? culture.Name == name : culture.TwoLetterISOLanguageName == name;
        }
    }
}
