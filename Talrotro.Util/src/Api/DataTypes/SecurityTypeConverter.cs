/*
 * Type converter between string and Security. Any string becomes new Security(name); a Security
 * converted to string yields its FullName. Every other source type, destination type or value goes
 * to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Talrotro.Util.Api.DataTypes
{
    /// <summary>
    /// Converts between a security name and a <see cref="Security"/> (property grids, settings).
    /// </summary>
    public class SecurityTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string name = value as string;
            // Any string, even an empty one, reaches the Security constructor; this converter adds
            // no check of its own.
            return name != null ? new Security(name) : base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            Security security = value as Security;
            // A null value, or an object that is not a Security, falls through to the base
            // conversion even when the destination is string.
            if (destinationType == typeof(string) && security != null)
                return security.FullName;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
