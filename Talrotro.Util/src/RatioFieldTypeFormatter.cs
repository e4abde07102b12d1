/*
 * Formats numeric text to two decimals, using thousands separators from 10 upward and below -10;
 * other text comes back unchanged.
 */
namespace Talrotro.Util
{
    public class RatioFieldTypeFormatter : IFieldFormatter
    {
        public string Format(string value)
        {
            double result;
            if (double.TryParse(value, out result))
            {
                if (result < 10)
                {
                    if ((result > 0 && result < 1) || (result < 0 && result > -1))
                    {
                        return string.Format("{0:#0.00}", result);
                    }
                    // So -1234.5 prints -1,234.50, while -10 itself and -5 fall to #.00 and print
                    // -10.00 and -5.00.
                    if (result < -10)
                    {
                        return string.Format("{0:0,0.00}", result);
                    }
                    return string.Format("{0:#.00}", result);

                }
                return string.Format("{0:0,0.00}", result);
            }
            return value;
        }
    }
}
