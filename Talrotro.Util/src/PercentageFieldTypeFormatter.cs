/*
 * Formats numeric text to four decimals, grouping thousands only from 10 upward; other text is
 * returned unchanged.
 */
namespace Talrotro.Util
{
    public class PercentageFieldTypeFormatter : IFieldFormatter
    {
        public string Format(string value)
        {
            double result;
            if (double.TryParse(value, out result))
            {
                if (result < 10)
                {
                    // Values strictly between -1 and 1 keep a leading zero, so 0.5 gives 0.5000.
                    // Under #.0000, zero prints .0000 and -1500 prints -1500.0000 ungrouped.
                    if ((result > 0 && result < 1) || (result < 0 && result > -1))
                    {
                        return string.Format("{0:#0.0000}", result);
                    }
                    return string.Format("{0:#.0000}", result);
                }
                else
                {
                    return string.Format("{0:0,0.0000}", result);
                }
            }
            return value;
        }
    }
}
