// Stand-in for the terminal API's Talrotro.Api.DataTypes: the market sectors (yellow keys) and a
// security parsed from its name, e.g. "IBM US Equity".
using System;
using System.Linq;

namespace Talrotro.Api.DataTypes
{
    /// <summary>Market sectors, the yellow keys ending a security name.</summary>
    public enum MARKETSECTOR
    {
        MARKETSECTOR_GOVT,
        MARKETSECTOR_CORP,
        MARKETSECTOR_MTGE,
        MARKETSECTOR_MMKT,
        MARKETSECTOR_MUNI,
        MARKETSECTOR_PFD,
        MARKETSECTOR_EQUITY,
        MARKETSECTOR_COMDTY,
        MARKETSECTOR_INDEX,
        MARKETSECTOR_CURNCY
    }

    public class Security
    {
        /// <summary>Parses "TICKER ... SECTOR"; throws ArgumentException when the name has no known sector.</summary>
        public Security(string securityName)
        {
            var parts = (securityName ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            MARKETSECTOR sector;
            if (parts.Length < 2 || !Enum.TryParse("MARKETSECTOR_" + parts.Last().Replace("-", "").ToUpperInvariant(), out sector)
                || !Enum.IsDefined(typeof(MARKETSECTOR), sector))
            {
                throw new ArgumentException("Not a valid security: '" + securityName + "'", nameof(securityName));
            }
            MarketSector = sector;
        }

        public MARKETSECTOR MarketSector { get; }
    }
}
