/*
 * Parses a formula of the form BLP|topic!ticker,[fields], with optional <indices>, (orientation)
 * and trailing options, into parts fixed at construction. REGEX splits the text into groups,
 * REGEX_Fields then splits and normalizes the field list, and REGEX_Options turns the options into
 * a case-insensitive dictionary. Orientation is added to that dictionary, and the ticker and the
 * rebuilt fields form UnnamedParams. Equality, hashing and ToString use only the original text.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Talrotro.Util
{
    public class ExcelDDEFormula
    {
        /// <summary>
        /// Regular expression <see cref="System.Text.RegularExpressions.Regex"/> to parse old format Excel formulae with '=BLP|topic!ticker, [field1],[field2].
        /// <para>This contains named captures groups refrerencing the topic: =BLP: "topic"; ticker: "ticker"; [field1],[field2]...: "fields".</para>
        /// </summary>
        private static readonly Regex REGEX = new Regex("=?BLP\\|(?<topic>.)!'?(?<ticker>[^,]*),\\s*(\\<(?<indices>.*)\\>\\s*)?\\[(?<fields>[^\\]]*)\\]\\s*(\\((?<orientation>.+)\\))?(,\\s*(?<options>[^']*))?'?", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// A field is either a double-quoted run, kept with its quotes and any commas inside, or
        /// the text up to the next comma; at a comma the second alternative matches empty.
        /// </summary>
        private static readonly Regex REGEX_Fields = new Regex("(?<field>\"[^\"]*\"|[^,]*)", RegexOptions.Compiled);
        /// <summary>
        /// Pairs are separated by whitespace; because \S+ is greedy, in a=b=c the key is a=b and
        /// the value is c.
        /// </summary>
        private static readonly Regex REGEX_Options = new Regex("(?<key>\\S+)=(?<value>\\S*)", RegexOptions.Compiled);
        private readonly string topic;
        private readonly string ticker;
        private readonly string fields;
        private readonly string indices;
        private readonly string orientation;
        private readonly string[] listFields;
        private readonly Dictionary<string, string> dictNamedParams;
        private readonly string[] listUnnamed;
        private readonly string szOriginalFormula;

        public ExcelDDEFormula(string formula) : this(formula, false)
        {
        }

        /// <summary>
        /// When REGEX does not match, every field stays null, so Fields, NamedParams and
        /// UnnamedParams return null and Field throws.
        /// </summary>
        public ExcelDDEFormula(string formula, bool throwOnPartialCapture)
        {
            szOriginalFormula = formula;

            Match Matched = REGEX.Match(formula);
            if (Matched.Success)
            {
                if (throwOnPartialCapture)
                {
                    // Only the length is compared, so unmatched text before the match counts too;
                    // for example, =1+BLP|... matches from BLP and throws.
                    if (Matched.Length != formula.Length) // if the regex capturing does not match the entire formula then it is compound formula
                    {
                        throw new System.ArgumentException("Compound formula is not supported");
                    }
                }

                // The topic group is a single character, upper-cased, so topic q gives the Name
                // BLP|Q.
                topic = Matched.Groups["topic"].Value.ToUpper();
                ticker = Matched.Groups["ticker"].Value.Trim();
                fields = Matched.Groups["fields"].Value;
                indices = Matched.Groups["indices"].Value.Trim();
                // Indices come from an optional <...> block after the ticker's comma and are
                // appended with a space: IBM US Equity with <1,3> becomes IBM US Equity 1,3.
                if (indices != "")
                {
                    ticker = ticker + " " + indices;
                }
                orientation = Matched.Groups["orientation"].Value.Trim();
                string options = Matched.Groups["options"].Value;

                //BUILD Fields
                string fieldMatch = fields;
                List<string> listFieldsMath = new List<string>();
                int counter = 0;
                // Each pass matches one field at counter and resumes one past its end, skipping
                // the comma. For PX LAST, BID this gives PX_LAST (index 0, length 7), then BID
                // from index 8, and counter 13 ends the loop. A trailing comma adds no field,
                // while A,,B keeps an empty middle entry.
                while (counter < fieldMatch.Length && (Matched = REGEX_Fields.Match(fieldMatch, counter)).Success)
                {
                    Group fieldGroup = Matched.Groups["field"];
                    // Spaces around '=' are removed first, so the space-to-underscore step turns a
                    // = b into a=b rather than a_=_b.
                    string fieldValue = Regex.Replace(fieldGroup.Value.Trim(), @"\s=\s", @"=");
                    listFieldsMath.Add(fieldValue.Replace(' ', '_'));
                    counter = fieldGroup.Index + fieldGroup.Length + 1;
                }

                this.listFields = listFieldsMath.ToArray();

                #region making fields string back from list of field string
                string comma = "";
                string allFields = "";
                // Rejoins the normalized fields with commas, so the fields string placed in
                // UnnamedParams matches Fields, e.g. PX_LAST,BID.
                System.Array.ForEach(this.listFields, (string item) =>
               {
                   allFields = allFields + comma + item;
                   comma = ",";
               });
                this.fields = allFields;
                #endregion making fields string back from list of field string

                // Build Options
                List<string> listParamsMatch = new List<string>();
                // Keys compare case-insensitively, so a repeated key, or an Orientation option
                // alongside a (...) suffix, makes Add throw ArgumentException.
                this.dictNamedParams = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
                counter = 0;
                while (counter < options.Length && (Matched = REGEX_Options.Match(options, counter)).Success)
                {
                    Group keyGroup = Matched.Groups["key"];
                    Group valueGroup = Matched.Groups["value"];
                    string key = keyGroup.Value.Trim();
                    string value = valueGroup.Value.Trim();
                    key.ToUpper();
                    this.dictNamedParams.Add(key, value);
                    listParamsMatch.Add(Matched.Groups[0].ToString());
                    counter = valueGroup.Index + valueGroup.Length + 1;
                }
                if (orientation != string.Empty)
                {
                    this.dictNamedParams.Add("Orientation", orientation);
                    listParamsMatch.Add("Orientation=" + orientation);
                }

                // Holds exactly two entries: the ticker, including any indices, and the rebuilt
                // field list.
                this.listUnnamed = new string[] { this.ticker, this.fields };
            }
        }

        public string Name
        {
            get
            {
                return "BLP|" + topic;
            }
        }

        public string Topic
        {
            get
            {
                return topic;
            }
        }

        public string Ticker
        {
            get
            {
                return ticker;
            }
        }

        public string Orientation
        {
            get
            {
                return orientation;
            }
        }

        public string[] Fields
        {
            get
            {
                return listFields;
            }
        }

        public string[] UnnamedParams
        {
            get
            {
                return listUnnamed;
            }
        }

        public Dictionary<string, string> NamedParams
        {
            get
            {
                return dictNamedParams;
            }
        }

        /// <summary>
        /// Returns defaultValue for an index past the end; a negative index still throws.
        /// </summary>
        public string Field(int index, string defaultValue)
        {
            if (index >= listFields.Length)
            {
                return defaultValue;
            }
            return listFields[index];
        }

        public override string ToString()
        {
            return szOriginalFormula;
        }

        #region Equality and Inequality

        public override bool Equals(object obj)
        {
            ExcelDDEFormula formula = obj as ExcelDDEFormula;
            if (formula == null)
            {
                return false;
            }

            // Equality is by exact original text, so formulas that differ only in case or spacing
            // are unequal even when they parse alike.
            return ToString() == formula.ToString();
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public static bool operator ==(ExcelDDEFormula first, ExcelDDEFormula second)
        {
            if ((object)first != null) return first.Equals(second);      // (x == null) = false
            if ((object)second != null) return second.Equals(first);   // (null == x) = false
            return true;								                // (null == null) = true
        }

        public static bool operator !=(ExcelDDEFormula first, ExcelDDEFormula second)
        {
            return !(first == second); // (x != null) = true, (null != x) = true, (null != null) = false
        }
        #endregion

        #region Private Utility

        /// <summary>
        /// Gets the quoted string.
        /// </summary>
        private static string GetQuotedString(string data)
        {
            const string Format = "\"{0}\"";
            return string.Format(Format, data);
        }
        #endregion
    }
}
