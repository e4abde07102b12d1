/*
 * Both helpers trim whitespace and then check the two end characters: Trim drops one character
 * from each end when both equal the same character of trimCharacters, and IsQuoted tests both ends
 * for a double quote; text under two characters never qualifies.
 */
using System.Linq;

namespace Talrotro.Util.ExcelFormulaParser4.Extensions
{
    public static class StringExtensions
    {
        public static string Trim(this string s, string trimCharacters)
        {
            s = s.Trim();
            if (s.Length >= 2 &&
                trimCharacters.Any(tc => s.First() == tc && s.Last() == tc))
            {
                return s.Substring(1, s.Length - 2);
            }
            return s;
        }

        public static bool IsQuoted(this string s)
        {
            s = s.Trim();
            return s.Length >= 2 && s.First() == '\"' && s.Last() == '\"';
        }
    }
}
