/*
 * Combines an optional DateAnchor with an optional DateOffset into one value that is fixed,
 * relative, or "today" when both parts are absent. Parse matches a single pattern holding both
 * anchor and offset groups. It passes the same Match to DateAnchor.ParseInternal and
 * DateOffset.ParseInternal, and falls back to DateTime.Parse when the pattern fails. ToString
 * writes the anchor followed by the offset, or an empty string for today, which Parse maps back to
 * Today. The static code tables and helpers translate between single-letter codes and the
 * CalendarType and PeriodUnit enums for all three classes.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Talrotro.Util.Api.DataTypes
{
    [TypeConverter(typeof(Talrotro.Util.Api.DataTypes.ExtendedDateTypeConverter))]
    public sealed class ExtendedDate : ICloneable
    {
        /// <summary>
        /// The anchor pattern followed by the offset pattern, each optional, using the same group
        /// names DateAnchor and DateOffset read; for example 20230115+1CM or CQ22023-2AD.
        /// </summary>
        internal const string ValidationRegex = "^(?<Anchor>(?<A1>\\d{4}\\d{2}\\d{2})|(?<A2>\\d{2}/\\d{2}/\\d{4})|(?<A3>SD|ED|LRP)|(?<A4>(?<AT>[CF])(?:(?<AU>Q)(?<AC>[1234])|(?<AU>S)(?<AC>[12])|(?:(?<AU>Y)(?<AC>1)|(?<AU>Y)))(?<AY>\\d{4})))?(?<Offset>(?<OD>[+-])(?<OC>\\d{0,5})(?:(?<OT>[AC])(?<OU>[DWMQSY])|(?<OT>F)(?<OU>[QSY])))?$";
        /// <summary>
        /// Indexed by the enum's numeric value in both directions, so the enum values must match
        /// these positions. Position 0 is "*", which is what the zero value prints as.
        /// </summary>
        static String[] TypeCodes = new String[] { "*", "A", "C", "F" };
        static String[] UnitCodes = new String[] { "*", "D", "W", "M", "Q", "S", "Y" };
		/// <summary>
		/// Holds neither anchor nor offset; Parse returns this same instance for null or empty
		/// text.
		/// </summary>
		public static readonly ExtendedDate Today = new ExtendedDate();
		DateAnchor _anchor;
        DateOffset _offset;

        public ExtendedDate() : this((DateAnchor)null, (DateOffset)null)
        {
        }

        public ExtendedDate(DateTime date) : this(new DateAnchor(date), (DateOffset)null)
        {
        }

        public ExtendedDate(Int32 year, Int32 month, Int32 day) : this(new DateAnchor(year, month, day), (DateOffset)null)
        {
        }

        public ExtendedDate(String date) : this(ExtendedDate.Parse(date))
        {
        }

        /// <summary>
        /// Shares the other instance's anchor and offset objects instead of copying them, and Clone
        /// does the same.
        /// </summary>
        public ExtendedDate(ExtendedDate other)
        {
            _anchor = other._anchor;
            _offset = other._offset;
        }

        public ExtendedDate(DateAnchor anchor) : this(anchor, (DateOffset)null)
        {
        }

        public ExtendedDate(DateOffset offset) : this((DateAnchor)null, offset)
        {
        }

        public ExtendedDate(DateAnchor anchor, DateOffset offset)
        {
            _anchor = anchor;
            _offset = offset;
        }

        public DateAnchor Anchor
        {
            get { return _anchor; }
        }

        public DateOffset Offset
        {
            get { return _offset; }
        }

        public bool IsRelative
        {
            get { return IsFixed == false; }
        }

        public bool IsFixed
        {
            // Fixed means no offset, whatever the anchor, so Today is fixed as well.
            get { return this.Offset == null; }
        }

        public bool IsToday
        {
            get { return this.Anchor == null && this.Offset == null; }
        }

        public bool IsExtended
        {
            get
            {
                bool extended = false;
                if (this.Offset != null)
                {
                    extended = true;
                }
                else if (this.Anchor != null && this.Anchor.CalendarType != default(CalendarType))
                {
                    extended = true;
                }
                else if (this == ExtendedDate.Today || DateAnchor.Start.Equals(this.Anchor) || DateAnchor.End.Equals(this.Anchor))
                {
                    extended = true;
                }

                return extended;
            }
        }

        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (this.GetType() != obj.GetType())
            {
                return false;
            }

            ExtendedDate o = (ExtendedDate)obj;

            // Today equals only Today. After that, a mismatch in any flag ends the comparison
            // before the parts are compared.
            if (o.IsToday == true && this.IsToday == true)
            {
                return true;
            }
            if (o.IsToday != this.IsToday)
            {
                return false;
            }

            if (o.IsFixed != this.IsFixed)
            {
                return false;
            }
            if (o.IsExtended != this.IsExtended)
            {
                return false;
            }

            // Object.Equals handles a null on either side, then defers to DateAnchor.Equals, which
            // compares printed forms.
            if (Object.Equals(this.Anchor, o.Anchor) == false)
            {
                return false;
            }

            if (Object.Equals(this.Offset, o.Offset) == false)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // XOR of the parts' hashes, which gives 0 for Today. Equal values have equal parts and
            // therefore equal hashes.
            int hashCode = 0;
            if (this.Anchor != null)
            {
                hashCode = this.Anchor.GetHashCode();
            }
            if (this.Offset != null)
            {
                hashCode = hashCode ^ this.Offset.GetHashCode();
            }
            return hashCode;
        }

        public static bool operator ==(Talrotro.Util.Api.DataTypes.ExtendedDate a1, Talrotro.Util.Api.DataTypes.ExtendedDate a2)
        {
            // Object.Equals checks reference identity and nulls before calling Equals, so
            // comparing against null never throws.
            return Object.Equals(a1, a2);
        }

        public static bool operator !=(Talrotro.Util.Api.DataTypes.ExtendedDate a1, Talrotro.Util.Api.DataTypes.ExtendedDate a2)
        {
            return (a1 == a2) == false;
        }

        public override String ToString()
        {
            if (this.IsToday)
            {
                // Empty text is what Parse turns back into Today.
                return String.Empty;
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                if (Anchor != null)
                {
                    sb.Append(Anchor.ToString("yyyyMMdd"));
                }
                if (this.Offset != null)
                {
                    sb.Append(this.Offset.ToString());
                }
                return sb.ToString();
            }
        }

        public static bool TryParse(String val, out ExtendedDate extendedDate)
        {
            extendedDate = null;
            try
            {
                extendedDate = ExtendedDate.Parse(val);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static ExtendedDate Parse(String val)
        {
            // Null or empty text returns the shared Today. White space alone gets past this check
            // but matches with both groups empty, yielding a new instance that still equals Today.
            if (val == null || val.Length < 1)
            {
                return Today;
            }

            // all input is ASCII
            Match m = Regex.Match(TrimAllWhiteSpace(val.ToUpper(CultureInfo.InvariantCulture)), ValidationRegex);
            if (m.Success == false)
            {
                try
                {
                    // The fallback parses the original, untrimmed text with the current culture.
                    // Any failure here, including DateAnchor's year check, becomes
                    // FormatException.
                    return new ExtendedDate(DateTime.Parse(val));
                }
                catch
                {
                    throw new FormatException("Invalid Extended Date Format");
                }
            }

            DateAnchor anchor = null;
            // A group counts as present only when it captured text, since an unmatched optional
            // group has an empty Value.
            if (m.Groups["Anchor"].Value.Length > 0)
            {
                anchor = DateAnchor.ParseInternal(m);
            }

            DateOffset offset = null;
            if (m.Groups["Offset"].Value.Length > 0)
            {
                offset = DateOffset.ParseInternal(m);
            }

            return new ExtendedDate(anchor, offset);
        }

        public Object Clone()
        {
            return new ExtendedDate(this);
        }

        internal static CalendarType GetCalendarType(String s)
        {
            // An unknown code makes IndexOf return -1, which is cast straight to the enum.
            return (CalendarType)Array.IndexOf(TypeCodes, s);
        }

        internal static String GetCalendarType(CalendarType type)
        {
            return TypeCodes[(byte)type];
        }

        internal static PeriodUnit GetPeriodUnit(String s)
        {
            return (PeriodUnit)Array.IndexOf(UnitCodes, s);
        }

        internal static String GetPeriodUnit(PeriodUnit unit)
        {
            return UnitCodes[(byte)unit];
        }

        /// <summary>
        /// Removes every character at or below space anywhere in the string, not only at the ends;
        /// for example, "CQ2 2023" becomes "CQ22023". The builder is created at the first such
        /// character and seeded with the text before it. Text without any such character is
        /// returned as the same instance, and null or empty gives String.Empty.
        /// </summary>
        internal static String TrimAllWhiteSpace(String s)
        {
            if (s == null || s.Length < 1)
            {
                return String.Empty;
            }

            StringBuilder sb = null;
            for (int i = 0; i < s.Length; ++i)
            {
                if (s[i] <= ' ')
                {
                    if (sb == null)
                    {
                        sb = new StringBuilder(s, 0, i, s.Length);
                    }
                }
                else
                {
                    if (sb != null)
                    {
                        sb.Append(s[i]);
                    }
                }
            }
            if (sb == null)
            {
                return s;
            }

            return sb.ToString();
        }
    }
}
