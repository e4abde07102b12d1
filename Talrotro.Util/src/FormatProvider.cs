/*
 * Picks the formatter for a field. A non-empty format string always wins and yields a custom
 * formatter; otherwise the field type chooses one of five built-in formatters.
 */
using System;
using ExpressData;

namespace Talrotro.Util
{
    public class FormatProvider
    {
        public static IFieldFormatter GetFieldFormat(TFieldFieldType fieldType, string formatString)
        {
            IFieldFormatter formatter = null;
            if (!String.IsNullOrEmpty(formatString))
            {
                formatter = new CustomFieldTypeFormatter(formatString);
            }
            else
            {
                TFieldFieldType fieldFieldType = fieldType;
                // Field types without a case here leave formatter null, and callers receive that
                // null. For example, eFFT_Price with a null format string gives a
                // PriceFieldTypeFormatter, but with "0.00" it gives a custom formatter.
                switch (fieldFieldType)
                {

                    case TFieldFieldType.eFFT_Percentage:
                        formatter = new PercentageFieldTypeFormatter();
                        break;
                    case TFieldFieldType.eFFT_Price:
                        formatter = new PriceFieldTypeFormatter();
                        break;
                    case TFieldFieldType.eFFT_Ratio:
                        formatter = new RatioFieldTypeFormatter();
                        break;
                    case TFieldFieldType.eFFT_PercentageWithSign:
                        formatter = new PercentageWithSignFieldTypeFormatter();
                        break;
                    case TFieldFieldType.eFFT_Rounded:
                        formatter = new RoundedFieldTypeFormatter();
                        break;
                }
            }
            return formatter;
        }
    }
}
