/*
 * Rounds numeric text to a whole number without grouping, so 1234.7 gives 1235; other text is
 * returned unchanged.
 */
namespace Talrotro.Util
{
    public class RoundedFieldTypeFormatter : IFieldFormatter
    {
        public string Format(string value)
        {
            double result;
            if (double.TryParse(value, out result))
            {
                return string.Format("{0:#0.}", result);
            }
            return value;
        }
    }
}
