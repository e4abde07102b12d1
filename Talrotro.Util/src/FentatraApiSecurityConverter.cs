/*
 * Converts security strings between a tag form such as IBM US <equity> and a suffix form such as
 * IBM US Equity, by text replacement using YELLOW_KEY_MAPPING, which holds one column per form.
 */
using System;

namespace Talrotro.Util
{
	public class FentatraApiSecurityConverter
	{
		private static readonly string[,] YELLOW_KEY_MAPPING = new string[,] 
		{
			{"<govt>", " Govt"},	// Govt
			{"<corp>", " Corp"},	// Corp
			{"<mtge>", " Mtge"},	// Mortgage
			{"<mmkt>", " M-Mkt"},	// Money Market
			{"<muni>", " Muni"},	// Municipal
			{"<pfd>", " Pfd"},		// Preferred
			{"<equity>", " Equity"},// Equity
			{"<cmdty>", " Comdty"},	// Commodity
			{"<index>", " Index"},	// Index
			{"<crncy>", " Curncy"},	// Currency
			{"<client>", " Client"} // Client, expressed in Excel as Client
		};

		private static readonly int NUM_YELLOW_KEYS = YELLOW_KEY_MAPPING.GetUpperBound(0) + 1;

		private static readonly int FENTATRA_DIMENSION = 0;
		private static readonly int API_DIMENSION = 1;

		public static string ConvertToAPISecurity(string key)
		{
			return FentatraApiSecurityConverter.ConvertSecurity(key, FentatraApiSecurityConverter.FENTATRA_DIMENSION, FentatraApiSecurityConverter.API_DIMENSION);
		}

		public static string ConvertToFENTATRASecurity(string key)
		{
			return FentatraApiSecurityConverter.ConvertSecurity(key, FentatraApiSecurityConverter.API_DIMENSION, FentatraApiSecurityConverter.FENTATRA_DIMENSION);
		}

		/// <summary>
		/// Only the first table row, in table order, whose text occurs in key is used, and every
		/// occurrence of that text is replaced. A key with no match is returned unchanged, and a
		/// null key throws from Contains.
		/// </summary>
		private static string ConvertSecurity(string key, int dimensionFrom, int dimensionTo)
		{
			for (int ii = 0; ii < NUM_YELLOW_KEYS; ++ii)
			{
				if (key.Contains(YELLOW_KEY_MAPPING[ii, dimensionFrom]))
				{
					return key.Replace(YELLOW_KEY_MAPPING[ii, dimensionFrom], YELLOW_KEY_MAPPING[ii, dimensionTo]);
				}
			}
			return key;
		}
	}
}
