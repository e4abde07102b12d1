/*
 * Models the starting point of an extended date. An anchor is a calendar date, one of three
 * markers (SD, ED, LRP), or a calendar or fiscal period such as a quarter, half or year of a given
 * year. Parse uppercases the text, strips white space, matches it against ValidationRegex and
 * hands the match to ParseInternal. ExtendedDate also calls ParseInternal with its own match, so
 * the group names must agree across both patterns. ToString writes the same compact codes back,
 * and Equals and GetHashCode compare those strings, so two anchors are equal exactly when they
 * print the same.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Talrotro.Util.Api.DataTypes
{
    public sealed class DateAnchor : ICloneable
    {
        /// <summary>
        /// Accepts four forms: yyyyMMdd (A1), dd/dd/dddd (A2), a marker (A3), or a period (A4). A
        /// period is C or F, then Q with 1-4, S with 1-2, or Y with an optional 1, then a
        /// four-digit year, for example FS22024 or CY2023.
        /// </summary>
        internal const string ValidationRegex = "^(?:(?<A1>\\d{4}\\d{2}\\d{2})|(?<A2>\\d{2}/\\d{2}/\\d{4})|(?<A3>SD|ED|LRP)|(?<A4>(?<AT>[CF])(?:(?<AU>Q)(?<AC>[1234])|(?<AU>S)(?<AC>[12])|(?:(?<AU>Y)(?<AC>1)|(?<AU>Y)))(?<AY>\\d{4})))$";
        /// <summary>
        /// The markers are told apart by their marker text, which copies made by Clone or the copy
        /// constructor carry too, so a copy reads and compares as its marker.
        /// </summary>
        public static readonly DateAnchor Start = new DateAnchor { _marker = "SD" };
        public static readonly DateAnchor End = new DateAnchor { _marker = "ED" };
        public static readonly DateAnchor LRP = new DateAnchor { _marker = "LRP" };

        /// <summary>
        /// Set only on the three marker instances and their copies, and null for date and period
        /// anchors; ToString relies on this to tell markers apart.
        /// </summary>
        string _marker;
        /// <summary>
        /// Stays at DateTime.MinValue unless a date constructor ran; ToString uses that to choose
        /// between the date form and the period code.
        /// </summary>
        DateTime _date;
        CalendarType _type;
        PeriodUnit _unit;
        short _count;
        short _year;

        /// <summary>
        /// Used only for the markers, so every field other than _marker stays at its default.
        /// </summary>
        private DateAnchor()
        {

        }

        public DateAnchor(DateTime date)
        {
            // Dates built from year, month and day pass through here too, after DateTime itself
            // has rejected impossible days.
            if (date.Year < 1861 || date.Year > 9999)
            {
                throw new ArgumentException("Year must be bewtween 1861 and 9999", "date");
            }
            _date = date;
        }

        public DateAnchor(Int32 year, Int32 month, Int32 day) : this(new DateTime(year, month, day))
        {

        }

        public DateAnchor(CalendarType type, PeriodUnit unit, short count, short year)
        {
            // Validate throws before any field is set, so a rejected combination never yields an
            // instance.
            Validate(type, unit, count, year);
            _type = type;
            _unit = unit;
            _count = count;
            _year = year;
        }

        public DateAnchor(DateAnchor other)
        {
            _type = other._type;
            _unit = other._unit;
            _count = other._count;
            _year = other._year;
            _date = other._date;
            _marker = other._marker;
        }

        /// <summary>
        /// Chains to the copy constructor. For "SD" or "ED" the result is a new instance, not Start
        /// or End, that reads and compares as that marker.
        /// </summary>
        public DateAnchor(String val) : this(Parse(val))
        {

        }

        public DateTime Date
        {
            get { return _date; }
        }

        public CalendarType CalendarType
        {
            get { return _type; }
        }

        public PeriodUnit PeriodUnit
        {
            get { return _unit; }
        }

        public short Count
        {
            get { return _count; }
        }

        public short Year
        {
            get { return _year; }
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

            // Dates print as yyyyMMdd, so two anchors on the same day with different times are
            // equal. A copy of Start equals Start because both print SD.
            String t = this.ToString();
            String o = ((DateAnchor)obj).ToString();
            return t.Equals(o);
        }

        public override int GetHashCode()
        {
            // Hashes the same string that Equals compares, keeping the two consistent.
            return this.ToString().GetHashCode();
        }

        public override String ToString()
        {
            return ToString("yyyyMMdd");
        }

        public String ToString(String dateFormat)
        {
            // Markers are checked first because their _date is also MinValue; without this they
            // would fall through to the period code.
            if (_marker == Start._marker)
            {
                return "SD";
            }
            else if (_marker == End._marker)
            {
                return "ED";
            }
            else if (_marker == LRP._marker)
            {
                return "LRP";
            }
            else if (_date > DateTime.MinValue)
            {
                String s = _date.ToString(dateFormat);
                // Only the short-date format "d" is padded, and only when it yields fewer than ten
                // characters. With "1/5/2023", s[1] is '/', giving "01/5/2023". That is still nine
                // long, so a zero goes after the first three characters, giving "01/05/2023". With
                // "12/5/2023" only the second step runs.
                if (s.Length < 10 && dateFormat == "d")
                {
                    // single digits, need to pad but we don't know which one... 
                    // CultureInfo.ShortDatePattern can tell us based on cultures.
                    // we'll assume two digit day if first character after
                    // separator is not a digit.
                    if (!Char.IsDigit(s[1]))
                    {
                        s = "0" + s;
                    }
                    if (s.Length < 10)
                    {
                        // just added the leading zero so no need to double check
                        s = s.Substring(0, 3) + "0" + s.Substring(3);
                    }
                }
                return s;
            }
            else
            {
                // The period code is type code, unit code, count, then year, so calendar quarter 2
                // of 2023 prints CQ22023. A year unit always prints its count, so CY2023 comes
                // back as CY12023.
                StringBuilder sb = new StringBuilder(10);
                sb.Append(ExtendedDate.GetCalendarType(_type));
                sb.Append(ExtendedDate.GetPeriodUnit(_unit));
                sb.Append(_count);
                sb.Append(_year);
                return sb.ToString();
            }
        }

        public static bool TryParse(String val, out DateAnchor dateAnchor)
        {
            dateAnchor = null;
            try
            {
                // Any exception from Parse, including those from ParseExact and Validate, makes
                // this return false with dateAnchor left null.
                dateAnchor = DateAnchor.Parse(val);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static DateAnchor Parse(String val)
        {
            // Two characters is the shortest input the pattern can match, as in SD or ED.
            if (val == null || val.Length < 2)
            {
                throw new FormatException("Invalid Anchor Format");
            }

            // all input is ASCII
            Match m = Regex.Match(ExtendedDate.TrimAllWhiteSpace(val.ToUpper(CultureInfo.InvariantCulture)), ValidationRegex);
            // Matching runs on the uppercased text with every character at or below space removed,
            // so " sd " and "Cq2 2023" are accepted.
            if (m.Success == false)
            {
                throw new FormatException("Invalid Anchor Format");
            }

            return ParseInternal(m);
        }

        public Object Clone()
        {
            return new DateAnchor(this);
        }

        internal static DateAnchor ParseInternal(Match match)
        {
            // Exactly one alternative of the pattern matched, so the first non-empty group decides
            // the branch; the period form is the fallthrough.
            if (match.Groups["A1"].Value.Length > 0)
            {
                return new DateAnchor(DateTime.ParseExact(match.Groups["A1"].Value, "yyyyMMdd", null));
            }
            else if (match.Groups["A2"].Value.Length > 0)
            {
                // ParseExact with "d" and a null provider uses the current culture's short date
                // pattern. Which leading pair is the day therefore depends on that culture, and a
                // text that does not fit the pattern throws FormatException.
                return new DateAnchor(DateTime.ParseExact(match.Groups["A2"].Value, "d", null));
            }
            else if (match.Groups["A3"].Value == "SD")
            {
                // Returns the shared marker instance itself, not a copy.
                return DateAnchor.Start;
            }
            else if (match.Groups["A3"].Value == "ED")
            {
                return DateAnchor.End;
            }
            else if (match.Groups["A3"].Value == "LRP")
            {
                return DateAnchor.LRP;
            }
            else
            {
                CalendarType type = ExtendedDate.GetCalendarType(match.Groups["AT"].Value);
                PeriodUnit unit = ExtendedDate.GetPeriodUnit(match.Groups["AU"].Value);
                // Starts at 1 because the pattern lets Y appear without a count, so CY2023 gives
                // count 1.
                short count = 1;
                string s = match.Groups["AC"].Value;
                if (s != null && s.Length > 0)
                {
                    count = Int16.Parse(s);
                }
                // AY is exactly four digits, so it always fits a short; Validate still rejects
                // years below 1861.
                short year = Int16.Parse(match.Groups["AY"].Value);
                return new DateAnchor(type, unit, count, year);
            }
        }

        private void Validate(CalendarType type, PeriodUnit unit, short count, short year)
        {
            // These range checks compare enum values numerically, so they admit every value
            // declared between the two bounds.
            if (type < CalendarType.Calendar || type > CalendarType.Fiscal)
            {
                throw new ArgumentException("Type must be {Calendar|Fiscal}", "type");
            }

            if (unit < PeriodUnit.Quarter || unit > PeriodUnit.Year)
            {
                throw new ArgumentException("Unit must be {Quarter|SemiAnnual|Year}", "unit");
            }

            if (unit == PeriodUnit.Quarter)
            {
                if (count < 1 || count > 4)
                {
                    throw new ArgumentException("Count for Quarter unit must be {1|2|3|4}", "count");
                }
            }

            if (unit == PeriodUnit.SemiAnnual)
            {
                if (count < 1 || count > 2)
                {
                    throw new ArgumentException("Count for SemiAnnual unit must be {1|2}", "count");
                }
            }

            if (unit == PeriodUnit.Year)
            {
                if (count != 1)
                {
                    throw new ArgumentException("Count for Year unit must be 1", "count");
                }
            }

            if (year < 1861 || year > 9999)
            {
                throw new ArgumentException("Year must be between 1861 and 9999", "year");
            }
        }
    }
}
