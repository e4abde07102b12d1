using System;
using System.IO;
using Microsoft.Win32;
using Talrotro.Util.Tracing.Api;

namespace Talrotro.Util
{
	using MarketSector = Talrotro.Util.Api.DataTypes.MARKETSECTOR;
	using QUALIFIER = Talrotro.Util.Api.DataTypes.QUALIFIER;

	/// <summary>
	/// Summary description for RegistrySettings.
	/// </summary>
	public static class RegistrySettings
	{
		#region strings for registry subkeys
		//keys
		private static readonly string _settingsKeyName = @"Office Tools\Settings";
		private static readonly string _activexSettingsKeyName = @"Activex\Settings";
		/// <summary>
		/// Bools are stored as these strings, not as DWORDs; StoreBool and LoadBool depend on this.
		/// </summary>
		private const string FALSE = "0";
		private const string TRUE = "1";
		private static readonly string _officeToolsKeyName = @"Office Tools";
		private static readonly string _userInfoKeyName = @"User Info";
		private static readonly string _connectionWizardKeyName = @"Connection Wizard";
		private static readonly string _connectionSettingsKeyName = @"Connection Settings";

		//values
		private static readonly string _defaultIP = "127.0.0.1";
		/// <summary>
		/// This is the default service name for both the override setting and the connection
		/// defaults.
		/// </summary>
		private static readonly string _defaultRefDataSvcName = "//blp/refdata";
		private static readonly string _defaultSubscriptionSvcName = "//blp/mktdata";
		/// <summary>
		/// This is the default for both consumer ports and both publisher ports.
		/// </summary>
		private static readonly int _defaultPort = 8194;

		private static readonly string _bbcommKeyName = @"BBComm";
		#endregion

		#region keys
		//HKEY_CURRENT_USER
		private static readonly IRegistryKey _settingsKey_CU
			= new TalrotroRegistryKey<HKeyCurrentUser>(_settingsKeyName, true);

		// HKEY_LOCAL_MACHINE
		private static readonly IRegistryKey _settingsKey_LM
			= new TalrotroRegistryKey<HKeyLocalMachine>(_settingsKeyName, false);
		private static readonly IRegistryKey _activexSettingsKey_LM
			= new TalrotroRegistryKey<HKeyLocalMachine>(_activexSettingsKeyName, false);

		private static readonly IRegistryKey _officeToolsKey_LM
			= new TalrotroRegistryKey<HKeyLocalMachine>(_officeToolsKeyName, false);

		private static readonly IRegistryKey _userInfoKey_CU
			= new TalrotroRegistryKey<HKeyCurrentUser>(_userInfoKeyName, false);
		private static readonly IRegistryKey _userInfoKey_LM
			= new TalrotroRegistryKey<HKeyLocalMachine>(_userInfoKeyName, false);
		
		private static readonly IRegistryKey _connectionWizardKey_CU
			= new TalrotroRegistryKey<HKeyCurrentUser>(_connectionWizardKeyName, false);
		private static readonly IRegistryKey _connectionWizardKey_LM
			= new TalrotroRegistryKey<HKeyLocalMachine>(_connectionWizardKeyName, false);
		private static readonly IRegistryKey _connectionSettingsKey_CU
			= new TalrotroRegistryKey<HKeyCurrentUser>(_connectionSettingsKeyName, false);
		private static readonly IRegistryKey _connectionSettingsKey_LM
			= new TalrotroRegistryKey<HKeyLocalMachine>(_connectionSettingsKeyName, false);
		private static readonly IRegistryKey _bbcommKey
			= new TalrotroRegistryKey<HKeyLocalMachine>(_bbcommKeyName, false);
		#endregion

		#region settings

		#region general settings
			/// <summary>
			/// Preferred language for the function builder window
			/// </summary>
			private static readonly ISetting<string> _functionBuilderPreferences
				 = StringSetting("FunctionBuilderPreferences", null);

			/// <summary>
			/// Language setting for the floater toolbar and function builder
			/// </summary>
			private static readonly ISetting<string> _language
				 = StringSetting("Language", null);

			/// <summary>
			/// Language setting for the floater toolbar and function builder
			/// </summary>
			private static readonly PersistentSettingRegistryHybrid<string> _languageTerminal
				 = StringSettingHybrid("LanguageTerminal", "Language", null);

			/// <summary>
			/// Language setting for the floater toolbar and function builder
			/// </summary>
			private static ISetting<string> GetLanguage()
			{
				// By default the plain Office Tools "Language" value is returned. The terminal
				// language is used only when terminal-language support is on, no Office Tools
				// language is stored, and the terminal lookup succeeds.
				ISetting<string> setting = _language;

				string language;
				if (ApiRegistrySettings.IsEnabledForTerminalLanguage &&
					 string.IsNullOrEmpty(_language.Value) &&
					 BofaddinImports.GetTerminalLanguage(out language))
				{
					// The terminal language goes into the hybrid setting's primary value. The
					// hybrid reads "LanguageTerminal" but writes "Language", so a caller that
					// saves through it stores an Office Tools language, and the terminal branch is
					// skipped on the next call.
					_languageTerminal.SetPrimaryValue(language);
					setting = _languageTerminal;
				}
				else
				{
					// The primary value is cleared on every other path, so a terminal language
					// picked up on an earlier call does not linger in LanguageTerminal once an
					// Office Tools language exists or the flag is off.
					_languageTerminal.SetPrimaryValue(null);
				}

				// Each call re-evaluates the choice, so callers should not cache the returned
				// setting across language changes.
				return setting;
			}

			/// <summary>
			/// Language setting for the floater toolbar and function builder
			/// </summary>
			public static ISetting<string> Language
			{
				// This goes through GetLanguage on every read, so it can return a different
				// setting object from one call to the next.
				get { return GetLanguage(); }
			}

			/// <summary>
			/// This gives direct access to the hybrid setting whatever GetLanguage would choose.
			/// Its primary value is whatever the last Language read left there, or null if Language
			/// has not been read yet.
			/// </summary>
			public static ISetting<string> LanguageTerminal
			{
				get { return _languageTerminal; }
			}

			/// <summary>
			/// This always gives the stored Office Tools language, bypassing the terminal fallback.
			/// </summary>
			public static ISetting<string> LanguageOfficeTools
			{
				get { return _language; }
			}

			/// <summary>
			/// Column Settings in the File Manager
			/// </summary>
			private static readonly ISetting<string> _fileManagerColumns
				 = StringSetting("FileManagerColumns", null);

			/// <summary>
			/// Stores if auto-complete in formula bar to be turned ON or OFF
			/// </summary>
			private static readonly ISetting<bool> _enableAutocomplete
				 = BoolSetting("EnableAutocomplete", true);

			public static ISetting<string> FileManagerColumns
			{
				get { return _fileManagerColumns; }
			}

			public static ISetting<bool> EnableAutocomplete
			{
				get { return _enableAutocomplete; }
			}

			/// <summary>
			/// Doc Template selected for launching Excel.
			/// (from task bar in Startup properties)
			/// </summary>
			private static readonly ISetting<string> _lastDocTemplate
				 = StringSetting("LastSelectedDocTemplate", null);

			public static ISetting<string> LastDocTemplate
			{
				get { return _lastDocTemplate; }
			}

			public static ISetting<string> LastDerivativeTemplate { get; } = StringSetting("LastSelectedDerivativeTemplate", null);
		#endregion

			/// <summary>
			/// Tab Index that was last selected by the user (from the Talrotro BDP tab)
			/// </summary>
			private static readonly ISetting<int> _lastTabIndex
				= new PersistentSettingRegistry<int>(_settingsKey_CU, "LastSelectedTabIndex", 0);

			public static ISetting<int> LastTabIndex
			{
				get { return _lastTabIndex; }
			}           


			/// <summary>
			/// Tab Index that was last selected by the user (from the Talrotro BMerge tab)
			/// </summary>
			private static readonly ISetting<int> _lastDerivativeTabIndex
				= new PersistentSettingRegistry<int>(_settingsKey_CU, "LastSelectedDerivativeTabIndex", 0);
			

			public static ISetting<int> LastDerivativeTabIndex
			{
				get { return _lastDerivativeTabIndex; }
			}
        
		#region settings in HKCU

		// New settings preferred by clients

		/// <summary>
		/// Suspend Updates
		/// </summary>
		private static readonly ISetting<bool> _suspendRealTimeUpdates
			= BoolSetting("SuspendRealTimeUpdates", false);

		/// <summary>
		/// Bdp Update
		/// </summary>
		private static readonly ISetting<bool> _bdpUpdate
			= BoolSetting("BdpUpdate", true);

		/// <summary>
		/// Bdh Update
		/// </summary>
		private static readonly ISetting<bool> _bdhUpdate
			= BoolSetting("BdhUpdate", false);

		/// <summary>
		/// Bth Update
		/// </summary>
		private static readonly ISetting<bool> _bthUpdate
			= BoolSetting("BthUpdate", false);

		/// <summary>
		/// Bds Update
		/// </summary>
		private static readonly ISetting<bool> _bdsUpdate
			= BoolSetting("BdsUpdate", false);

		/// <summary>
		/// EQS Results Update
		/// </summary>
		private static readonly ISetting<bool> _eqsUpdate
			= BoolSetting("EqsUpdate", false);

		/// <summary>
		/// Bpub Results Update
		/// </summary>
		private static readonly ISetting<bool> _bpubUpdate
			 = BoolSetting("BpubUpdate", false);

		/// <summary>
		/// Bcurvestr Results Update
		/// </summary>
		private static readonly ISetting<bool> _bcurvestripUpdate
			= BoolSetting("BcurvestripUpdate", false);

		/// <summary>
		/// Bcurvestr Results Caching
		/// </summary>
		private static readonly ISetting<bool> _bcurvestripUseDataCache
			 = BoolSetting("BcurvestripUseDataCache", true);

		/// <summary>
		/// Bcurve Results Update
		/// </summary>
		private static readonly ISetting<bool> _bcurveUpdate
			= BoolSetting("BcurveUpdate", false);

		/// <summary>
		/// Bstructure Results Update
		/// </summary>
		private static readonly ISetting<bool> _bstructureUpdate
			 = BoolSetting("BstructureUpdate", false);
		/// <summary>
		/// Bstructure Results Caching
		/// </summary>
		private static readonly ISetting<bool> _bstructureUseDataCache
			 = BoolSetting("BstructureUseDataCache", true);

		/// <summary>
		/// Bparam Results Caching
		/// </summary>
		private static readonly ISetting<bool> _bparamUseDataCache
			 = BoolSetting("BparamUseDataCache", true);

		/// <summary>
		/// Bparam Results Update
		/// </summary>
		private static readonly ISetting<bool> _bparamUpdate
			= BoolSetting("BparamUpdate", false);

		/// <summary>
		/// Bdp Return Date
		/// </summary>
		private static readonly ISetting<bool> _bdpReturnDate
			= BoolSetting("BdpReturnDate", false);

		/// <summary>
		/// Related Functions expanded
		/// </summary>
		private static readonly ISetting<bool> _isRelatedFunctionsExpanded
			= BoolSetting("RelatedFunctionsExpanded", true);

		/// <summary>
		/// Related SpreadSheets expanded
		/// </summary>
		private static readonly ISetting<bool> _isRelatedSpreadSheetsExpanded
			= BoolSetting("RelatedSpreadSheetsExpanded", false);

		/// <summary>
		/// SmartTrace automatically selects range outside merged cells that
		/// vould include formula including non blank merged cell
		/// </summary>
		private static readonly ISetting<bool> _smartTraceAutoSelects
			= BoolSetting("SmartTraceAutoSelects", false);

		/// <summary>
		/// Apply formula using AutoComplete in Navigation pane
		/// </summary>
		private static readonly ISetting<bool> _isNavpaneAutoCompleteEnabled
			= BoolSetting("NavpaneAutoCompleteEnabled", true);

		/// <summary>
		/// 1 if BTP institutional chart has been activated by the user, 0 otherwise.
		/// </summary>
		private static readonly ISetting<int> _btpActive
			= EnumSetting<int>("BtpActive", 0);

		/// <summary>
		/// Theme Setting for BTP && QCharter
		/// Possible setting is combos of:
		/// Blocking  || #|BO:T2|#|C1=255,C2=165,C3=0|#|C4=0,C5=255,C6=255|#
		/// Color     || #|C1=255,C2=165,C3=0|#|C2=0,C5=255,C6=255|#
		/// Style     || #3=1,4=2|#
		/// default style all solid
		/// Block     || #100|#
		/// If your string ends with |# then read till second last bar(BA)
		/// till end of string
		/// </summary>
		private static readonly ISetting<string> _chartTheme
			 = StringSetting("ChartTheme", null);

		public static ISetting<bool> SuspendRealTimeUpdates
		{
			get { return _suspendRealTimeUpdates; }
		}

		public static ISetting<bool> BdpUpdate
		{
			get { return _bdpUpdate; }
		}

		public static ISetting<bool> BdhUpdate
		{
			get { return _bdhUpdate; }
		}

		public static ISetting<bool> EqsUpdate
		{
			get { return _eqsUpdate; }
		}

		public static ISetting<bool> BthUpdate
		{
			get { return _bthUpdate; }
		}

		public static ISetting<bool> BdsUpdate
		{
			get { return _bdsUpdate; }
		}

		public static ISetting<bool> BpubUpdate
		{
			get { return _bpubUpdate; }
		}

		public static ISetting<bool> BcurvestripUpdate
		{
			get { return _bcurvestripUpdate; }
		}

		public static ISetting<bool> BcurvestripUseDataCache
		{
			get { return _bcurvestripUseDataCache; }
		}

		public static ISetting<bool> BcurveUpdate
		{
			get { return _bcurveUpdate; }
		}

		public static ISetting<bool> BstructureUpdate
		{
			get { return _bstructureUpdate; }
		}

		public static ISetting<bool> BstuctureUseDataCache
		{
			get { return _bstructureUseDataCache; }
		}

		public static ISetting<int> BtpActive
		{
			get { return _btpActive; }
		}

		#endregion

		#region tip of the day individual keys

		/// <summary>
		/// Index of current tips (to cycle through)
		/// </summary>
		private static readonly ISetting<int> _tipIndex
			= EnumSetting<int>("TipIndex", 0);

		/// <summary>
		/// Bit mask of seen types - first 32 tips in XML file
		/// </summary>
		private static readonly ISetting<int> _tipMask
			= EnumSetting<int>("TipMask", 0);

		/// <summary>
		/// Bit mask of seen types - second batch of 32 tips in XML file
		/// </summary>
		private static readonly ISetting<int> _tipMaskHigh
			= EnumSetting<int>("TipMaskHigh", 0);

		/// <summary>
		/// Last read title id for tip of the day
		/// </summary>
		private static readonly ISetting<string> _tipLast
			= StringSetting("TipLast", null);

		#endregion

		#region message of the day individual keys

		/// <summary>
		/// Index of current messages (to cycle through)
		/// </summary>
		private static readonly ISetting<int> _msgIndex
			= EnumSetting<int>("MsgIndex", 0);

		/// <summary>
		/// Bit mask of seen types - first 64 msgids in XML file
		/// </summary>
		private static readonly ISetting<string[]> _msgMask
			= StringArraySetting("MsgMask", null);

		#endregion

		#region New ribbonprofiletype setting

		/// <summary>
		/// Ribbon profile setting with following options:
		/// 0 - Spreadsheet Compatible excel ribbon
		/// 1 - WorkBench like custom ribbon menu
		/// </summary>
		private static readonly ISetting<int> _ribbonProfileType
			= EnumSetting<int>("RibbonProfileType", 0);
		
		public static ISetting<int> RibbonProfileType
		{
			get { return _ribbonProfileType; }
		}
		#endregion

		#region TalrotroUI registry path
		// these are set by executables
		private static readonly ISetting<string> _currentPath
			= new PersistentSettingRegistry<string>(_settingsKey_LM, "Path Name", string.Empty);

		private static readonly ISetting<string> _activexPath
			= new PersistentSettingRegistry<string>(_activexSettingsKey_LM, "Path Name", string.Empty);
		
		private static readonly ISetting<string> _waitingPath
			= new PersistentSettingRegistry<string>(_settingsKey_CU, "Path Name1", string.Empty);

		private static readonly ISetting<string> _bbcommPathName
			= new PersistentSettingRegistry<string>(_bbcommKey, "Path", string.Empty);

		private static readonly ISetting<string> _otVersion
			= new PersistentSettingRegistry<string>(_officeToolsKey_LM, "OTVersion", string.Empty);

		/// <summary>
		/// This is read once at type initialisation. Registry.GetValue returns the fallback path
		/// when the key exists but has no "Path" value, and null when the key itself is absent.
		/// </summary>
		private static readonly string _wintrvPath
			= (string)Registry.GetValue(
				@"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\App Paths\wintrv.exe",
				"Path", @"c:\blp\Wintrv");
		#endregion

		/// <summary>
		/// Show Extended Error Message setting which defines if error messages
		/// contain full details or are truncated to include only the limited
		/// information (true - extended (default), false - end-user)
		/// </summary>
		private static readonly ISetting<bool> _enableFunctionExtendedErrorMessages
			= BoolSetting("FunctionExtendedErrorMessages", true);

		#region setting for Bupload for CDE and Simple operations
		/// <summary>
		/// For blank data upload
		/// </summary>
		private static readonly ISetting<int> _buploadDefaultBlankData
			= EnumSetting<int>("BuploadBlankDataValue", 0);

		/// <summary>
		/// For data caching for bup security
		/// </summary>
		private static readonly ISetting<bool> _buploadCDEUseDataCache
			= BoolSetting("BUploadCDEUseDataCache", false);
		#endregion

		/// <summary>
		/// Current screen id selected for docking Navigation pane
		/// </summary>
		private static readonly ISetting<int> _navpaneScreenId
			= new PersistentSettingRegistry<int>(_settingsKey_CU, "navpaneScreenId", 1);

		/// <summary>
		/// Switch to read user info under HKCU
		/// </summary>
		private static readonly ISetting<bool> _useHKCU
			 = new PersistentSettingRegistry<bool>(_userInfoKey_LM, "Use HKCU", false,
				  new PersistentSettingRegistry<bool>.ToRegistryValueConverter(StoreBool),
				  new PersistentSettingRegistry<bool>.FromRegistryValueConverter(LoadBool));

		/// <summary>
		/// 44-bit Talrotro UUID with a prefix "1.".
		/// The value has to be a string because the registry cannot store ulongs.
		/// </summary>
		private static readonly ISetting<string> _uuid
			 = new PersistentSettingRegistry<string>(_useHKCU.Value ? _userInfoKey_CU : _userInfoKey_LM,
				  "UUID", FALSE);

		private static ISetting<RefreshSetting> _refresh
			 = EnumSetting<RefreshSetting>("Refresh", RefreshSetting.EntireWorksheet);
		private static bool _isEnabledForDefaultRefreshWorksheet = true;

		/// <summary>
		/// Refresh
		/// </summary>
		public static ISetting<RefreshSetting> Refresh
		{
			// While the flag stays true, the setting built at type initialisation is returned,
			// with default EntireWorksheet. Once the flag is false, every read builds a new
			// setting over the same "Refresh" value, with default AllWorkbooks. A stored value
			// wins either way; only the fallback changes.
			get
			{
				// Not sure why but its loaded 5 times !?!, so we have this mechanism to avoid
				// it. Either when we know for sure we have the delay enabled, loading done 
				// in the ctor is surely useless.
				if (!_isEnabledForDefaultRefreshWorksheet)
				{
					_refresh = EnumSetting<RefreshSetting>("Refresh", RefreshSetting.AllWorkbooks);
				}
				return _refresh;
			}
		}

		/// <summary>
		/// Decide to change default value for refresh.
		/// </summary>
		public static bool IsEnabledForDefaultRefreshWorksheet
		{
			// This only affects later reads of Refresh. A setting already handed out keeps the
			// default it was built with.
			set
			{
				_isEnabledForDefaultRefreshWorksheet = value;
			}
		}

		/// <summary>
		/// Update frequency for default refresh time
		/// </summary>
		private static readonly ISetting<int> _updateFrequency
			 = new PersistentSettingRegistry<int>(_settingsKey_CU, "UpdateFrequency", 300);

		/// <summary>
		/// The default is 300 when no value is stored.
		/// </summary>
		public static ISetting<int> UpdateFrequency
		{
			get { return _updateFrequency; }
		}

		#region Network Setting
		// if these values are changed after the function is processed, they will
		// not take affect

		/// <summary>
		/// Consumer subscriptions server primary ip address
		/// </summary>
		private static readonly ISettingDefault<string> _consumerPrimaryServerIP
			= StringSetting("ConsumerPrimaryServerIP", _defaultIP);

		/// <summary>
		/// Consumer subscriptions server secondary ip address
		/// </summary>
		private static readonly ISettingDefault<string> _consumerSecondaryServerIP
			 = StringSetting("ConsumerSecondaryServerIP", _defaultIP);

		/// <summary>
		/// Consumer subscriptions server primary port
		/// </summary>
		private static readonly ISettingDefault<int> _consumerPrimaryServerPort
			 = new PersistentSettingRegistry<int>(_settingsKey_CU, "ConsumerPrimaryServerPort", _defaultPort);

		/// <summary>
		/// Consumer subscriptions server secondary port
		/// </summary>
		private static readonly ISettingDefault<int> _consumerSecondaryServerPort
			 = new PersistentSettingRegistry<int>(_settingsKey_CU, "ConsumerSecondaryServerPort", _defaultPort);

		/// <summary>
		/// Should I override services
		/// </summary>
		private static readonly ISettingDefault<bool> _useOverrideSetting
			= BoolSetting("UseOverrideSetting", false);

		/// <summary>
		/// Reference Data source over-ride
		/// </summary>
		private static readonly ISettingDefault<string> _overrideRefDataService
			= StringSetting("RefDataOverrideService", _defaultRefDataSvcName);

		/// <summary>
		/// Subscription server source override
		/// </summary>
		private static readonly ISettingDefault<string> _overrideSubscriptionService
			= StringSetting("SubscriptionOverrideService", _defaultSubscriptionSvcName);

		/// <summary>
		/// Publication server primary ip address
		/// </summary>
		private static readonly ISettingDefault<string> _publisherPrimaryServerIP
			 = StringSetting("PublisherPrimaryServerIP", _defaultIP);

		/// <summary>
		/// Publication server secondary ip address
		/// </summary>
		private static readonly ISettingDefault<string> _publisherSecondaryServerIP
			 = StringSetting("PublisherSecondaryServerIP", _defaultIP);

		/// <summary>
		/// Publication server primary port
		/// </summary>
		private static readonly ISettingDefault<int?> _publisherPrimaryServerPort
			= new PersistentSettingRegistry<int?>(_settingsKey_CU, "PublisherPrimaryServerPort", _defaultPort);

		/// <summary>
		/// Publication server secondary port
		/// </summary>
		private static readonly ISettingDefault<int?> _publisherSecondaryServerPort
			 = new PersistentSettingRegistry<int?>(_settingsKey_CU, "PublisherSecondaryServerPort", _defaultPort);

		/// <summary>
		/// Indicator that said to BXL to NOT log diagnostic to disk.
		/// </summary>
		private static readonly ISettingDefault<int> _bxladiaghide
			= new PersistentSettingRegistry<int>(_settingsKey_CU, "bxladiaghide", 0);
		#endregion

		#region Certs/TSAPI/EMSX settings
		/// <summary>
		/// determines wheather Active directory authenticatoin is ON or OFF.
		/// </summary>
		private static readonly ISettingDefault<bool> _activeDirAuthentication
			= BoolSetting("ActiveDirAuthentication", false);

		/// <summary>
		/// Active Directory Entry value
		/// </summary>
		private static readonly ISettingDefault<string> _activeDirEntry
			= StringSetting("ActiveDirEntry", string.Empty);

		/// <summary>
		/// Cert based authenticatinon app name depends on cert being used
		/// value can be empty
		/// </summary>
		private static readonly ISettingDefault<string> _certApp
			= StringSetting("CertApp", string.Empty);
		private static readonly ISettingDefault<string> _certRoot
			= StringSetting("CertRoot", string.Empty);
		private static readonly ISettingDefault<string> _certAppCredName
			= StringSetting("CertAppCredName", string.Empty);

		/// <summary>
		/// Preferred over ZFP over Leased line setting preference.
		/// </summary>
		private static readonly ISettingDefault<bool> _useZFPOverLL
			= BoolSetting("UseZFPOverLeasedLine", false);

		private static readonly ISetting<string> _v3AddinsOverride
			= StringSetting("V3AddinsOverride", null);

		private static readonly ISetting<string> _v3AddinsOverrideResult
			= StringSetting("V3AddinsOverrideResult", null);

		/// <summary>
		/// Indicates the current TSAPI + TBAPI system used.
		/// </summary>
		private static readonly ISetting<TsapiSystemSetting> _tsapiSystem
			 = EnumSetting<TsapiSystemSetting>("TsapiSystem", TsapiSystemSetting.Production);

		/// <summary>
		/// Indicates the current TSAPI + TBAPI system used.
		/// </summary>
		private static readonly ISetting<TbapiSystemSetting> _tbapiSystem
			 = EnumSetting<TbapiSystemSetting>("TbapiSystem", TbapiSystemSetting.Production);

		/// <summary>
		/// Indicates the current EMSX system used.
		/// </summary>
		private static readonly ISetting<EmsxSystemSetting> _emsxSystem
			 = EnumSetting<EmsxSystemSetting>("EmsxSystem", EmsxSystemSetting.Beta);

		/// <summary>
		/// Indicates the EMSX default delay (in seconds) used for FILTER requests.
		/// </summary>
		private static readonly ISetting<int> _emsxSystemDefaultDelayInSeconds
			 = EnumSetting<int>("EmsxDefaultDelayInSeconds", 0);

		/// <summary>
		/// Indicates if EMSX Team View option should be enabled or not.
		/// By using the Team View operation EMSX agents can log-in into EMSX
		/// system as another agent.
		/// </summary>
		private static readonly ISetting<bool> _emsxSystemEnableTeamView
			 = EnumSetting<bool>("EmsxSystemEnableTeamView", false);

		/// <summary>
		/// Indicates the default Team View name.
		/// Defines the default team view that be impersonated by an agent.
		/// </summary>
		private static readonly ISetting<string> _emsxSystemDefaultTeamView
			 = EnumSetting<string>("EmsxSystemDefaultTeamView", string.Empty);
		
		/// <summary>
		/// Specifies if static EMSX FIELD names in EMSXUT can be used in case sensitive mode.
		/// </summary>
		private static readonly ISetting<bool> _emsxSystemCaseSensitiveFields
			 = EnumSetting<bool>("EmsxSystemCaseSensitiveFields", false);

		/// <summary>
		/// Is TS User,  0 if regular, 1 if professional
		/// </summary>
		private static readonly ISetting<int> _isTSUser
			 = EnumSetting<int>("p3prcnum", 0);

		/// <summary>
		/// 1 if the TS user has firm flag set, 0  otherwise.
		/// </summary>
		private static readonly ISetting<int> _tsFirmFlag
			 = EnumSetting<int>("p3firmflag", 0);


		/// <summary>
		/// 0 if this is a regular TS User.
		/// Else a bitmask representing tsflags from P14.
		/// </summary>
		private static readonly ISetting<int> _ts_p14tsflags
			 = EnumSetting<int>("p14tsflags", 0);

		/// <summary>
		/// Indicates secuirty panel settings persistency.
		/// </summary>
		private static readonly ISetting<bool> _rememberSecuritySettings
			 = BoolSetting("RememberSecuritySettings", false);

		//defaults to equity
		/// <summary>
		/// initial value of market sector
		/// </summary>
		private static readonly ISetting<MarketSector> _initMarketSector
			 = EnumSetting<MarketSector>("InitMarketSector", MarketSector.Equity);

		/// <summary>
		/// default qualifier value
		/// </summary>
		private static readonly ISetting<QUALIFIER> _defaultQualifier
			 = EnumSetting<QUALIFIER>("DefaultTickerType", QUALIFIER.TICKERX);

	  /// <summary>
	  /// default security source
	  /// </summary>
	  private static readonly ISetting<string> _defaultSource
			 = StringSetting("DefaultSecuritySource", "IndexSecurityPickerControl");


	  /// <summary>
	  /// setting for bsmart tag
	  /// </summary>
	  private static readonly ISetting<bool> _smartTagEnabled
			= BoolSetting("STEnable", true);



		#region Talrotro App Paths
		/// <summary>
		/// This is the HKLM "Office Tools\Settings" value "Path Name". The default for
		/// ApplicationConfigFile is derived from it.
		/// </summary>
		public static ISetting<string> CurrentPathName
		{
			get { return _currentPath; }
		}

		public static ISetting<string> ActivexPathName
		{
			get { return _activexPath; }
		}

		/// <summary>
		/// This is stored under HKCU as "Path Name1", separate from the HKLM "Path Name".
		/// </summary>
		public static ISetting<string> WaitingPathName
		{
			get { return _waitingPath; }
		}
		#endregion

		#region General Setting Public Properties
		public static ISetting<bool> EnableExtendedErrorMessages
		{
			get { return _enableFunctionExtendedErrorMessages; }
		}

		public static ISetting<int> BuploadCDEDefaultBlankData
		{
			get { return _buploadDefaultBlankData; }
		}

		public static ISetting<bool> BparamUpdate
		{
			get { return _bparamUpdate; }
		}

		public static ISetting<bool> BparamUseDataCache
		{
			get { return _bparamUseDataCache;}
		}

		public static ISetting<bool> BUploadCDEUseDataCache
		{
			get { return _buploadCDEUseDataCache; }
		}

		/// <summary>
		/// BdpReturnDate
		/// </summary>
		public static ISetting<bool> BdpReturnDate
		{
			get { return _bdpReturnDate; }
		}

		public static ISetting<bool> IsNavpaneAutoCompleteEnabled
		{
			get { return _isNavpaneAutoCompleteEnabled; }
		}

		public static ISetting<bool> IsRelatedFunctionsExpanded
		{
			get { return _isRelatedFunctionsExpanded; }
		}

		public static ISetting<bool> IsRelatedSpreadSheetsExpanded
		{
			get { return _isRelatedSpreadSheetsExpanded; }
		}

		public static ISetting<int> NavpaneScreenId
		{
			get { return _navpaneScreenId; }
		}

		public static ISetting<bool> SmartTraceAutoSelects
		{
			get { return _smartTraceAutoSelects; }
		}
		#endregion
		#endregion
		#endregion

		/// <summary>
		/// Consumer subscriptions server primary ip address
		/// </summary>
		public static ISettingDefault<string> ConsumerPrimaryServerIP
		{
			get
			{
				return _consumerPrimaryServerIP;
			}
		}

		/// <summary>
		/// Consumer subscriptions server secondary ip address
		/// </summary>
		public static ISettingDefault<string> ConsumerSecondaryServerIP
		{
			get
			{
				return _consumerSecondaryServerIP;
			}
		}

		/// <summary>
		/// Tsapi Polling Interval
		/// </summary>
		private static readonly ISetting<int> _tsapiPollingInterval
			= new PersistentSettingRegistry<int>(_settingsKey_CU, "TsapiPollingInterval", 0);

		public static ISetting<int> TsapiPollingInterval
		{
			get { return _tsapiPollingInterval; }
		}

		/// <summary>
		/// IMatrix Update Interval
		/// </summary>
		private static readonly ISetting<int> _bmatrixUpdateInterval
			 = new PersistentSettingRegistry<int>(_settingsKey_CU, "BMatrixUpdateInterval", 1000);

		/// <summary>
		/// The default is 1000 when no value is stored.
		/// </summary>
		public static ISetting<int> BMatrixUpdateInterval
		{
			get { return _bmatrixUpdateInterval; }
		}

		/// <summary>
		/// IMatrix Synchronize Updates
		/// </summary>
		private static readonly ISetting<int> _bmatrixSyncUpdates
			 = new PersistentSettingRegistry<int>(_settingsKey_CU, "BMatrixSynchronizeUpdates", 0);

		public static ISetting<int> BMatrixSyncUpdates
		{
			get { return _bmatrixSyncUpdates; }
		}

		/// <summary>
		/// Consumer subscriptions server primary port
		/// </summary>
		public static ISettingDefault<int> ConsumerPrimaryServerPort
		{
			get
			{
				return _consumerPrimaryServerPort;
			}
		}

		/// <summary>
		/// Consumer subscriptions server secondary port
		/// </summary>
		public static ISettingDefault<int> ConsumerSecondaryServerPort
		{
			get
			{
				return _consumerSecondaryServerPort;
			}
		}

		/// <summary>
		/// Should I override services
		/// </summary>
		public static ISettingDefault<bool> UseOverrideSetting
		{
			get
			{
				return _useOverrideSetting;
			}
		}

		/// <summary>
		/// Reference Data source over-ride
		/// </summary>
		public static ISettingDefault<string> OverrideRefDataService
		{
			get
			{
				return _overrideRefDataService;
			}
		}

		/// <summary>
		/// Subscription server source override
		/// </summary>
		public static ISettingDefault<string> OverrideSubscriptionService
		{
			get
			{
				return _overrideSubscriptionService;
			}
		}


		/// <summary>
		/// Publication server primary ip address
		/// </summary>
		public static ISettingDefault<string> PublisherPrimaryServerIP
		{
			get
			{
				return _publisherPrimaryServerIP;
			}
		}

		/// <summary>
		/// Publication server secondary ip address
		/// </summary>
		public static ISettingDefault<string> PublisherSecondaryServerIP
		{
			get
			{
				return _publisherSecondaryServerIP;
			}
		}

		/// <summary>
		/// Publication server primary port
		/// </summary>
		public static ISettingDefault<int?> PublisherPrimaryServerPort
		{
			get
			{
				return _publisherPrimaryServerPort;
			}
		}

		/// <summary>
		/// Publication server secondary port
		/// </summary>
		public static ISettingDefault<int?> PublisherSecondaryServerPort
		{
			get
			{
				return _publisherSecondaryServerPort;
			}
		}

		/// <summary>
		/// The default is 0 when no value is stored.
		/// </summary>
		public static ISettingDefault<int> BXLADiagHide
		{
			get
			{
				return _bxladiaghide;
			}
		}

		/// <summary>
		/// Function Builder Preferences
		/// </summary>
		public static ISetting<string> FunctionBuilderPreferences
		{
			get
			{
				return _functionBuilderPreferences;
			}
		}

		/// <summary>
		/// determines whether Active directory authentication is ON or OFF.
		/// </summary>
		public static ISettingDefault<bool> ActiveDirAuthentication
		{
			get
			{
				return _activeDirAuthentication;
			}
		}

		public static ISettingDefault<string> ActiveDirEntry
		{
			get
			{
				return _activeDirEntry;
			}
		}

		public static ISettingDefault<string> CertApp
		{
			get
			{
				return _certApp;
			}
		}

		public static ISettingDefault<string> CertRoot
		{
			get
			{
				return _certRoot;
			}
		}

		public static ISettingDefault<string> CertAppCredName
		{
			get
			{
				return _certAppCredName;
			}
		}

		public static ISettingDefault<bool> UseZFPOverLL
		{
			get
			{
				return _useZFPOverLL;
			}
		}

		/// <summary>
		/// The TSAPI system (test or production) to connect to
		/// </summary>
		public static ISetting<TsapiSystemSetting> TsapiSystem
		{
			get
			{
				return _tsapiSystem;
			}
		}

		/// <summary>
		/// The TBAPI system (test or production) to connect to
		/// </summary>
		public static ISetting<TbapiSystemSetting> TbapiSystem
		{
			get
			{
				return _tbapiSystem;
			}
		}

		///<summary>
		/// The value of system that EMSX will connect to
		/// </summary>
		public static ISetting<EmsxSystemSetting> EmsxSystem
		{
			get
			{
				return _emsxSystem;
			}
		}

		///<summary>
		/// The default delay in seconds for EMSX FILTER requests
		/// </summary>
		public static ISetting<int> EmsxSystemDefaultDelayInSeconds
		{
			get
			{
				return _emsxSystemDefaultDelayInSeconds;
			}
		}

		///<summary>
		/// Should we enable or disable the Team View option in EMSX
		/// </summary>
		public static ISetting<bool> EmsxSystemEnableTeamView
		{
			get
			{
				return _emsxSystemEnableTeamView;
			}
		}

		///<summary>
		/// The name of the default Team View to impersonate
		/// </summary>
		public static ISetting<string> EmsxSystemDefaultTeamView
		{
			get
			{
				return _emsxSystemDefaultTeamView;
			}
		}
		 
		///<summary>
		/// Determines whether static EMSX FIELD names should be treated in case sensitive
		/// mode or not
		/// </summary>
		public static ISetting<bool> EmsxSystemCaseSensitiveFields
		{
			get
			{
				return _emsxSystemCaseSensitiveFields;
			}
		}
		
		/// <summary>
		/// Is TS User,  0 if regular, 1 if professional
		/// </summary>
		public static ISetting<int> IsTSUser
		{
			get
			{
				return _isTSUser;
			}
		}


		/// <summary>
		/// 1 if the TS user has firm flag set, 0  otherwise.
		/// </summary>
		public static ISetting<int> TSFirmFlag
		{
			get
			{
				return _tsFirmFlag;
			}
		}


		/// <summary>
		/// 0 if this is a regular TS User.
		/// Else a bitmask representing tsflags from P14.
		/// </summary>
		public static ISetting<int> TSp14tsflags
		{
			get
			{
				return _ts_p14tsflags;
			}
		}

		/// <summary>
		/// Retrieves indicator.
		/// </summary>
		public static ISetting<bool> RememberSecuritySettings
		{
			get
			{
				return _rememberSecuritySettings;
			}
		}

		//defaults to equity
		/// <summary>
		/// initial value of market sector
		/// </summary>
		public static ISetting<MarketSector> InitMarketSector
		{
			get
			{
				return _initMarketSector;
			}
		}

		/// <summary>
		/// default qualifier value
		/// </summary>
		public static ISetting<QUALIFIER> DefaultQualifier
		{
			get
			{
				return _defaultQualifier;
			}
		}

	  /// <summary>
	  /// default security source
	  /// </summary>
	  public static ISetting<string> DefaultSource
	  {
			get
			{
				return _defaultSource;
			}
	  }

	  /// <summary>
	  /// setting for bsmart tag
	  /// </summary>
	  public static ISetting<bool> SmartTagEnabled
	  {
			get
			{
				 return _smartTagEnabled;
			}
	  }

	  #region Talrotro App Paths
		/// <summary>
		/// This is a plain string fixed at type initialisation, not a setting, so it cannot be
		/// written back.
		/// </summary>
		public static string WintrvPath
		{
			get { return _wintrvPath; }
		}
		#endregion

		//string values
		private static readonly ISetting<string> _refDataOverrideService
			 = StringSetting("RefDataOverrideService", null);

		// time zone
		private static readonly ISetting<string> _timeZone
			 = StringSetting("TimeZone", null);

		/// <summary>
		/// Reference Data source over-ride
		/// </summary>
		public static ISetting<string> RefDataOverrideService
		{
			// This reads the same "RefDataOverrideService" value as OverrideRefDataService, but
			// defaults to null instead of "//blp/refdata". An absent value therefore reads
			// differently through the two properties.
			get
			{
				return _refDataOverrideService;
			}
		}

		/// <summary>
		/// The default is null when no value is stored.
		/// </summary>
		public static ISetting<string> TimeZone
		{
			get
			{
				return _timeZone;
			}
		}

		#region helpers to convert to/from bools
		/// <summary>
		/// Bools are written as the strings "1" and "0", which LoadBool reads back.
		/// </summary>
		private static object StoreBool(bool value)
		{
			return (value ? TRUE : FALSE);
		}

		/// <summary>
		/// Only a value equal to the string "0" reads as false. Anything else, including an integer
		/// 0 stored as a DWORD, reads as true because object.Equals compares type as well as value.
		/// </summary>
		private static bool LoadBool(object value)
		{
			return !value.Equals(FALSE);
		}
		#endregion

		#region helpers to create settings
		/// <summary>
		/// The persistent setting is wrapped twice: first for FormatException, then for
		/// ArgumentException, and both wrappers are given the same default as the inner setting.
		/// Every setting built here lives under HKCU "Office Tools\Settings".
		/// </summary>
		private static ISetting<T> EnumSetting<T>(string name, T defaultValue)
		{
			return new SettingSafe<T, ArgumentException>(
				new SettingSafe<T, FormatException>(
					new PersistentSettingRegistry<T>(_settingsKey_CU, name, defaultValue),
					defaultValue),
				defaultValue);
		}

		/// <summary>
		/// This is an unwrapped HKCU "Office Tools\Settings" string setting, so a null default
		/// means the value may read as null.
		/// </summary>
		private static ISettingDefault<string> StringSetting(string name, string defaultValue)
		{
			return new PersistentSettingRegistry<string>(_settingsKey_CU, name, defaultValue);
		}

		private static ISettingDefault<string[]> StringArraySetting(string name, string[] defaultValue)
		{
			return new PersistentSettingRegistry<string[]>(_settingsKey_CU, name, defaultValue);
		}

		/// <summary>
		/// The value is read from nameRead and written to nameWrite, so one setting can read one
		/// registry value and store into another.
		/// </summary>
		private static PersistentSettingRegistryHybrid<string> StringSettingHybrid(string nameRead, string nameWrite, string defaultValue)
		{
			return new PersistentSettingRegistryHybrid<string>(_settingsKey_CU, nameRead, nameWrite, defaultValue);
		}

		/// <summary>
		/// This uses the "1"/"0" string converters, so the stored form matches the FALSE and TRUE
		/// constants.
		/// </summary>
		private static ISettingDefault<bool> BoolSetting(string name, bool defaultValue)
		{
			return new PersistentSettingRegistry<bool>(_settingsKey_CU, name, defaultValue,
				new PersistentSettingRegistry<bool>.ToRegistryValueConverter(StoreBool),
				new PersistentSettingRegistry<bool>.FromRegistryValueConverter(LoadBool));
		}
		#endregion


		/// <summary>
		/// Chart Theme Setting
		/// </summary>
		public static ISetting<string> ChartTheme
		{
			get
			{
				 return _chartTheme;
			}
		}

		/// <summary>
		/// The default is 0 when the value is absent or unreadable.
		/// </summary>
		public static ISetting<int> TipIndex
		{
			get { return _tipIndex; }
		}

		/// <summary>
		/// Bit n records tip n for tips 0 to 31; TipMaskHigh holds tips 32 to 63. For example, tip
		/// 35 is bit 3 of TipMaskHigh.
		/// </summary>
		public static ISetting<int> TipMask
		{
			get { return _tipMask; }
		}

		/// <summary>
		/// Tip n at 32 or above maps to bit n minus 32 here.
		/// </summary>
		public static ISetting<int> TipMaskHigh
		{
			get { return _tipMaskHigh; }
		}

		/// <summary>
		/// The default is null when no value is stored.
		/// </summary>
		public static ISetting<string> TipLast
		{
			get { return _tipLast; }
		}

		public static ISetting<int> MsgIndex
		{
			get { return _msgIndex; }
		}

		/// <summary>
		/// The default is null, so callers reading this must handle a null array.
		/// </summary>
		public static ISetting<string[]> MsgMask
		{
			get { return _msgMask; }
		}

		/// <summary>
		/// Get the current version of Office Tools
		/// </summary>
		public static ISetting<string> OTVersion
		{
			// This is read from HKLM "Office Tools"; the default is an empty string when absent.
			get { return _otVersion; }
		}

		/// <summary>
		/// Get the path for bbcomm.exe
		/// </summary>
		public static ISetting<string> BBCommPath
		{
			// This is read from HKLM "BBComm" value "Path".
			get { return _bbcommPathName; }
		}

		/// <summary>
		/// Determine where to read user info: HKLM or HKCU
		/// </summary>
		public static ISetting<bool> UseHKCU
		{
			// The UUID setting picks its key from this value once, during static initialisation of
			// this class. Changing "Use HKCU" afterwards does not move UUID until the process
			// restarts. _useHKCU must stay declared before _uuid for that read to see a built
			// setting.
			get { return _useHKCU; }
		}

		/// <summary>
		/// Get the 44-bit Talrotro UUID with prefix "1."
		/// The UUID cannot be stored in the registry as a ulong, hence it is
		/// read/written as a string without conversion.
		/// </summary>
		public static ISetting<string> UUID
		{
			// When no UUID value is stored, the default is the string "0" (the FALSE constant),
			// not null or empty.
			get { return _uuid; }
		}   

		/// <summary>
		/// Application Config File. Specifies whether the app. config is at BLP\Bin or BLP\DAPI.
		/// </summary>
		private static readonly ISettingDefault<string> _applicationConfigFile
			  = StringSetting("ApplicationConfigFile",
					CurrentPathName.Value + Path.DirectorySeparatorChar + "BXLAUI.exe.config");

		/// <summary>
		/// The default is composed once at type initialisation from the HKLM "Path Name". For
		/// example, a path of C:\App\Bin gives C:\App\Bin\BXLAUI.exe.config. _currentPath must stay
		/// declared before this field, or the default is built from an uninitialised setting.
		/// </summary>
		public static ISettingDefault<string> ApplicationConfigFile
		{
			get
			{
				return _applicationConfigFile;
			}
		}

		private static readonly ISetting<bool> _docBuilder2003Override
			= BoolSetting("DocBuilder2003Override", false);

		/// <summary>
		/// Is the Batch Refresh of Manual Calcs enabled.
		/// </summary>
		private static readonly ISetting<int> _manualCalcBatchRefresh
			= new PersistentSettingRegistry<int>(_settingsKey_CU, "ManualCalcBatchRefresh", 0);

		/// <summary>
		/// The maximal wait in milliseconds till timeout is called for the manual calc refresh.
		/// </summary>
		private static readonly ISetting<int> _manualCalcRefreshTimeout
			= new PersistentSettingRegistry<int>(_settingsKey_CU, "manualCalcNotifyWait", 30000);

		/// <summary>
		/// Are we allowing F9 calcs for the manual calc workbooks.
		/// </summary>
		private static readonly ISetting<int> _manualCalcAllowF9Refresh
			= new PersistentSettingRegistry<int>(_settingsKey_CU, "ManualCalcF9Refresh", 0);

		/// <summary>
		/// Are we automatically calculating the form when we open the manual calc workbook.
		/// </summary>
		private static readonly ISetting<int> _manualCalcAutoCalculate
			= new PersistentSettingRegistry<int>(_settingsKey_CU, "ManualCalcAutoCalculate", 0);

		/// <summary>
		/// Doc Builder 2003 Flag for the Excel 2003 Ribbon change where we do not have a flag
		/// setting to determine Spreadsheet Compat vs WorkBench for FPAPI. If this flag
		/// is true, then we are working in Workbench mode.
		/// </summary>
		public static ISetting<bool> DocBuilder2003Override
		{
			get
			{
				return _docBuilder2003Override;
			}
		}

		/// <summary>
		/// Is the Batch Refresh of Manual Calcs enabled.
		/// </summary>
		public static ISetting<int> ManualCalcBatchRefresh
		{
			get { return _manualCalcBatchRefresh; }
		}

		/// <summary>
		/// The maximal wait in milliseconds till timeout is called for the manual calc refresh.
		/// </summary>
		public static ISetting<int> ManualCalcRefreshTimeout
		{
			// The default is 30000, which is 30 seconds.
			get { return _manualCalcRefreshTimeout; }
		}

		/// <summary>
		/// Are we allowing F9 calcs for the manual calc workbooks.
		/// </summary>
		public static ISetting<int> ManualCalcAllowF9Refresh
		{
			get { return _manualCalcAllowF9Refresh; }
		}

		/// <summary>
		/// Are we automatically calculating the form when we open the manual calc workbook.
		/// </summary>
		public static ISetting<int> ManualCalcAutoCalculate
		{
			get { return _manualCalcAutoCalculate; }
		}

		/// <summary>
		/// This checks the raw registry value rather than the setting, so an absent value can be
		/// told apart from a stored value equal to the default 0.
		/// </summary>
		public static bool IsManualCalcBatchRefreshSet
		{
			get
			{
				return (_settingsKey_CU.Key.GetValue("ManualCalcBatchRefresh") != null);
			}
		}

		/// <summary>
		/// This is presence only; a stored 0 still counts as set.
		/// </summary>
		public static bool IsManualCalcF9RefreshSet
		{
			get
			{
				return (_settingsKey_CU.Key.GetValue("ManualCalcF9Refresh") != null);
			}
		}

		/// <summary>
		/// This is presence only; a stored 0 still counts as set.
		/// </summary>
		public static bool IsManualCalcAutoCalculateSet
		{
			get
			{
				return (_settingsKey_CU.Key.GetValue("ManualCalcAutoCalculate") != null);
			}
		}
	}
}
