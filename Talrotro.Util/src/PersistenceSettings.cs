/*
 * Exposes the user options of one persisted collection as typed ISetting objects, each built once
 * with a stored name and a default value and handed out through a static property. All of them use
 * the same collection id and version. The factory methods at the bottom pick the wrapping:
 * enum-like values get two SettingSafe layers, booleans get converters that store "0" or "1", and
 * ints and strings use PersistenceSetting directly. The Refresh setting alone can be rebuilt with
 * another default, driven by a write-only flag, and three properties report whether a manual-calc
 * value was stored at all.
 */
namespace Talrotro.Util
{
    public static class PersistenceSettings
    {
        private const string FALSE = "0";

        private const string TRUE = "1";

        /// <summary>
        /// Static initializers run in textual order, so these two fields must stay above the
        /// settings that read them; moved below, every setting would be built with a null id and
        /// version 0.
        /// </summary>
        private static readonly string _optionsCollectionId = "options";

        private static readonly uint _optionsCollectionVersion = 1u;

        private static readonly uint _serverConfigVersion = 1u;

        private static readonly string _defaultIP = "127.0.0.1";

        private static readonly string _defaultRefDataSvcName = "//blp/refdata";

        private static readonly string _defaultSubscriptionSvcName = "//blp/mktdata";

        private static readonly int _defaultPort = 8194;

        /// <summary>
        /// RibbonProfileType is an int but goes through EnumSetting, so it gets the same two
        /// SettingSafe wrappers as the real enum settings.
        /// </summary>
        private static readonly ISetting<int> _ribbonProfileType = EnumSetting(_optionsCollectionId, _optionsCollectionVersion, "RibbonProfileType", 0);

        /// <summary>
        /// Of the update flags only BdpUpdate defaults to true; every other *Update flag defaults
        /// to false, while the three *UseDataCache flags default to true.
        /// </summary>
        private static readonly ISetting<bool> _bdpUpdate = BoolSetting(_optionsCollectionId, _optionsCollectionVersion, "BdpUpdate", defaultValue: true);

        private static readonly ISetting<bool> _bdhUpdate = BoolSetting(_optionsCollectionId, _optionsCollectionVersion, "BdhUpdate", defaultValue: false);

        private static readonly ISetting<bool> _bthUpdate = BoolSetting(_optionsCollectionId, _optionsCollectionVersion, "BthUpdate", defaultValue: false);

        private static readonly ISetting<bool> _bdsUpdate = BoolSetting(_optionsCollectionId, _optionsCollectionVersion, "BdsUpdate", defaultValue: false);

        private static readonly ISetting<bool> _eqsUpdate = BoolSetting(_optionsCollectionId, _optionsCollectionVersion, "EqsUpdate", defaultValue: false);

        private static readonly ISetting<bool> _bpubUpdate = BoolSetting(_optionsCollectionId, _optionsCollectionVersion, "BpubUpdate", defaultValue: false);

        private static readonly ISetting<bool> _bcurvestripUpdate = BoolSetting(_optionsCollectionId, _optionsCollectionVersion, "BcurvestripUpdate", defaultValue: false);

        private static readonly ISetting<bool> _bcurvestripUseDataCache = BoolSetting(_optionsCollectionId, _optionsCollectionVersion, "BcurvestripUseDataCache", defaultValue: true);

        private static readonly ISetting<bool> _bcurveUpdate = BoolSetting(_optionsCollectionId, _optionsCollectionVersion, "BcurveUpdate", defaultValue: false);

        private static readonly ISetting<bool> _bstructureUpdate = BoolSetting(_optionsCollectionId, _optionsCollectionVersion, "BstructureUpdate", defaultValue: false);

        private static readonly ISetting<bool> _bstructureUseDataCache = BoolSetting(_optionsCollectionId, _optionsCollectionVersion, "BstructureUseDataCache", defaultValue: true);

        private static readonly ISetting<bool> _bparamUseDataCache = BoolSetting(_optionsCollectionId, _optionsCollectionVersion, "BparamUseDataCache", defaultValue: true);

        private static readonly ISetting<bool> _bparamUpdate = BoolSetting(_optionsCollectionId, _optionsCollectionVersion, "BparamUpdate", defaultValue: false);

        /// <summary>
        /// The stored name BuploadBlankDataValue differs from the public property
        /// BuploadCDEDefaultBlankData; the stored name is what PersistenceSetting receives.
        /// </summary>
        private static readonly ISetting<int> _buploadDefaultBlankData = EnumSetting(_optionsCollectionId, _optionsCollectionVersion, "BuploadBlankDataValue", 0);

        private static readonly ISetting<int> _updateFrequency = IntSetting(_optionsCollectionId, _optionsCollectionVersion, "UpdateFrequency", 300);

        private static readonly ISetting<bool> _bdpReturnDate = BoolSetting(_optionsCollectionId, _optionsCollectionVersion, "BdpReturnDate", defaultValue: false);

        private static readonly ISetting<string> _timeZone = StringSetting(_optionsCollectionId, _optionsCollectionVersion, "TimeZone", null);

        /// <summary>
        /// BMatrixUpdateInterval defaults to 1000 and UpdateFrequency to 300; both are plain ints
        /// with no SettingSafe wrapping.
        /// </summary>
        private static readonly ISetting<int> _bmatrixUpdateInterval = IntSetting(_optionsCollectionId, _optionsCollectionVersion, "BMatrixUpdateInterval", 1000);

        /// <summary>
        /// BMatrixSynchronizeUpdates is an IntSetting with default 0, not a BoolSetting, so it does
        /// not pass through the "0"/"1" conversion of StoreBool and LoadBool.
        /// </summary>
        private static readonly ISetting<int> _bmatrixSyncUpdates = IntSetting(_optionsCollectionId, _optionsCollectionVersion, "BMatrixSynchronizeUpdates", 0);

        private static readonly ISetting<TsapiSystemSetting> _tsapiSystem = EnumSetting(_optionsCollectionId, _optionsCollectionVersion, "TsapiSystem", TsapiSystemSetting.Production);

        private static readonly ISetting<int> _tsapiPollingInterval = IntSetting(_optionsCollectionId, _optionsCollectionVersion, "TsapiPollingInterval", 0);

        private static readonly ISetting<int> _navpaneScreenId = IntSetting(_optionsCollectionId, _optionsCollectionVersion, "navpaneScreenId", 1);

        private static readonly ISetting<bool> _isNavpaneAutoCompleteEnabled = BoolSetting(_optionsCollectionId, _optionsCollectionVersion, "NavpaneAutoCompleteEnabled", defaultValue: true);

        private static readonly ISetting<bool> _isRelatedFunctionsExpanded = BoolSetting(_optionsCollectionId, _optionsCollectionVersion, "RelatedFunctionsExpanded", defaultValue: true);

        private static readonly ISetting<bool> _isRelatedSpreadSheetsExpanded = BoolSetting(_optionsCollectionId, _optionsCollectionVersion, "RelatedSpreadSheetsExpanded", defaultValue: false);

        /// <summary>
        /// Not readonly: the Refresh getter may replace it with a setting whose default is
        /// AllWorkbooks.
        /// </summary>
        private static ISetting<RefreshSetting> _refresh = EnumSetting(_optionsCollectionId, _optionsCollectionVersion, "Refresh", RefreshSetting.EntireWorksheet);

        /// <summary>
        /// Starts true, so Refresh keeps the EntireWorksheet default until the setter below is
        /// given false.
        /// </summary>
        private static bool _isEnabledForDefaultRefreshWorksheet = true;

        private static readonly ISetting<int> _manualCalcBatchRefresh = IntSetting(_optionsCollectionId, _optionsCollectionVersion, "ManualCalcBatchRefresh", 0);

        /// <summary>
        /// The property ManualCalcRefreshTimeout reads the stored name manualCalcNotifyWait,
        /// default 30000.
        /// </summary>
        private static readonly ISetting<int> _manualCalcRefreshTimeout = IntSetting(_optionsCollectionId, _optionsCollectionVersion, "manualCalcNotifyWait", 30000);

        private static readonly ISetting<int> _manualCalcAllowF9Refresh = IntSetting(_optionsCollectionId, _optionsCollectionVersion, "ManualCalcF9Refresh", 0);

        private static readonly ISetting<int> _manualCalcAutoCalculate = IntSetting(_optionsCollectionId, _optionsCollectionVersion, "ManualCalcAutoCalculate", 0);

        /// <summary>
        /// Each property returns the same object on every read, so callers share one instance per
        /// setting.
        /// </summary>
        public static ISetting<int> RibbonProfileType => _ribbonProfileType;

        public static ISetting<bool> BdpUpdate => _bdpUpdate;

        public static ISetting<bool> BdhUpdate => _bdhUpdate;

        public static ISetting<bool> EqsUpdate => _eqsUpdate;

        public static ISetting<bool> BthUpdate => _bthUpdate;

        public static ISetting<bool> BdsUpdate => _bdsUpdate;

        public static ISetting<bool> BpubUpdate => _bpubUpdate;

        public static ISetting<bool> BcurvestripUpdate => _bcurvestripUpdate;

        public static ISetting<bool> BcurvestripUseDataCache => _bcurvestripUseDataCache;

        public static ISetting<bool> BcurveUpdate => _bcurveUpdate;

        public static ISetting<bool> BstructureUpdate => _bstructureUpdate;

        public static ISetting<bool> BstuctureUseDataCache => _bstructureUseDataCache;

        public static ISetting<int> BuploadCDEDefaultBlankData => _buploadDefaultBlankData;

        public static ISetting<bool> BparamUpdate => _bparamUpdate;

        public static ISetting<bool> BparamUseDataCache => _bparamUseDataCache;

        public static ISetting<int> UpdateFrequency => _updateFrequency;

        public static ISetting<bool> BdpReturnDate => _bdpReturnDate;

        public static ISetting<string> TimeZone => _timeZone;

        public static ISetting<int> BMatrixUpdateInterval => _bmatrixUpdateInterval;

        public static ISetting<int> BMatrixSyncUpdates => _bmatrixSyncUpdates;

        public static ISetting<TsapiSystemSetting> TsapiSystem => _tsapiSystem;

        public static ISetting<int> TsapiPollingInterval => _tsapiPollingInterval;

        public static ISetting<int> NavpaneScreenId => _navpaneScreenId;

        public static ISetting<bool> IsNavpaneAutoCompleteEnabled => _isNavpaneAutoCompleteEnabled;

        public static ISetting<bool> IsRelatedFunctionsExpanded => _isRelatedFunctionsExpanded;

        public static ISetting<bool> IsRelatedSpreadSheetsExpanded => _isRelatedSpreadSheetsExpanded;

        /// <summary>
        /// Write-only; it is read only by the Refresh getter.
        /// </summary>
        public static bool IsEnabledForDefaultRefreshWorksheet
        {
            set
            {
                _isEnabledForDefaultRefreshWorksheet = value;
            }
        }

        public static ISetting<RefreshSetting> Refresh
        {
            get
            {
                // Each read while the flag is false builds a new setting with the same collection,
                // version and name "Refresh", differing only in its AllWorkbooks default; that
                // object stays in _refresh even if the flag is later set back to true.
                if (!_isEnabledForDefaultRefreshWorksheet)
                {
                    _refresh = EnumSetting(_optionsCollectionId, _optionsCollectionVersion, "Refresh", RefreshSetting.AllWorkbooks);
                }
                return _refresh;
            }
        }

        public static ISetting<int> ManualCalcBatchRefresh => _manualCalcBatchRefresh;

        public static ISetting<int> ManualCalcRefreshTimeout => _manualCalcRefreshTimeout;

        public static ISetting<int> ManualCalcAllowF9Refresh => _manualCalcAllowF9Refresh;

        public static ISetting<int> ManualCalcAutoCalculate => _manualCalcAutoCalculate;

        /// <summary>
        /// A non-null result means a value is stored under that name; each name string must match
        /// the one given to the corresponding IntSetting above, e.g. "ManualCalcF9Refresh" for
        /// ManualCalcAllowF9Refresh.
        /// </summary>
        public static bool IsManualCalcBatchRefreshSet => PersistenceSettingHelper.GetPersistenceSetting(_optionsCollectionId, _optionsCollectionVersion, "ManualCalcBatchRefresh") != null;

        public static bool IsManualCalcF9RefreshSet => PersistenceSettingHelper.GetPersistenceSetting(_optionsCollectionId, _optionsCollectionVersion, "ManualCalcF9Refresh") != null;

        public static bool IsManualCalcAutoCalculateSet => PersistenceSettingHelper.GetPersistenceSetting(_optionsCollectionId, _optionsCollectionVersion, "ManualCalcAutoCalculate") != null;

        /// <summary>
        /// The PersistenceSetting is wrapped first by SettingSafe for FormatException and then by
        /// SettingSafe for ArgumentException, each layer given the same default value.
        /// </summary>
        private static ISetting<T> EnumSetting<T>(string collectionId, uint version, string name, T defaultValue)
        {
            return new SettingSafe<T, System.ArgumentException>(new SettingSafe<T, System.FormatException>(new PersistenceSetting<T>(collectionId, version, name, defaultValue), defaultValue), defaultValue);
        }

        /// <summary>
        /// Unlike EnumSetting, the string, int and bool factories return a bare PersistenceSetting
        /// with no SettingSafe wrapper.
        /// </summary>
        private static ISettingDefault<string> StringSetting(string collectionId, uint version, string name, string defaultValue)
        {
            return new PersistenceSetting<string>(collectionId, version, name, defaultValue);
        }

        private static ISettingDefault<string[]> StringArraySetting(string collectionId, uint version, string name, string[] defaultValue)
        {
            return new PersistenceSetting<string[]>(collectionId, version, name, defaultValue);
        }

        private static ISettingDefault<int> IntSetting(string collectionId, uint version, string name, int defaultValue)
        {
            return new PersistenceSetting<int>(collectionId, version, name, defaultValue);
        }

        private static object StoreBool(bool value)
        {
            if (!value)
            {
                return "0";
            }
            return "1";
        }

        /// <summary>
        /// Only an object equal to the string "0" reads as false; "1", any other text, or a
        /// non-string value such as a boxed 0 reads as true.
        /// </summary>
        private static bool LoadBool(object value)
        {
            return !value.Equals("0");
        }

        /// <summary>
        /// StoreBool and LoadBool are passed as the last two PersistenceSetting arguments, so a
        /// bool is held as "0" or "1": false stores "0" and loads back as false.
        /// </summary>
        private static ISettingDefault<bool> BoolSetting(string collectionId, uint version, string name, bool defaultValue)
        {
            return new PersistenceSetting<bool>(collectionId, version, name, defaultValue, StoreBool, LoadBool);
        }
    }
}
