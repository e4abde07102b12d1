/*
 * Formats numeric text as a price with two decimals, grouping thousands from 10 upward; text that
 * is not a number is returned unchanged.
 */
namespace Talrotro.Util
{
    public class PriceFieldTypeFormatter : IFieldFormatter
    {
        public string Format(string value)
        {
            double result;
            if (double.TryParse(value, out result))
            {
                if (result < 10)
                {
                    // Between -1 and 1 the leading zero is kept, so 0.5 gives 0.50, while 0 skips
                    // this branch and prints .00.
                    if ((result > 0 && result < 1) || (result < 0 && result > -1))
                    {
                        return string.Format("{0:#0.00}", result);
                    }
                    return string.Format("{0:#.00}", result);

                }
                return string.Format("{0:0,0.00}", result);
            }
            return value;
        }
    }
}
