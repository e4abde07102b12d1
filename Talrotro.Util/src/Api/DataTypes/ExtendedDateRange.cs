/*
 * Holds a start and end ExtendedDate after checking the pair. The checks live in a public static
 * Validate, so callers can test a pair without building one.
 */
using System;

namespace Talrotro.Util.Api.DataTypes
{
    public sealed class ExtendedDateRange
    {
        private ExtendedDate _startDate;
        private ExtendedDate _endDate;

        public ExtendedDateRange(ExtendedDate startDate, ExtendedDate endDate)
        {
            ExtendedDateRange.Validate(startDate, endDate);

            _startDate = startDate;
            _endDate = endDate;
        }

        public ExtendedDate StartDate
        {
            get { return _startDate; }
        }

        public ExtendedDate EndDate
        {
            get { return _endDate; }
        }

        public static void Validate(ExtendedDate startDate, ExtendedDate endDate)
        {
            if (startDate == null)
            {
                throw new ArgumentNullException("startDate");
            }
            if (endDate == null)
            {
                throw new ArgumentNullException("endDate");
            }

            // invalid cases
            if ((DateAnchor.End.Equals(startDate.Anchor) && (DateAnchor.Start.Equals(endDate.Anchor) || DateAnchor.End.Equals(endDate.Anchor))) ||
                (DateAnchor.Start.Equals(endDate.Anchor) && (DateAnchor.Start.Equals(startDate.Anchor) || DateAnchor.End.Equals(startDate.Anchor))))
            {
                // Reached when start is ED and end is SD or ED, or when end is SD and start is SD
                // or ED. Markers are compared by printed form, so copies match too.
                throw new ArgumentException("Invalid Date Range");
            }

            // one more invalid case, cannot have a date which ends before it beings.
            if (startDate.IsFixed && endDate.IsFixed &&
                startDate.Anchor != null && endDate.Anchor != null &&
                startDate.Anchor.Date > endDate.Anchor.Date)
            {
                // Applies only when both dates are fixed and have anchors. Equal dates pass, and
                // an offset on either side skips this check.
                throw new ArgumentException("Invalid Date Range");
            }
        }
    }
}
