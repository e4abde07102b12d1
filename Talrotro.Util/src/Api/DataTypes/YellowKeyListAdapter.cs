using System;

namespace Talrotro.Util.Api.DataTypes
{
	/// <summary>
	/// The market sectors (yellow keys) as the terminal writes them.
	/// </summary>
	public static class YellowKeyListAdapter
	{
		/// <summary>
		/// The standard sectors: every one but Client.
		/// </summary>
		public static readonly MARKETSECTOR[] AllStandard =
		{
			MARKETSECTOR.Govt, MARKETSECTOR.Corp, MARKETSECTOR.Mtge, MARKETSECTOR.M_Mkt, MARKETSECTOR.Muni,
			MARKETSECTOR.Pfd, MARKETSECTOR.Equity, MARKETSECTOR.Comdty, MARKETSECTOR.Index, MARKETSECTOR.Curncy
		};

		/// <summary>
		/// M_Mkt is written "M-Mkt", as Security writes it.
		/// </summary>
		public static string[] ToStringArray(MARKETSECTOR[] sectors)
		{
			return Array.ConvertAll(sectors, s => s == MARKETSECTOR.M_Mkt ? "M-Mkt" : s.ToString());
		}
	}
}
