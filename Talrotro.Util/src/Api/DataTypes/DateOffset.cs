/*
 * Models a signed shift such as +3CM or -1FQ: a direction, a count, a calendar type (A, C or F)
 * and a unit from day to year. Parse and ParseInternal mirror DateAnchor, and ExtendedDate shares
 * ParseInternal through the same group names. ToString rebuilds the code that Equals and
 * GetHashCode compare.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Talrotro.Util.Api.DataTypes
{
    public sealed class DateOffset : ICloneable
    {
        /// <summary>
        /// Matches a sign and zero to five digits, then either A or C with any of D, W, M, Q, S, Y,
        /// or F with only Q, S or Y.
        /// </summary>
        internal const string ValidationRegex = "^(?<OD>[+-])(?<OC>\\d{0,5})(?:(?<OT>[AC])(?<OU>[DWMQSY])|(?<OT>F)(?<OU>[QSY]))$";
        short _count;
        OffsetDirection _direction;
        CalendarType _type;
        PeriodUnit _unit;

        public DateOffset(OffsetDirection direction, short count, CalendarType type, PeriodUnit unit)
        {
            // Validate runs before assignment, so an invalid combination throws without producing
            // an instance.
            Validate(direction, count, type, unit);
            _direction = direction;
            _count = count;
            _type = type;
            _unit = unit;
        }

        public DateOffset(DateOffset other)
        {
            _direction = other._direction;
            _count = other._count;
            _type = other._type;
            _unit = other._unit;
        }

        public DateOffset(String val) : this(Parse(val))
        {

        }

        public OffsetDirection Direction
        {
            get { return _direction; }
        }

        public short Count
        {
            get { return _count; }
        }

        public CalendarType CalendarType
        {
            get { return _type; }
        }

        public PeriodUnit PeriodUnit
        {
            get { return _unit; }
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

            String t = this.ToString();
            String o = ((DateOffset)obj).ToString();
            return t.Equals(o);
        }

        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }

        public override String ToString()
        {
            StringBuilder sb = new StringBuilder(8);
            sb.Append(_direction == OffsetDirection.Negative ? '-' : '+');
            // The count is always written, so "-FQ" parses to count 0 and prints as "-0FQ".
            // Because Equals compares these strings, both inputs give equal offsets.
            sb.Append(_count);
            sb.Append(ExtendedDate.GetCalendarType(_type));
            sb.Append(ExtendedDate.GetPeriodUnit(_unit));
            return sb.ToString();
        }

        public static bool TryParse(String val, out DateOffset dateOffset)
        {
            // Swallows every exception from Parse and reports false with dateOffset left null.
            dateOffset = null;
            try
            {
                dateOffset = DateOffset.Parse(val);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static DateOffset Parse(String val)
        {
            // Three characters is the shortest form the pattern accepts: a sign plus type and
            // unit, as in +AD.
            if (val == null || val.Length < 3)
            {
                throw new FormatException("Invalid Offset Format");
            }

            // all input is ASCII
            Match m = Regex.Match(ExtendedDate.TrimAllWhiteSpace(val.ToUpper(CultureInfo.InvariantCulture)), ValidationRegex);
            if (m.Success == false)
            {
                throw new FormatException("Invalid Offset Format");
            }

            return ParseInternal(m);
        }

        public Object Clone()
        {
            return new DateOffset(this);
        }

        internal static DateOffset ParseInternal(Match match)
        {
            // The pattern allows only + or -, so anything other than a minus here is Positive.
            OffsetDirection direction = match.Groups["OD"].Value == "-" ? OffsetDirection.Negative : OffsetDirection.Positive;
            // An empty count group leaves 0. Five digits can exceed a short; for example, 99999
            // makes Int16.Parse throw, and that is reported as FormatException.
            short count = 0;
            string s = match.Groups["OC"].Value;
            if (s != null && s.Length > 0)
            {
                try
                {
                    count = Int16.Parse(s);
                }
                catch (Exception)
                {
                    throw new FormatException("Count must be between 0 and 32767");
                }
            }
            CalendarType type = ExtendedDate.GetCalendarType(match.Groups["OT"].Value);
            PeriodUnit unit = ExtendedDate.GetPeriodUnit(match.Groups["OU"].Value);
            return new DateOffset(direction, count, type, unit);
        }

        private void Validate(OffsetDirection direction, short count, CalendarType type, PeriodUnit unit)
        {
            // The range checks compare enum values numerically, so they accept whatever is
            // declared between the bounds.
            if (direction < OffsetDirection.Negative || direction > OffsetDirection.Positive)
            {
                throw new ArgumentException("Direction must be {Negative|Positive}", "direction");
            }
            if (count < 0 || count > Int16.MaxValue)
            {
                throw new ArgumentException("Count must be between 0 and 32767", "count");
            }
            if (type < CalendarType.Actual || type > CalendarType.Fiscal)
            {
                throw new ArgumentException("Type must be {Actual|Calendar|Fiscal}", "type");
            }
            if (unit < PeriodUnit.Day || unit > PeriodUnit.Year)
            {
                throw new ArgumentException("Unit must be {Day|Week|Month|Quarter|SemiAnnual|Year}", "unit");
            }
            // Rejects fiscal offsets whose unit orders before Quarter. Parsed text never reaches
            // this, because the pattern already limits F to Q, S and Y, so it applies to the
            // public constructor.
            if (type == CalendarType.Fiscal && unit < PeriodUnit.Quarter)
            {
                throw new ArgumentException("Offset with fiscal type must have a unit value of {Quarter|SemiAnnual|Annual}", "unit");
            }
        }
    }
}
