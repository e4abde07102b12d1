using System.Text.RegularExpressions;

namespace Talrotro.Util.Collections
{
    /// <summary>
    /// Parses either list of name value pairs, or parallel sequence of a list of names and
    /// a list of values
    ///
    /// For:
    /// "foo=bar;tap=tip;", "tip=";
    /// KeyValue will be:
    ///  foo=bar
    ///  tap=tip
    ///  tip=
    ///
    /// For:
    /// "foo;tap", "bar;tip";
    /// KeyValue will be:
    ///  foo=bar
    ///  tap=tip
    ///         
    /// </summary>
    public class NamedParamsReader : IKeyValueReader
    {
        /// <summary>
        /// Pairs may be separated by commas, semicolons or newlines.
        /// </summary>
        static readonly Regex REGEX_FullSplit = new Regex(@"[,;\n]", RegexOptions.Multiline | RegexOptions.Compiled);
        /// <summary>
        /// A set containing '=' or that is blank is read as name=value pairs; otherwise it is a
        /// names line followed by a values line.
        /// </summary>
        static readonly Regex REGEX_IsSequence = new Regex(@"=|^\s*$", RegexOptions.Compiled );
        readonly IStringList paramSets;
        int currentSet;
        IKeyValueReader currentReader;

        public NamedParamsReader(IStringList paramSets)
        {
            this.paramSets = paramSets;
            this.currentSet = 0;
            this.currentReader = null; // MoveNext must have been called before referring to Current 
        }

        public KeyValue Current
        {
            get { return currentReader.Current; }
        }

        public bool MoveNext()
        {
            if (currentReader != null && currentReader.MoveNext())
            {
                return true;
            }

            int max = paramSets.Count;
            while (currentSet < max)
            {
                string normal = paramSets[currentSet];
                if (REGEX_IsSequence.IsMatch(normal))
                {
                    currentReader = new KeyEqualsValueReader(REGEX_FullSplit.Split(normal));
                    currentSet += 1;
                }
                else
                {
                    // Hmmm, had to use two consecutive lines like this.  Because there is a currentSet increment
                    // done on the next lines.  That doesn't look right. we actually have to take paramSets[currentSet+1]
                    // WITHOUT incrementing the currentSet, so that we check it out completely.
                    if (currentSet + 1 >= max)
                    {
                        throw new KeyValueReaderException();
                    }
                    string values = this.paramSets[currentSet + 1];
                    currentReader = new KeyValueArraysReader(REGEX_FullSplit.Split(normal), REGEX_FullSplit.Split(values));
                    currentSet += 2;
                }
                // An empty set moves on to the next one, so MoveNext returns false only when every
                // set is used up.
                if (currentReader.MoveNext())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
