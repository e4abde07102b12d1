/*
 * Formats numeric text to three decimals followed by a literal % sign, without scaling by 100, and
 * groups thousands from 10 upward; other text is returned as is.
 */
namespace Talrotro.Util
{
    public class PercentageWithSignFieldTypeFormatter : IFieldFormatter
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
                        // 0.25 prints 0.250%, while zero falls to the next line and prints .000%.
                        return string.Format("{0:#0.000}{1}", result, "%");
                    }
                    return string.Format("{0:#.000}{1}", result, "%");
                }
                return string.Format("{0:0,0.000}{1}", result, "%");

            }
            return value;
        }
    }
}
