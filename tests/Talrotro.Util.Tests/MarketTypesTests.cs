/*
 * Checks market value types: security name parsing and byte serialization, extended dates with
 * anchors and offsets, scaling-factor parsing, the calendar and currency tables, field metadata,
 * and formatters for each field type. The calendar test loads a temporary file into the shared
 * CalendarTable instance, and its later asserts read that loaded state. Serialized values are
 * written through NetworkOrderWriter and checked byte by byte.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Talrotro.Util.Api;
using Talrotro.Util.Api.DataTypes;
using ExpressData;
using Xunit;

namespace Talrotro.Util.Tests
{
    // Market value types, calendars, currencies, fields and their formatters.
    public class MarketTypesTests
    {
        [Fact]
        public void Security_ParsesNamesAndSerializes()
        {
            // Case and repeated spaces are normalized: the ticker and full name come out upper
            // case, while the display name keeps the last word as Equity.
            var ibm = new Security("ibm   us equity");
            Assert.Equal("IBM US", ibm.Ticker);
            Assert.Equal("IBM US EQUITY TICKERX", ibm.FullName);
            Assert.Equal("IBM US Equity", ibm.DisplayName);
            var mmkt = new Security("X 5 M-Mkt ISIN");
            Assert.Equal(new object[] { MARKETSECTOR.M_Mkt, QUALIFIER.ISIN, "X 5 M-Mkt" }, new object[] { mmkt.MarketSector, mmkt.Qualifier, mmkt.DisplayName });
            Assert.Equal(ibm, new SecurityTypeConverter().ConvertFrom("IBM US Equity"));
            // Text after "?" is part of the identity, so this security is not equal to the plain
            // one.
            Assert.NotEqual(ibm, new Security("IBM US Equity?PX=1"));

            var stream = new MemoryStream();
            // 14 bytes are the 13 characters of the display name plus a terminating zero byte.
            Assert.Equal(14, ibm.SerializeNormalizedSecurityName(stream));
            Assert.Equal("IBM US Equity\0", Encoding.ASCII.GetString(stream.ToArray()));
            stream.SetLength(0);
            mmkt.SerializeQualifier(new NetworkOrderWriter(stream));
            // The qualifier is written as a four-byte big-endian integer with value 2.
            Assert.Equal(new byte[] { 0, 0, 0, 2 }, stream.ToArray());

            Assert.False(Security.Validate("#N/A Equity"));
            // Refused: a name with no sector word, a name with an unknown trailing word, and a
            // name whose first part runs to 60 characters.
            foreach (var bad in new[] { "IBM", "IBM EQUITY X", new string('A', 60) + " Equity" })
            {
                Assert.False(Security.Validate(bad), bad);
                Assert.Throws<ArgumentException>(() => new Security(bad));
            }
        }

        [Fact]
        public void ExtendedDate_ParsesAnchorsAndOffsets()
        {
            var d = ExtendedDate.Parse("20240115 -3cm");
            Assert.Equal(new DateTime(2024, 1, 15), d.Anchor.Date);
            Assert.Equal(new object[] { OffsetDirection.Negative, (short)3, CalendarType.Calendar, PeriodUnit.Month },
                new object[] { d.Offset.Direction, d.Offset.Count, d.Offset.CalendarType, d.Offset.PeriodUnit });
            // The parsed date prints in upper case with the space removed.
            Assert.Equal("20240115-3CM", d.ToString());

            Assert.Equal("FQ22014+1FQ", ExtendedDate.Parse("FQ22014+1FQ").ToString());
            Assert.Equal("CY12015", ExtendedDate.Parse("CY2015").ToString());
            // An offset with no count reads as a count of 0.
            Assert.Equal("+0AD", new DateOffset("+AD").ToString());
            Assert.Equal("LRP-1AY", ExtendedDate.Parse("LRP-1AY").ToString());
            Assert.True(ExtendedDate.Parse("").IsToday);
            Assert.Equal(new ExtendedDate(2024, 1, 15), ExtendedDate.Parse("20240115"));

            Assert.Throws<FormatException>(() => ExtendedDate.Parse("+1FD"));
            // The count is held in a short, so 99999, above the 32767 limit, is refused as a
            // format error.
            Assert.Throws<FormatException>(() => ExtendedDate.Parse("+99999AD"));
            Assert.Throws<ArgumentException>(() => ExtendedDate.Parse("CQ21850"));
            Assert.Throws<ArgumentException>(() => new DateAnchor(CalendarType.Actual, PeriodUnit.Quarter, 1, 2020));
            // Parsing the text of LRP returns that same instance, not a copy.
            Assert.Same(DateAnchor.LRP, DateAnchor.Parse(DateAnchor.LRP.ToString()));
            // A copy of a marker, made from its text or by Clone, reads and compares as that marker.
            Assert.Equal("SD", new DateAnchor("SD").ToString());
            Assert.Equal(DateAnchor.End, DateAnchor.End.Clone());
            // A range running from the ED marker back to the Start marker is refused.
            Assert.Throws<ArgumentException>(() => new ExtendedDateRange(new ExtendedDate(new DateAnchor("ED")), new ExtendedDate(DateAnchor.Start)));
            Assert.Throws<FormatException>(() => DateAnchor.Parse("SD1"));
            Assert.Throws<ArgumentException>(() => new DateOffset(OffsetDirection.Positive, 1, CalendarType.Fiscal, PeriodUnit.Week));
        }

        [Fact]
        public void ScalingFactor_ParsesPlainDecimalsOnly()
        {
            double value;
            // Spaces around the number are allowed; a thousands separator or an exponent makes
            // parsing fail.
            Assert.True(ScalingFactor.TryParseStringValue(" -1.5 ", true, out value));
            Assert.Equal(-1.5, value);
            Assert.False(ScalingFactor.TryParseStringValue("1,000", true, out value));
            Assert.False(ScalingFactor.TryParseStringValue("1e3", true, out value));
            Assert.False(new ScalingFactor(ScalingFactor.InvalidValue).IsScalingFactorValid);
        }

        [Fact]
        public void CalendarAndCurrencyTables_LoadTheirFiles()
        {
            string file = Path.GetTempFileName();
            // Of these lines, US, GB and JP load. A third field after the name is ignored, while a
            // three-letter code and an empty line are skipped.
            File.WriteAllLines(file, new[] { "US,United States", "GB,United Kingdom,extra", "XYZ,Too long", ",", "JP,Japan" });
            CalendarTable.Instance.LoadCalendar(file);
            File.Delete(file);
            // Codes come back sorted, not in file order.
            Assert.Equal(new[] { "GB", "JP", "US" }, CalendarTable.Instance.GetCalendarCodes());
            Assert.Equal("United States", new Calendar("US").countryName);
            Assert.Equal("JP", new Calendar("jp", true).calendarCode);
            // Without the true flag, a lower-case code is refused; with it, the code is
            // upper-cased.
            Assert.Throws<ArgumentException>(() => new Calendar("jp"));
            // The file was deleted above, so loading it again throws.
            Assert.Throws<ApplicationException>(() => CalendarTable.Instance.LoadCalendar(file));

            // ISO codes come back sorted.
            Assert.Equal(new[] { "CHF", "EUR", "GBP", "JPY", "USD" }, CurrencyTable.LoadedInstance.GetISOCodes());
            var gbp = new Currency("GBP");
            Assert.Equal(new object[] { 3, "GBP", "British Pound" }, new object[] { gbp.BLPCode, gbp.Mnemonic, gbp.FullName });
            Assert.Equal("JPY", new Currency("jpy", true).IsoCode);
            Assert.Throws<ArgumentException>(() => new Currency("XXX"));
        }

        [Fact]
        public void Field_MarketMaskAndSerialization()
        {
            // The first two flags after the category mark Equity and Comdty as valid markets, and
            // the later flags, all false, leave Muni invalid.
            var field = new Field(192, "PX_LAST", "Pricing", true, true, false, false, false, false, false, false, false, false, false, false, 8, 6, "Last price", "");
            Assert.Equal(new[] { true, true, false }, new[] { field.IsMarketValid(Field.Market.Equity), field.IsMarketValid(Field.Market.Comdty), field.IsMarketValid(Field.Market.Muni) });
            Assert.True(field.IsBulkData);

            var sb = new StringBuilder();
            using (var xml = new XmlTextWriter(new StringWriter(sb))) field.SerializeToXml(xml);
            // The id 192 is written in XML as four hex digits, 0x00C0.
            Assert.Equal("<Field id=\"0x00C0\" name=\"PX_LAST\" />", sb.ToString());
            var stream = new MemoryStream();
            field.SerializeFieldIdentifier(new NetworkOrderWriter(stream));
            Assert.Equal(new byte[] { 0, 0, 0, 0xC0 }, stream.ToArray());

            // 0x8000 in a short reads as -32768, and this value makes IsCustomVWAP true.
            var vwap = new Field(1, "VWAP", "", false, false, false, false, false, false, false, false, false, false, false, false, 1, 0x8000, "", "");
            Assert.True(vwap.IsCustomVWAP);
            Assert.Equal(-32768, vwap.MarketApplicability);
            // Fields with the same name are equal, even with different ids and flags.
            Assert.Equal(field, new Field(7, "PX_LAST", "", false, false, false, false, false, false, false, false, false, false, false, false, 1, 0, "", ""));
        }

        [Fact]
        public void FieldFormatters_FormatByFieldType()
        {
            Func<TFieldFieldType, string, string> format = (type, value) => FormatProvider.GetFieldFormat(type, null).Format(value);
            Assert.Equal(new[] { "0.25", "1,234.50", "-1234.50", "n/a" },
                Array.ConvertAll(new[] { "0.25", "1234.5", "-1234.5", "n/a" }, v => format(TFieldFieldType.eFFT_Price, v)));
            Assert.Equal("0.2500", format(TFieldFieldType.eFFT_Percentage, "0.25"));
            Assert.Equal("1.500%", format(TFieldFieldType.eFFT_PercentageWithSign, "1.5"));
            // Ratio, unlike Price, groups thousands for negative values too.
            Assert.Equal("-1,234.50", format(TFieldFieldType.eFFT_Ratio, "-1234.5"));
            // Rounded rounds to the nearest whole number: 12.6 becomes 13.
            Assert.Equal("13", format(TFieldFieldType.eFFT_Rounded, "12.6"));
            Assert.Equal("1.2E+003", FormatProvider.GetFieldFormat(TFieldFieldType.eFFT_Price, "0.0E+000").Format("1234"));
        }
    }
}
