/*
 * Holds a mutable double scale factor, using NaN as the marker for an invalid factor and 1.0 as
 * the default value.
 */
using System;
using System.Globalization;

namespace Talrotro.Util.Api.DataTypes
{
  public sealed class ScalingFactor
  {
    private double _doubleValue;
    private static readonly double DEFAULT_VALUE = 1.0;
    private static readonly double INVALID_VALUE = double.NaN;

    public ScalingFactor(double value) => ResetValue(value);

    /// <summary>
    /// Double.Equals treats NaN as equal to NaN, unlike ==, so this reports false exactly when the
    /// stored value is NaN.
    /// </summary>
    public bool IsScalingFactorValid => !InvalidValue.Equals(_doubleValue);

    public double Value => _doubleValue;

    public string CultureInvariantStringValue => _doubleValue.ToString((IFormatProvider) CultureInfo.InvariantCulture);

    public static double DefaultValue => DEFAULT_VALUE;

    public static double InvalidValue => INVALID_VALUE;

    public static bool TryParseStringValue(string strValue, bool invariantCulture, out double doubleValue)
    {
      CultureInfo cultureInfo = invariantCulture ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;
      // Thousands separators and exponents are rejected, so "1e3" fails; with CurrentCulture the
      // decimal mark follows the user's locale.
      return double.TryParse(strValue, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, (IFormatProvider) cultureInfo, out doubleValue);
    }

    public void ResetValue(double value) => _doubleValue = value;
  }
}
