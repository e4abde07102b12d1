/*
 * Works out a product filter name and a TS API version (6 or 7) from registry-backed settings.
 * Both are cached in static fields when the type initializes and recomputed by
 * ReloadRegistryValues.
 */
using Talrotro.Util;

namespace Talrotro.OfficeTools.TSFieldsSearchTool
{
	/// <summary>
	/// Handles some product filtering logic related to TS apis v6 and v7.
	/// </summary>
	public static class TSAPIRegistryHelper
	{
		private static string _tseapiProductFilter = DeriveTseapiProductFilter();

		private static bool _isTSAPI7Enabled = DeriveTsapiVersion() > 6;
		public static int _tsapiVersion = DeriveTsapiVersion();

		public static void ReloadRegistryValues()
		{
			_tseapiProductFilter = DeriveTseapiProductFilter();
			_isTSAPI7Enabled = DeriveTsapiVersion() > 6;
			_tsapiVersion = DeriveTsapiVersion();
		}

		public static string DeriveTseapiProductFilter()
		{
			var firmFlags = RegistrySettings.TSFirmFlag.Value;

			const int TSP_F_AIM = 0x0000002000;

			// Only the 0x2000 flag bit decides the name: if it is set the result is "tseapiaim",
			// otherwise "tseapitoms".
			return ((firmFlags & TSP_F_AIM) != 0) ? "tseapiaim" : "tseapitoms";
		}

		/// <summary>
		/// Returns 7 unless the enable-all setting is disabled. In that case it returns 7 only when
		/// bit 1 of the tsp14 flags is set and the TSEV1-disabled setting is false, and 6
		/// otherwise.
		/// </summary>
		public static int DeriveTsapiVersion()
		{
			// Version 7 applies to all unless explicitly disabled.
			if (!ApiRegistrySettings.IsEnableAllForTSAPI7Disabled.Value)
				return 7;

			var tsp14Flags = RegistrySettings.TSp14tsflags.Value;

			// Single bit to control tsapi version 7.
			const int EAPIFLAGS_V7 = 1;

			if ((tsp14Flags & EAPIFLAGS_V7) == 1 && !ApiRegistrySettings.IsTSEV1Disabled.Value)
				return 7;

			return 6;
		}

		public static bool IsTSAPI7Enabled
		{
			get
			{
				return _isTSAPI7Enabled;
			}
		}

		public static string TseapiProductFilter
		{
			get
			{
				return _tseapiProductFilter;
			}
		}

		public static int TsapiVersion
		{
			get { return _tsapiVersion; }
		}
	}
}
