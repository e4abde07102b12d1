namespace Talrotro.Util.Api.DataTypes
{
    // The order of these members is fixed: their byte values index the code letters of ExtendedDate,
    // DateOffset and DateAnchor ({"*","A","C","F"} and {"*","D","W","M","Q","S","Y"}).
    public enum CalendarType : byte
    {
        Unknown,
        Actual,
        Calendar,
        Fiscal
    }

    public enum PeriodUnit : byte
    {
        Unknown,
        Day,
        Week,
        Month,
        Quarter,
        SemiAnnual,
        Year
    }

    public enum OffsetDirection
    {
        Negative,
        Positive
    }

    /// <summary>
    /// The market sector (yellow key) of a security; M_Mkt is written "M-Mkt".
    /// </summary>
    public enum MARKETSECTOR
    {
        Govt,
        Corp,
        Mtge,
        M_Mkt,
        Muni,
        Pfd,
        Equity,
        Comdty,
        Index,
        Curncy,
        Client
    }

    /// <summary>
    /// The kind of identifier a security name is given in.
    /// </summary>
    public enum QUALIFIER
    {
        TICKERX,
        CUSIP,
        ISIN,
        SEDOL1,
        SEDOL2
    }
}
