using System.Collections.Generic;

namespace Talrotro.Util
{
    /// <summary>
    /// Splits one line of comma-separated values.
    /// </summary>
    public interface ICSVReader
    {
        string[] GetCSVLine(string line);
    }

    /// <summary>
    /// Splits at commas outside double quotes and keeps each field verbatim (quotes and spaces
    /// included), so joining the fields with "," gives the line back. An empty line has no fields.
    /// </summary>
    public class CSVReader : ICSVReader
    {
        public string[] GetCSVLine(string line)
        {
            var fields = new List<string>();
            if (string.IsNullOrEmpty(line))
                return fields.ToArray();

            bool quoted = false;
            int start = 0;
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == '"')
                    quoted = !quoted;
                else if (line[i] == ',' && !quoted)
                {
                    fields.Add(line.Substring(start, i - start));
                    start = i + 1;
                }
            }
            fields.Add(line.Substring(start));
            return fields.ToArray();
        }
    }
}
