/*
 * Reformats numeric text with a numeric format string set at construction, and hands any other
 * text back unchanged.
 */
namespace Talrotro.Util
{
    public class CustomFieldTypeFormatter : IFieldFormatter
    {
        private readonly string _formatString;

        public CustomFieldTypeFormatter(string formatString)
        {
            _formatString = formatString;
        }

        public string Format(string value)
        {
            try
            {
                double result;
                if (double.TryParse(value, out result))
                {
                    // A format string that double.ToString rejects raises FormatException, and the
                    // catch then returns the input text.
                    return result.ToString(_formatString);
                }
                return value;
            }
            catch
            {
                return value;
            }
        }
    }
}
