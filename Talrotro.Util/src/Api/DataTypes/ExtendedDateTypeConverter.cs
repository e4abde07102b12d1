/*
 * Lets designers and property grids handle ExtendedDate as text. Strings convert in through
 * ExtendedDate.Parse and out either as a short date or as the compact code. For code serialization
 * it produces an InstanceDescriptor that calls the string constructor with ToString's output,
 * which parses back to an equal value.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;

namespace Talrotro.Util.Api.DataTypes
{
    internal sealed class ExtendedDateTypeConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is ExtendedDate)
            {
                if (destinationType == typeof(string))
                {
                    ExtendedDate wrapper = (ExtendedDate)value;
                    // A value that is not extended always has an anchor, because one with neither
                    // part is Today, and Today counts as extended. Such values print with the
                    // current culture's short date.
                    if (!wrapper.IsExtended)
                    {
                        return wrapper.Anchor.Date.ToShortDateString();
                    }
                    else
                    {
                        return wrapper.ToString();
                    }
                }
                else
                {
                    if (destinationType == typeof(InstanceDescriptor))
                    {
                        ConstructorInfo ci = typeof(ExtendedDate).GetConstructor(new Type[] { typeof(String) });
                        ExtendedDate wrapper = (ExtendedDate)value;
                        // Uses ToString rather than the short date, so the generated constructor
                        // call gets the yyyyMMdd form that Parse reads back; Today becomes an
                        // empty string.
                        return new InstanceDescriptor(ci, new object[] { wrapper.ToString() });
                    }
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Empty text yields the shared Today instance.
                return ExtendedDate.Parse(value.ToString());
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
