/*
 * Splits formula text at its next marker: an operator, comma, parenthesis, or a function name with
 * its opening parenthesis. Find reports the text before the marker, the marker and the rest, and
 * the parser calls it again on the rest. A quoted, square-bracketed or braced section is not a
 * marker; AdjustForOpenCloseMarkers and SkipOpenCloseMarkers step over it to its closer and call
 * Find again on what follows, so the section ends up inside the text before the next real marker.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Talrotro.Util.ExcelFormulaParser4.Enumerations;

namespace Talrotro.Util.ExcelFormulaParser4.Parser
{
    public class MarkerFinder
    {
        /// <summary>
        /// Two-character comparisons come first in the alternation so "&gt;=" is matched as one
        /// operator rather than "&gt;" followed by "=".
        /// </summary>
        private const string RexBinaryOperators = @">=|<=|<>";
        private const string RexUnaryOperators = @"[+\-*/&\^=<>]";
        private const string RexOperators = "(?'Op'" + RexBinaryOperators + "|" + RexUnaryOperators + ")";
        private const string RexDelimiters = "(?'Delimiter',)";
        private const string RexCloseParenthesis = @"(?'CloseP'\))";

        /// <summary>
        /// A function marker is a word followed by an opening parenthesis, for example "SUM ("
        /// including the space; it has its own regex and is not part of RegexCombined, which also
        /// leaves out closing brackets and braces.
        /// </summary>
        private const string RexFunctionOpen = @"(?'Func'\w+\s*\()";
        private const string RexQuote = @"(?'Quote'"")";
        private const string RexOpenBrace = @"(?'OpenBrace'\{)";
        private const string RexCloseBrace = @"(?'CloseBrace'\})";
        private const string RexOpenBracket = @"(?'OpenBracket'\[)";
        private const string RexCloseBracket = @"(?'CloseBracket'\])";
        private const string RexOpenParenthesis = @"(?'OpenP'\()";

        private static string RexCombined =
            string.Format(
                "({0}|{1}|{2}|{3}|{4}|{5}|{6})",
                RexOperators, RexDelimiters,
                RexQuote, RexOpenParenthesis, RexCloseParenthesis,
                RexOpenBracket,
                RexOpenBrace
                );

        static Regex RegexCombined = new Regex(RexCombined, RegexOptions.Compiled);
        static Regex RegexQuote = new Regex(RexQuote, RegexOptions.Compiled);
        static Regex RegexFunctionOpen = new Regex(RexFunctionOpen, RegexOptions.Compiled);

        // This method parses an expression into separate parts.
        // Quoted strings and bracketed or braced sections are stepped over as a whole.
        // If the closing marker is missing, the rest of the input is returned without a marker.
        public MarkerTypeEnum Find(string input, out string betweenMarker, out string szMarker, out string afterMarker, out string innerSkipped)
        {
            List<KeyValuePair<string, MarkerTypeEnum>> oMarkers = new List<KeyValuePair<string, MarkerTypeEnum>>()
            {
                new KeyValuePair<string, MarkerTypeEnum>("Op", MarkerTypeEnum.Operator),
                new KeyValuePair<string, MarkerTypeEnum>("Delimiter", MarkerTypeEnum.Delimiter),
                new KeyValuePair<string, MarkerTypeEnum>("Quote", MarkerTypeEnum.Quote),
                new KeyValuePair<string, MarkerTypeEnum>("OpenBracket", MarkerTypeEnum.OpenBracket),
                new KeyValuePair<string, MarkerTypeEnum>("OpenBrace", MarkerTypeEnum.OpenBrace),
                new KeyValuePair<string, MarkerTypeEnum>("OpenP", MarkerTypeEnum.OpenParenthesis),
                new KeyValuePair<string, MarkerTypeEnum>("CloseP", MarkerTypeEnum.CloseParenthesis),                
            };

            MarkerTypeEnum rv = MarkerTypeEnum.None;
            betweenMarker = szMarker = string.Empty;
            afterMarker = input;
            innerSkipped = string.Empty;

            var m = RegexCombined.Match(input);
            var m2 = RegexFunctionOpen.Match(input);
            int matchPos = 0;

            bool functionMarkerFound = false, unitaryMarkerFound = false;
            // Whichever match starts first wins: in SUM(A1) the function at index 0 beats the
            // parenthesis at index 3, while in A1+SUM(B1) the plus at index 2 beats the function
            // at index 3.
            if (m.Success && m2.Success)
            {
                if (m.Index < m2.Index)
                {
                    unitaryMarkerFound = true;
                }
                else
                {
                    functionMarkerFound = true;
                }
            }
            else
            {
                if (m.Success)
                {
                    unitaryMarkerFound = true;
                }
                if (m2.Success)
                {
                    functionMarkerFound = true;
                }
            }

            if (functionMarkerFound | unitaryMarkerFound)
            {
                if (unitaryMarkerFound)
                {
                    // Only one named group captures in a match, so the first entry with a capture
                    // gives the marker kind.
                    foreach (KeyValuePair<string, MarkerTypeEnum> marker in oMarkers.Where(marker => m.Groups[marker.Key].Captures.Count > 0))
                    {
                        rv = marker.Value;
                        matchPos = m.Index;
                        szMarker = m.Groups[marker.Key].Captures[0].Value;
                        break;
                    }

                    rv = AdjustForOpenCloseMarkers(rv, input, ref betweenMarker, ref szMarker, ref afterMarker, ref innerSkipped, ref matchPos);
                }
                else if (functionMarkerFound)
                {
                    rv = MarkerTypeEnum.FunctionOpen;
                    matchPos = m2.Index;
                    szMarker = m2.Groups["Func"].Captures[0].Value;
                }

                // For quoted or bracketed sections AdjustForOpenCloseMarkers has moved matchPos to
                // the next real marker, so these two lines cut the original input there, with
                // szMarker now holding that later marker.
                betweenMarker = input.Substring(0, matchPos);
                afterMarker = input.Substring(betweenMarker.Length + szMarker.Length);
            }
            else
            {
                // With no marker at all, the whole input is the text before the end, and None
                // tells the parser to stop.
                betweenMarker = input;
            }

            return rv;
        }


        /// <summary>
        /// Only quotes, opening brackets and opening braces are changed; any other marker is
        /// returned as found. For a quoted a,b followed by ,C1: captureGroup is the one-character
        /// opening quote, the closing quote ends the skipped text a,b, and Find on ,C1 returns
        /// Delimiter with empty text; betweenMarker becomes a,b plus the quote, four characters, so
        /// matchPos = 1 + 4 = 5, the comma's index.
        /// </summary>
        private MarkerTypeEnum AdjustForOpenCloseMarkers(MarkerTypeEnum found, string input, ref string betweenMarker, ref string szMarker, ref string afterMarker, ref string innerSkipped, ref int matchPos)
        {
            innerSkipped = string.Empty;

            string captureGroup = string.Empty;

            Regex rex;
            string closeMarkerName;
            switch (found)
            {
                case MarkerTypeEnum.Quote:
                    rex = RegexQuote;
                    closeMarkerName = "Quote";
                    break;

                case MarkerTypeEnum.OpenBracket:
                    rex = new Regex(RexCloseBracket);
                    closeMarkerName = "CloseBracket";
                    break;

                case MarkerTypeEnum.OpenBrace:
                    rex = new Regex(RexCloseBrace);
                    closeMarkerName = "CloseBrace";
                    break;

                default:
                    return found;
            }

            betweenMarker = input.Substring(0, matchPos);
            afterMarker = input.Substring(betweenMarker.Length + szMarker.Length);

            captureGroup = betweenMarker + szMarker;

            found = SkipOpenCloseMarkers(rex, closeMarkerName, afterMarker, ref betweenMarker, ref szMarker, ref afterMarker, ref innerSkipped);

            // When the closer is missing, betweenMarker holds everything after the opener, so
            // matchPos reaches the end of the input and szMarker is empty.
            matchPos = captureGroup.Length + betweenMarker.Length;

            return found;
        }


        /// <summary>
        /// Recursion lets sections chain: in a string holding a doubled quote, such as a""b
        /// followed by ,1, the text a is skipped, Find meets the quote before b and skips again,
        /// and both pieces join into one text before the comma. The innerSkipped of nested calls is
        /// discarded, so it holds only this call's skipped content.
        /// </summary>
        private MarkerTypeEnum SkipOpenCloseMarkers(Regex regex, string closeMarkerName, string input, ref string betweenMarker, ref string szMarker, ref string afterMarker, ref string innerSkipped)
        {
            var m = regex.Match(input);
            if (m.Success)
            {
                string closer = m.Groups[closeMarkerName].Captures[0].Value;

                string skipped = input.Substring(0, m.Index);
                innerSkipped = skipped;

                int i = closer.Length;
                afterMarker = input.Substring(skipped.Length + i);

                string ignore;
                var rv = Find(afterMarker, out betweenMarker, out szMarker, out afterMarker, out ignore);
                betweenMarker = skipped + closer + betweenMarker;
                return rv;
            }

            betweenMarker = input;
            szMarker = string.Empty;
            afterMarker = string.Empty;

            return MarkerTypeEnum.None;
        }
    }
}
