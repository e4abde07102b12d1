/*
 * Exposes feature switches and numeric limits, each read from the API registry store by section
 * and key. Each switch is a static readonly field holding a LazyInitializer. That initializer's
 * factory calls BoolSetting or IntSetting, which wrap GetKey in an ApiRegistrySetting with a
 * fallback value, and GetKey passes the lookup on to BofaddinImports.GetApiRegValue. No store
 * lookup happens when the type loads. The first read of a switch's Value builds its setting, and
 * the wrapper keeps that one setting object for every later read. Properties typed bool or int
 * read Value on each access, while properties typed ISetting return the wrapper itself.
 */
using System;
using System.Runtime.InteropServices;

namespace Talrotro.Util
{
    using System.Linq;
    using NLog;

    /// <summary>
    /// API Registry Setting class
    /// </summary>
    public static class ApiRegistrySettings
    {
        /// <summary>
        /// Used to set the location of the .pq.x64.{version}.xll and .pq.x64.{version}.bxl(x64) files.
        /// </summary>
        /// <returns>true if the function succeeds; otherwise, false.</returns>
        [DllImport(@"kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool SetDllDirectory(string lpPathName);

        // The path of the tools folder where the PKIlib Dlls are copied
        private static string _officeToolsX86Path = null;
        /// <summary>
        /// Holds the tools folder path in a plain static field; no setting in this class reads or
        /// sets it.
        /// </summary>
        public static string OfficeToolsX86Path
        {
            // Returns whatever was last assigned, or null until a caller sets it; being static,
            // one value is shared by every user of the class.
            get { return _officeToolsX86Path; }
            // Any string, including null, is stored as given, with no check or normalisation.
            set { _officeToolsX86Path = value; }
        }

        /// <summary>
        /// Get key from apiregistry
        /// </summary>
        /// <param name="section">Key section</param>
        /// <param name="key">Key</param>
        /// <returns>Key value</returns>
        public static string GetKey(string section, string key)
        {
            // Every setting in this class reads through this call, so a change here changes how
            // all of them resolve their values.
            return BofaddinImports.GetApiRegValue(section, key);
        }

        /// <summary>
        /// Each switch below pairs a lazy field with a public accessor. Accessors typed as bool
        /// read the value at once, while accessors typed as ISetting&lt;bool&gt; or
        /// ISetting&lt;int&gt; hand out the wrapper so callers decide when to read it.
        /// </summary>
        static readonly ISetting<bool> _enableSTagReinstall = new LazyInitializer<bool>(() => BoolSetting("STAG", "ENABLEREINSTALL", defaultValue: false));
        /// <summary>
        /// Every read of this property calls Value on the wrapper, but only the first read builds
        /// the STAG setting; later reads reuse that setting object.
        /// </summary>
        public static bool EnableSTagReinstall => _enableSTagReinstall.Value;

        /// <summary>
        /// From here on, several accessors return the wrapper itself; a caller that stores it and
        /// reads Value later still triggers the same one-time build on that first read, wherever it
        /// happens.
        /// </summary>
        static readonly ISetting<bool> _isDisabledForLocalAppDataPersistence = new LazyInitializer<bool>(() => BoolSetting("SERVICE", "DISABLELOCALAPPDATAPERSISTENCE", defaultValue: false));
        public static ISetting<bool> IsDisabledForLocalAppDataPersistence => _isDisabledForLocalAppDataPersistence;

        /// <summary>
        /// The section name goes to GetKey verbatim, so sections are matched by these exact
        /// strings; BBRTD switches are spread over several places in this class rather than grouped
        /// together.
        /// </summary>
        static readonly ISetting<bool> _isDisabledForBDHIntradayRawAdjustmentOptions = new LazyInitializer<bool>(() => BoolSetting("BBRTD", "DISABLEDFORBDHINTRADAYRAWADJUSTMENTOPTIONS", defaultValue: false));
        public static ISetting<bool> IsDisabledForBDHIntradayRawAdjustmentOptions => _isDisabledForBDHIntradayRawAdjustmentOptions;

        /// <summary>
        /// The property name and the store key differ here: IsEnabledForEMSX reads key
        /// IsEnabledForOrderBuilder in section EMSX, so a search by property name will not find the
        /// key.
        /// </summary>
        static readonly ISetting<bool> _isEnabledForEMSX = new LazyInitializer<bool>(() => BoolSetting("EMSX", "IsEnabledForOrderBuilder", defaultValue: false));
        public static ISetting<bool> IsEnabledForEMSX => _isEnabledForEMSX;

        /// <summary>
        /// Shares section EMSX with the switch above; the two are read independently, and either
        /// can be true without the other.
        /// </summary>
        static readonly ISetting<bool> _isDisabledForDRQS68442534 = new LazyInitializer<bool>(() => BoolSetting("EMSX", "IsDisabledForDRQS68442534", defaultValue: false));
        public static ISetting<bool> IsDisabledForDRQS68442534 => _isDisabledForDRQS68442534;

        /// <summary>
        /// Mixed-case key names like this one are sent exactly as written, unlike the upper-case
        /// keys used by most other sections.
        /// </summary>
        static readonly ISetting<bool> _isEnabledForBeqsAsOfDate = new LazyInitializer<bool>(() => BoolSetting("BEQS", "IsEnabledForAsOfDate", defaultValue: false));
        public static ISetting<bool> IsEnabledForBeqsAsOfDate => _isEnabledForBeqsAsOfDate;

        // Show the Economic Indicator Nav Pane.
        static readonly ISetting<bool> _isEnabledForEconomicIndicatorNavPane = new LazyInitializer<bool>(() => BoolSetting("NavigationTaskpane", "IsEnabledForEconomicIndicator", defaultValue: false));
        /// <summary>
        /// A caller holding this wrapper can only read it; changing the result means changing the
        /// store entry, not this object.
        /// </summary>
        public static ISetting<bool> IsEnabledForEconomicIndicatorNavPane => _isEnabledForEconomicIndicatorNavPane;

        /// <summary>
        /// The property returns the stored flag as read, with no inversion, so true here means the
        /// disable key is set.
        /// </summary>
        static readonly ISetting<bool> _isDisabledForDoubleClickInTempLib = new LazyInitializer<bool>(() => BoolSetting("ExcelTemplateLibrary", "IsDisabledForDoubleClick", defaultValue: false));
        public static ISetting<bool> IsDisabledForDoubleClickInTempLib => _isDisabledForDoubleClickInTempLib;
        /// <summary>
        /// USEOLDSERVICE is the key in both DATA_TRANSPARENCY and FA_WIZARD; because each lookup
        /// uses section and key together, the two switches are separate entries and can differ.
        /// </summary>
        static readonly ISetting<bool> _isUsingTheOldTransparencyService = new LazyInitializer<bool>(() => BoolSetting("DATA_TRANSPARENCY", "USEOLDSERVICE", defaultValue: false));
        public static ISetting<bool> IsUsingTheOldTransparencyService => _isUsingTheOldTransparencyService;

        static readonly ISetting<bool> _isUsingTheOldFundamentalService = new LazyInitializer<bool>(() => BoolSetting("FA_WIZARD", "USEOLDSERVICE", defaultValue: false));
        public static ISetting<bool> IsUsingTheOldFundamentalService => _isUsingTheOldFundamentalService;

        /// <summary>
        /// The four PowerTools switches pass the fallback positionally rather than as
        /// defaultValue:, which compiles to the same call of BoolSetting.
        /// </summary>
        static readonly ISetting<bool> _isEnabledForPowerTools = new LazyInitializer<bool>(() => BoolSetting("PowerTools", "IsEnabledForPowerTools", false));
        public static ISetting<bool> IsEnabledForPowerTools => _isEnabledForPowerTools;

        /// <summary>
        /// As with its neighbours, the key does not match the property name:
        /// IsEnabledForInsertSection reads key IsInsertSectionAvailable.
        /// </summary>
        static readonly ISetting<bool> _isEnabledForInsertSection = new LazyInitializer<bool>(() => BoolSetting("PowerTools", "IsInsertSectionAvailable", false));
        public static ISetting<bool> IsEnabledForInsertSection => _isEnabledForInsertSection;

        /// <summary>
        /// IsEnabledForDocumentLibrary is backed by key IsNewDocumentAvailable.
        /// </summary>
        static readonly ISetting<bool> _isEnabledForDocumentLibrary = new LazyInitializer<bool>(() => BoolSetting("PowerTools", "IsNewDocumentAvailable", false));
        public static ISetting<bool> IsEnabledForDocumentLibrary => _isEnabledForDocumentLibrary;

        /// <summary>
        /// IsEnabledForDataInWord is backed by key IsDDLinksInWordAvailable.
        /// </summary>
        static readonly ISetting<bool> _isEnabledForDataInWord = new LazyInitializer<bool>(() => BoolSetting("PowerTools", "IsDDLinksInWordAvailable", false));
        public static ISetting<bool> IsEnabledForDataInWord => _isEnabledForDataInWord;

        /// <summary>
        /// The BBRTD return-date and single-date switches are read independently; nothing in this
        /// class makes one depend on the other.
        /// </summary>
        static readonly ISetting<bool> _isEnabledForBdpReturnDate = new LazyInitializer<bool>(() => BoolSetting("BBRTD", "ISENABLEDFORBDPRETURNDATE", false));
        public static ISetting<bool> IsEnabledForBdpReturnDate => _isEnabledForBdpReturnDate;

        static readonly ISetting<bool> _isEnabledForSingleDate = new LazyInitializer<bool>(() => BoolSetting("BBRTD", "ISENABLEDFORSINGLEDATE", false));
        public static ISetting<bool> IsEnabledForSingleDate => _isEnabledForSingleDate;


        /// <summary>
        /// Unlike the inverted accessors further down, IsDisabledSessionOptionsDisplay returns the
        /// flag unchanged, so true means the disable key is set.
        /// </summary>
        static readonly ISetting<bool> _disableSessionOptionsDisplay = new LazyInitializer<bool>(() => BoolSetting("BBRTD", "ISDISABLEDSESSIONOPTIONSDISPLAY", false));
        public static bool IsDisabledSessionOptionsDisplay => _disableSessionOptionsDisplay.Value;

        /// <summary>
        /// These TSAPI switches are returned as wrappers, so their first store read happens where a
        /// caller first reads Value, not where the property is fetched.
        /// </summary>
        static readonly ISetting<bool> _isTSEV1Disabled = new LazyInitializer<bool>(() => BoolSetting("TSAPI", "ISTSEV1DISABLED", false));
        public static ISetting<bool> IsTSEV1Disabled => _isTSEV1Disabled;

        static readonly ISetting<bool> _isEnableAllForTSAPI7Disabled = new LazyInitializer<bool>(() => BoolSetting("TSAPI", "IS_DISABLED_ENABLE_ALL_FOR_TSAPI7", false));
        public static ISetting<bool> IsEnableAllForTSAPI7Disabled => _isEnableAllForTSAPI7Disabled;

        /// <summary>
        /// The wrapper caches the setting object, not the bool it returned, so whether a later
        /// change in the store shows up here depends on ApiRegistrySetting.
        /// </summary>
        static readonly ISetting<bool> _enableLegacyV2Metering = new LazyInitializer<bool>(() => BoolSetting("METERING", "ENABLELEGACYV2METERING", false));
        public static bool EnableLegacyV2Metering => _enableLegacyV2Metering.Value;

        /// <summary>
        /// The four HELP switches are separate keys with no precedence between them here; for
        /// example, ISDISABLEDWINTRVHELP set to true does not change what
        /// IsDisabledWintrvLocalizedHelp returns.
        /// </summary>
        static readonly ISetting<bool> _isDisabledWintrvHelpTail = new LazyInitializer<bool>(() => BoolSetting("HELP", "ISDISABLEDWINTRVHELPTAIL", false));
        public static bool IsDisabledWintrvHelpTail => _isDisabledWintrvHelpTail.Value;

        static readonly ISetting<bool> _isDisabledWintrvLocalizedHelp = new LazyInitializer<bool>(() => BoolSetting("HELP", "ISDISABLEDWINTRVLOCALIZEDHELP", false));
        public static bool IsDisabledWintrvLocalizedHelp => _isDisabledWintrvLocalizedHelp.Value;

        static readonly ISetting<bool> _isDisabledWintrvHelp = new LazyInitializer<bool>(() => BoolSetting("HELP", "ISDISABLEDWINTRVHELP", false));
        public static bool IsDisabledWintrvHelp => _isDisabledWintrvHelp.Value;

        static readonly ISetting<bool> _isDisabledNavigateBypass = new LazyInitializer<bool>(() => BoolSetting("HELP", "ISDISABLEDNAVIGATEBYPASS", false));
        public static bool IsDisabledNavigateBypass => _isDisabledNavigateBypass.Value;

        /// <summary>
        /// Returned as a plain bool, so each caller gets the value at the moment it reads the
        /// property.
        /// </summary>
        static readonly ISetting<bool> _isEnabledForBdhScalingFactor = new LazyInitializer<bool>(() => BoolSetting("BBRTD", "ISENABLEDFORBDHSCALINGFACTOR", false));
        public static bool IsEnabledForBdhScalingFactor => _isEnabledForBdhScalingFactor.Value;

        /// <summary>
        /// The chart manager switches in OFCUI each come from their own key: refresh disable, V3,
        /// V5, MT mode, workspaces and theme override.
        /// </summary>
        static readonly ISetting<bool> _isChartManagerRefreshDisable = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_CHARTMANAGERREFRESH_DISABLE", false));
        public static bool IsChartManagerRefreshDisable => _isChartManagerRefreshDisable.Value;

        /// <summary>
        /// V3 and V5 are independent flags, so both may be true at once; choosing between them is
        /// left to the code that reads them.
        /// </summary>
        static readonly ISetting<bool> _isChartManagerV3Enabled = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_CHARTMANAGERV3_ENABLED", false));
        public static bool IsChartManagerV3Enabled => _isChartManagerV3Enabled.Value;

        /// <summary>
        /// The property name drops the suffix that the key string carries, so match on the full key
        /// when tracing it in the store.
        /// </summary>
        static readonly ISetting<bool> _isEnabledTcSp = new LazyInitializer<bool>(() => BoolSetting("CHARTS", "IS_ENABLED_TCSP_AUG19", false));
        public static bool IsEnabledTcSp => _isEnabledTcSp.Value;

        static readonly ISetting<bool> _isChartManagerV5Enabled = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_CHARTMANAGERV5_ENABLED", false));
        public static bool IsChartManagerV5Enabled => _isChartManagerV5Enabled.Value;

        /// <summary>
        /// With their fallback of false, this switch and the next two CHARTS disable switches
        /// report not disabled unless the store supplies another value.
        /// </summary>
        static readonly ISetting<bool> _isDisabledExportToFileDoneSignal = new LazyInitializer<bool>(() => BoolSetting("CHARTS", "IS_DISABLED_FOR_EXPORT_TO_FILE_DONE_SIGNAL", false));
        public static bool IsDisabledExportToFileDoneSignal => _isDisabledExportToFileDoneSignal.Value;

        static readonly ISetting<bool> _isDisabledForExcelFormulaFix = new LazyInitializer<bool>(() => BoolSetting("CHARTS", "IS_DISABLED_FOR_EXCEL_FORMULA_FIX", false));
        public static bool IsDisabledForExcelFormulaFix => _isDisabledForExcelFormulaFix.Value;

        static readonly ISetting<bool> _isDisabledForDtCastFix = new LazyInitializer<bool>(() => BoolSetting("CHARTS", "IS_DISABLED_FOR_DT_CAST_FIX", false));
        public static bool IsDisabledForDtCastFix => _isDisabledForDtCastFix.Value;

        /// <summary>
        /// Unlike most switches here, this one defaults to true when the key is missing.
        /// </summary>
        static readonly ISetting<bool> _isHideFooterTextEnabled = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_HIDEFOOTERTEXT_ENABLED", true));
        public static bool IsHideFooterTextEnabled => _isHideFooterTextEnabled.Value;

        /// <summary>
        /// The CHARTS switches in this stretch mix their fallbacks: this one and the TcHost switch
        /// fall back to false, while the two after them fall back to true.
        /// </summary>
        static readonly ISetting<bool> _isLinkSameSecurityEnabled = new LazyInitializer<bool>(() => BoolSetting("CHARTS", "IS_LINKSAMESECURITY_ENABLED", false));
        public static bool IsLinkSameSecurityEnabled => _isLinkSameSecurityEnabled.Value;

        static readonly ISetting<bool> _isEnabledTcHost = new LazyInitializer<bool>(() => BoolSetting("CHARTS", "IS_ENABLED_TCHOST_NOV", false));
        public static bool IsEnabledTcHost => _isEnabledTcHost.Value;

        /// <summary>
        /// Defaults to true when the key is missing.
        /// </summary>
        static readonly ISetting<bool> _isEnabledTcErrorLogging = new LazyInitializer<bool>(() => BoolSetting("CHARTS", "IS_ENABLED_TC_ERRORLOGGING", true));
        public static bool IsEnabledTcErrorLogging => _isEnabledTcErrorLogging.Value;

        /// <summary>
        /// Defaults to true when the key is missing.
        /// </summary>
        static readonly ISetting<bool> _isEnabledTcTimeOverride = new LazyInitializer<bool>(() => BoolSetting("CHARTS", "IS_ENABLED_TC_TIMEOVERRIDE", true));
        public static bool IsEnabledTcTimeOverride => _isEnabledTcTimeOverride.Value;

        static readonly ISetting<bool> _isEnabledHSCharts = new LazyInitializer<bool>(() => BoolSetting("CHARTS", "IS_ENABLED_HSCHARTS", false));
        /// <summary>
        /// HSCharts and SGCharts are handed out as wrappers; subscribing to Updated on them has no
        /// effect, so a caller that needs the current state must read Value again.
        /// </summary>
        public static ISetting<bool> IsEnabledHSCharts => _isEnabledHSCharts;

        static readonly ISetting<bool> _isEnabledSGCharts = new LazyInitializer<bool>(() => BoolSetting("CHARTS", "IS_ENABLED_SGCHARTS", false));
        public static ISetting<bool> IsEnabledSGCharts => _isEnabledSGCharts;

        // [2012-07] Charts Wallet Display
        static readonly ISetting<int> _chartWidth = new LazyInitializer<int>(() => IntSetting("CHARTS", "CHARTWIDTH", defaultValue: 516));
        /// <summary>
        /// Width and height are separate lookups: with only CHARTWIDTH set to 800, the pair
        /// returned is 800 by 216.
        /// </summary>
        public static int ChartWidth => _chartWidth.Value;

        static readonly ISetting<int> _chartHeight = new LazyInitializer<int>(() => IntSetting("CHARTS", "CHARTHEIGHT", defaultValue: 216));
        /// <summary>
        /// Integer settings go through IntSetting, which differs from BoolSetting only in the type
        /// argument passed to ApiRegistrySetting.
        /// </summary>
        public static int ChartHeight => _chartHeight.Value;

        /// <summary>
        /// The default of 0 applies when the key is missing; how the interval is used is up to the
        /// callers.
        /// </summary>
        static readonly ISetting<int> _chartReqInterval = new LazyInitializer<int>(() => IntSetting("CHARTS", "CHARTREQINTERVAL", defaultValue: 0));
        public static int ChartReqInterval => _chartReqInterval.Value;

        /// <summary>
        /// Defaults to true, so when the key is missing chart controls are not reused.
        /// </summary>
        static readonly ISetting<bool> _isDisabledForChartControlReUse = new LazyInitializer<bool>(() => BoolSetting("CHARTS", "IS_DISABLED_CHARTCONTROL_REUSE", true));
        public static bool IsDisabledForChartContrlReUse => _isDisabledForChartControlReUse.Value;

        /// <summary>
        /// Defaults to true when the key is missing.
        /// </summary>
        static readonly ISetting<bool> _isEnabledForChartReadOnly = new LazyInitializer<bool>(() => BoolSetting("CHARTS", "IS_ENABLED_CHART_READONLY", true));
        public static bool IsEnabledForChartReadOnly => _isEnabledForChartReadOnly.Value;

        static readonly ISetting<bool> _isChartManagerMTModeEnabled = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_CHARTMANAGER_MTMODE_ENABLED", false));
        public static bool IsChartManagerMTModeEnabled => _isChartManagerMTModeEnabled.Value;

        /// <summary>
        /// The workspaces, theme override, Word bookmarks and config migration switches each fall
        /// back to false and are returned as plain bools.
        /// </summary>
        static readonly ISetting<bool> _isChartWorkspacesEnabled = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_CHARTWORKSPACES_ENABLED", false));
        public static bool IsChartWorkspacesEnabled => _isChartWorkspacesEnabled.Value;

        static readonly ISetting<bool> _isChartThemeOverrideEnabled = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_CHARTTHEMEOVERRIDE_ENABLED", false));
        public static bool IsChartThemeOverrideEnabled => _isChartThemeOverrideEnabled.Value;

        static readonly ISetting<bool> _isChartBookmarksInWordEnabled = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_CHARTBOOKMARKSINWORD_ENABLED", false));
        public static bool IsChartBookmarksInWordEnabled => _isChartBookmarksInWordEnabled.Value;

        static readonly ISetting<bool> _isConfigMigrationEnabled = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_CONFIG_MIGRATION_ENABLED", false));
        public static bool IsConfigMigrationEnabled => _isConfigMigrationEnabled.Value;

        /// <summary>
        /// The DATA_TRANSPARENCY switches begin here; the field names are shorter than the
        /// properties, so _segdt, for example, backs IsEnabledForSegDT.
        /// </summary>
        static readonly ISetting<bool> _segdt = new LazyInitializer<bool>(() => BoolSetting("DATA_TRANSPARENCY", "ENABLESEGDT", false));
        public static bool IsEnabledForSegDT => _segdt.Value;

        /// <summary>
        /// This key and ENABLEDLOWERCASEDT_V2 further down are distinct entries; setting one leaves
        /// the other property unchanged.
        /// </summary>
        static readonly ISetting<bool> _lowerCaseDT = new LazyInitializer<bool>(() => BoolSetting("DATA_TRANSPARENCY", "ENABLEDLOWERCASEDT", false));
        public static bool IsEnabledForLowerCaseDT => _lowerCaseDT.Value;

        /// <summary>
        /// Periodicity inference has two keys, one general and one for new-style dates, and this
        /// class reads them without linking them.
        /// </summary>
        static readonly ISetting<bool> _inferPeriodicity = new LazyInitializer<bool>(() => BoolSetting("DATA_TRANSPARENCY", "ENABLEDINFERPERIODICITY", false));
        public static bool IsEnabledForInferPeriodicity => _inferPeriodicity.Value;

        /// <summary>
        /// Date-override injection is a separate enable switch and is not tied to the periodicity
        /// keys around it.
        /// </summary>
        static readonly ISetting<bool> _injectDateOverridesInDTRequest = new LazyInitializer<bool>(() => BoolSetting("DATA_TRANSPARENCY", "ENABLEDINJECTDATEOVERRIDESINDTREQUEST", false));
        public static bool IsEnabledForInjectDateOverridesInDTRequest => _injectDateOverridesInDTRequest.Value;

        static readonly ISetting<bool> _inferPeriodicityForNewStyleDates = new LazyInitializer<bool>(() => BoolSetting("DATA_TRANSPARENCY", "ENABLEDINFERPERIODICITYNEWSTYLEDATES", false));
        public static bool IsEnabledForInferNewStyleDatesPeriodicity => _inferPeriodicityForNewStyleDates.Value;

        /// <summary>
        /// The V2 request and V2 overrides switches are independent, so the store can set overrides
        /// as disabled while the request switch still reports not disabled.
        /// </summary>
        static readonly ISetting<bool> _disableV2TransparencyRequest = new LazyInitializer<bool>(() => BoolSetting("DATA_TRANSPARENCY", "DISABLEV2TRANSPARENCYREQUEST", false));
        public static bool IsDisabledV2TransparencyRequest => _disableV2TransparencyRequest.Value;

        static readonly ISetting<bool> _disableV2TransparencyOverrides = new LazyInitializer<bool>(() => BoolSetting("DATA_TRANSPARENCY", "DISABLEV2TRANSPARENCYOVERRIDES", false));
        public static bool IsDisabledV2TransparencyOverrides => _disableV2TransparencyOverrides.Value;

        static readonly ISetting<bool> _disableDLDataRequestHack = new LazyInitializer<bool>(() => BoolSetting("DATA_TRANSPARENCY", "DISABLEDLDATAREQUESTHACK", false));
        public static bool IsDisabledDLDataRequestHack => _disableDLDataRequestHack.Value;
        

        /// <summary>
        /// With neither key set, IsEnabledForNextDayFill and IsDisabledForNaFill both return false,
        /// because one is an enable switch and the other a disable switch: next-day fill reports
        /// off and NA fill reports not disabled.
        /// </summary>
        static readonly ISetting<bool> _isEnabledForNextDayFill = new LazyInitializer<bool>(() => BoolSetting("BBRTD", "ISENABLEDFORNEXTDAYFILL", false));
        public static bool IsEnabledForNextDayFill => _isEnabledForNextDayFill.Value;

        static readonly ISetting<bool> _isDisabledForNaFill = new LazyInitializer<bool>(() => BoolSetting("BBRTD", "ISDISABLEDFORNAFILL", false));
        public static bool IsDisabledForNaFill => _isDisabledForNaFill.Value;

        /// <summary>
        /// The DIAGNOSTICS section starts here and mixes one bool switch with the two integer
        /// timings below it.
        /// </summary>
        static readonly ISetting<bool> _disableSilentNonAdminRepair = new LazyInitializer<bool>(() => BoolSetting("DIAGNOSTICS", "DISABLESILENTNONADMINREPAIR", false));
        public static bool DisableSilentNonAdminRepair => _disableSilentNonAdminRepair.Value;

        /// <summary>
        /// The default of 3600 equals one hour if the value is counted in seconds.
        /// </summary>
        static readonly ISetting<int> _diagPollTime = new LazyInitializer<int>(() => IntSetting("DIAGNOSTICS", "POLLTIMEV2", defaultValue: 3600));
        /// <summary>
        /// Returned as a plain int, so the caller gets whatever the setting yields at read time;
        /// nothing here checks for zero or negative values.
        /// </summary>
        public static int DiagPollTime => _diagPollTime.Value;

        /// <summary>
        /// The default of 86400 equals one day if the value is counted in seconds, which is 24
        /// times the default poll time.
        /// </summary>
        static readonly ISetting<int> _diagRunInterval = new LazyInitializer<int>(() => IntSetting("DIAGNOSTICS", "RUNINTERVAL", defaultValue: 86400));
        public static int DiagRunInterval => _diagRunInterval.Value;


        /// <summary>
        /// Shares section NavigationTaskpane with the economic indicator switch, but unlike that
        /// key this one is written in upper case.
        /// </summary>
        static readonly ISetting<bool> _isEnabledForTechnicalAnalysisNavPane = new LazyInitializer<bool>(() => BoolSetting("NavigationTaskpane", "ISENABLEDFORTECHNICALANALYSIS", false));
        public static bool IsEnabledForTechnicalAnalysisNavPane => _isEnabledForTechnicalAnalysisNavPane.Value;

        /// <summary>
        /// The string-value transparency and expected-value rounding switches pass the fallback by
        /// name, which is the same false the other switches pass positionally.
        /// </summary>
        static readonly ISetting<bool> _disableStringValueTransparency = new LazyInitializer<bool>(() => BoolSetting("DATA_TRANSPARENCY", "DISABLESTRINGVALUETRANSPARENCY", defaultValue: false));
        public static bool IsDisabledStringValueTransparency => _disableStringValueTransparency.Value;

        static readonly ISetting<bool> _enableDTExpectedValueRounding = new LazyInitializer<bool>(() => BoolSetting("DATA_TRANSPARENCY", "ENABLEDTEXPECTEDVALUEROUNDING", defaultValue: false));
        public static bool IsEnabledDTExpectedValueRounding => _enableDTExpectedValueRounding.Value;

        static readonly ISetting<bool> _lowerCaseDTV2 = new LazyInitializer<bool>(() => BoolSetting("DATA_TRANSPARENCY", "ENABLEDLOWERCASEDT_V2", false));
        public static bool IsEnabledForLowerCaseDTV2 => _lowerCaseDTV2.Value;

        static readonly ISetting<bool> _disableSignPrefix = new LazyInitializer<bool>(() => BoolSetting("DATA_TRANSPARENCY", "DISABLE_SIGN_PREFIX", false));
        public static bool IsDisabledSignPrefix => _disableSignPrefix.Value;

        static readonly ISetting<bool> _drqs38361029FixMar7 = new LazyInitializer<bool>(() => BoolSetting("DATA_TRANSPARENCY", "DRQS_38361029_FIX_MAR7", false));
        public static bool IsEnabledForDrqs38361029Fix => _drqs38361029FixMar7.Value;




        /// <summary>
        /// Like the other DATA_TRANSPARENCY switches, the legacy fields file switch is built only
        /// when it is first read.
        /// </summary>
        static readonly ISetting<bool> _enableLegacyDTFieldsFile = new LazyInitializer<bool>(() => BoolSetting("DATA_TRANSPARENCY", "ENABLE_LEGACY_DT_FIELDS_FILE", false));
        public static bool IsEnabledForLegacyDTFieldsFile => _enableLegacyDTFieldsFile.Value;

        /// <summary>
        /// V7 polling and V6 rehydration are TSAPI switches returned as plain bools, unlike the two
        /// earlier TSAPI switches, which are returned as wrappers.
        /// </summary>
        static readonly ISetting<bool> _isEnabledForTsapiV7Polling = new LazyInitializer<bool>(() => BoolSetting("TSAPI", "ISENABLEDFORV7POLLINGV2", false));
        public static bool IsEnabledForTsapiV7Polling => _isEnabledForTsapiV7Polling.Value;

        static readonly ISetting<bool> _isEnabledForTsapiV6Rehydration = new LazyInitializer<bool>(() => BoolSetting("TSAPI", "ISENABLEDFORV6REHYDRATION", false));
        public static bool IsEnabledForTsapiV6Rehydration => _isEnabledForTsapiV6Rehydration.Value;

        /// <summary>
        /// The store key carries a _V3 suffix that the property name lacks, so the property is
        /// IsEnabledForProfiler while the entry is IsEnabledForOfcProfiler_V3.
        /// </summary>
        static readonly ISetting<bool> _isEnabledForProfiler = new LazyInitializer<bool>(() => BoolSetting("OFC_PROFILER", "IsEnabledForOfcProfiler_V3", defaultValue: false));
        public static bool IsEnabledForProfiler => _isEnabledForProfiler.Value;

        /// <summary>
        /// The key is in mixed case, unlike most BBRTD keys here, which are in upper case.
        /// </summary>
        static readonly ISetting<bool> _isEnabledForBPUBUpdateOnFileOpen = new LazyInitializer<bool>(() => BoolSetting("BBRTD", "IsEnabledForBPUBUpdateOnFileOpen", false));
        public static bool IsEnabledForBPUBUpdateOnFileOpen => _isEnabledForBPUBUpdateOnFileOpen.Value;

        /// <summary>
        /// In the RIBBON section, profile support reads key ProfileSupportV2, and the common
        /// profile config switch is a separate key in the same section.
        /// </summary>
        static readonly ISetting<bool> _ribbonProfileSupport = new LazyInitializer<bool>(() => BoolSetting("RIBBON", "ProfileSupportV2", false));
        public static bool RibbonProfileSupport => _ribbonProfileSupport.Value;

        static readonly ISetting<bool> _ribbonDisableCommonProfileConfig = new LazyInitializer<bool>(() => BoolSetting("RIBBON", "DisableCommonProfileConfig", false));
        public static bool RibbonDisableCommonProfileConfig => _ribbonDisableCommonProfileConfig.Value;
        

        static readonly ISetting<bool> _useUUIDForCurves = new LazyInitializer<bool>(() => BoolSetting("BBRTD", "USEUUIDFORCURVES", false));
        public static bool UseUUIDForCurves => _useUUIDForCurves.Value;

        /// <summary>
        /// Every LinkManager switch is returned as a wrapper, so code holding one reads each flag
        /// at its own time.
        /// </summary>
        static readonly ISetting<bool> _isEnabledForLinkManagerV2 = new LazyInitializer<bool>(() => BoolSetting("LinkManager", "IsEnabledForV2", false));
        public static ISetting<bool> IsEnabledForLinkManagerV2 => _isEnabledForLinkManagerV2;

        static readonly ISetting<bool> _isDisabledForLinkManagerV2KillExcelOnExit = new LazyInitializer<bool>(() => BoolSetting("LinkManager", "IsDisabledForKillExcelOnExit", false));
        public static ISetting<bool> IsDisabledForLinkManagerV2KillExcelOnExit => _isDisabledForLinkManagerV2KillExcelOnExit;

        /// <summary>
        /// The field names in this group start with an upper-case letter after the underscore; they
        /// are private, so renaming them would not affect callers.
        /// </summary>
        static readonly ISetting<bool> _LinkManagerHideUpdateFromCurrentOption = new LazyInitializer<bool>(() => BoolSetting("LinkManager", "HideUpdateFromCurrentOption", defaultValue: false));
        public static ISetting<bool> LinkManagerHideUpdateFromCurrentOption => _LinkManagerHideUpdateFromCurrentOption;

        static readonly ISetting<bool> _LinkManagerIsDisabledForEmfCache = new LazyInitializer<bool>(() => BoolSetting("LinkManager", "IsDisabledForEmfCache", defaultValue: false));
        public static ISetting<bool> LinkManagerIsDisabledForEmfCache => _LinkManagerIsDisabledForEmfCache;

        /// <summary>
        /// The key starts with a lower-case i, and it is sent to GetKey exactly as written.
        /// </summary>
        static readonly ISetting<bool> _LinkManagerisDisabledForV2ShutdownEvents = new LazyInitializer<bool>(() => BoolSetting("LinkManager", "isDisabledForV2ShutdownEvents", defaultValue: false));
        public static ISetting<bool> LinkManagerisDisabledForV2ShutdownEvents => _LinkManagerisDisabledForV2ShutdownEvents;

        /// <summary>
        /// Returned as a wrapper, so the encoding choice is read when a caller asks for Value, not
        /// when the class loads.
        /// </summary>
        static readonly ISetting<bool> _fallbackToXMLMessageEncoding = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "FALLBACK_TO_XML_MESSAGE_ENCODING", defaultValue: false));
        public static ISetting<bool> FallbackToXMLMessageEncoding => _fallbackToXMLMessageEncoding;

        static readonly ISetting<bool> _isCustomUiCompilerDemoEnabled = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_CUSTOM_UI_COMPILER_DEMO_ENABLED", defaultValue: false));
        public static ISetting<bool> IsCustomUiCompilerDemoEnabled => _isCustomUiCompilerDemoEnabled;

        /// <summary>
        /// The next three OFCUI switches are plain bools, and the two template tool switches are
        /// independent keys.
        /// </summary>
        static readonly ISetting<bool> _isDisabledForTerminalConnect = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_DISABLED_FOR_TERMINAL_CONNECT", false));
        public static bool IsDisabledForTerminalConnect => _isDisabledForTerminalConnect.Value;

        static readonly ISetting<bool> _isEnabledForXltpTemplateTool = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_ENABLED_FOR_XLTP_TEMPLATE_TOOL", false));
        public static bool IsEnabledForXltpTemplateTool => _isEnabledForXltpTemplateTool.Value;

        static readonly ISetting<bool> _isEnabledForBundleTemplateTool = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_ENABLED_FOR_BUNDLE_TEMPLATE_TOOL", false));
        public static bool IsEnabledForBundleTemplateTool => _isEnabledForBundleTemplateTool.Value;

        /// <summary>
        /// Defaults to true when the key is missing.
        /// </summary>
        static readonly ISetting<bool> _isEnabledForBDDAFelix = new LazyInitializer<bool>(() => BoolSetting("OFCDATA", "IS_BDDAV2_ENABLED_JUL19", true));
        public static bool IsEnabledForBDDAFelix => _isEnabledForBDDAFelix.Value;

        /// <summary>
        /// Builds a bool setting bound to GetKey, so every bool switch in this class reads through
        /// the same lookup; defaultValue applies when the key is missing.
        /// </summary>
        private static ISetting<bool> BoolSetting(string section, string key, bool defaultValue)
        {
            // GetKey is passed as a method group, so the setting calls back into this class's
            // lookup. Each call creates a new setting object, which is why each switch goes
            // through a LazyInitializer that keeps just one.
            return new ApiRegistrySetting<bool>(section, key, GetKey, defaultValue);
        }

        /// <summary>
        /// Same as BoolSetting but for integer limits; defaultValue applies when the key is
        /// missing.
        /// </summary>
        private static ISetting<int> IntSetting(string section, string key, int defaultValue)
        {
            // Called only from the lazy factories of the six integer settings: chart width, chart
            // height, request interval, the two diagnostics timings and the bulk upload threshold.
            return new ApiRegistrySetting<int>(section, key, GetKey, defaultValue);
        }

        /// <summary>
        /// Wraps a setting factory so the store is not read when the type is loaded; the wrapped
        /// setting is built on the first read of Value and then reused for every later read.
        /// </summary>
        private class LazyInitializer<T>: ISetting<T>, ISettingReader<T>
        {
            /// <summary>
            /// Kept for the wrapper's lifetime so the factory can run again if it returns null or
            /// throws; an exception from the factory leaves _setting null and reaches the caller of
            /// Value.
            /// </summary>
            private readonly Func<ISetting<T>> _initializationFunc;

            /// <summary>
            /// A null factory is not checked here; it would fail with a NullReferenceException on
            /// the first read of Value.
            /// </summary>
            public LazyInitializer(Func<ISetting<T>> initializationFunc)
            {
                _initializationFunc = initializationFunc;
            }

            /// <summary>
            /// Marked volatile so that a setting assigned on one thread is seen by reads on other
            /// threads without a lock; it stays null until the first read.
            /// </summary>
            private volatile ISetting<T> _setting;

            /// <summary>
            /// Each read calls Value on the built setting, so the wrapper caches the setting object
            /// rather than the value it yields.
            /// </summary>
            public T Value
            {
                get
                {
                    // Copies the volatile field into a local once, so the null check and the later
                    // use see the same reference even if another thread assigns the field in
                    // between.
                    var localRef = _setting;
                    // There is no lock here: two threads reading for the first time can both run
                    // the factory and each assign a new setting. The last assignment wins, and
                    // every later read uses that one instance.
                    if (localRef == null)
                        localRef = _setting = _initializationFunc();
                    // If the factory returns null, the field stays null, so the factory runs again
                    // on the next read, and this read yields default(T), which is false for bool
                    // and 0 for int.
                    return localRef == null ? default(T) : localRef.Value;
                }
                // These settings are read only; any attempt to assign Value throws instead of
                // writing to the store.
                set { throw new NotSupportedException(); }
            }

            /// <summary>
            /// Handlers are accepted and dropped, so subscribers to Updated are never called
            /// through this wrapper, even if the wrapped setting raises its own event.
            /// </summary>
            public event Action<T> Updated
            {
                // Nothing is stored, so the wrapper holds no references to subscribers, and
                // removing a handler does nothing either.
                add { }
                remove { }
            }
        }

        /// <summary>
        /// Defaults to true when the key is missing, unlike the curve strip and the other switches
        /// next to it.
        /// </summary>
        static readonly ISetting<bool> _isEnabledForCurves = new LazyInitializer<bool>(() => BoolSetting("BBRTD", "ISENABLEDFORCURVES", defaultValue: true));
        public static ISetting<bool> IsEnabledForCurves => _isEnabledForCurves;

        static readonly ISetting<bool> _isEnabledForCurvesStrip = new LazyInitializer<bool>(() => BoolSetting("BBRTD", "ISENABLEDFORCURVESTRIP", defaultValue: false));
        public static ISetting<bool> IsEnabledForCurvesStrip => _isEnabledForCurvesStrip;

        /// <summary>
        /// IsEnabledForDlib reads key ISENABLEDFORBSWPM, so the property and key names do not
        /// match.
        /// </summary>
        static readonly ISetting<bool> _isEnabledForDlib = new LazyInitializer<bool>(() => BoolSetting("BBRTD", "ISENABLEDFORBSWPM", defaultValue: false));
        public static ISetting<bool> IsEnabledForDlib => _isEnabledForDlib;

        // Remove static png charts.
        static readonly ISetting<bool> _disableGExcelSvCharts = new LazyInitializer<bool>(() => BoolSetting("Charts", "DisableGExcelSvCharts", defaultValue: false));
        public static ISetting<bool> DisableGExcelSvCharts => _disableGExcelSvCharts;

        // Enable Excel2013 Task Pane
        static readonly ISetting<bool> _isDisabledForExcel2013TaskPane = new LazyInitializer<bool>(() => BoolSetting("NavigationTaskpane", "DRQS39220719_DISABLE", defaultValue: false));
        /// <summary>
        /// The store key is a disable switch, and the property inverts it: with the key missing the
        /// default false yields true, so the feature is on unless the key is set.
        /// </summary>
        public static bool IsEnabledForExcel2013TaskPane => !_isDisabledForExcel2013TaskPane.Value;

        /// <summary>
        /// The Wizard section switches start here; each one falls back to false and is returned as
        /// a plain bool.
        /// </summary>
        static readonly ISetting<bool> _isDisabledNonGregorianCdrFix = new LazyInitializer<bool>(() => BoolSetting("Wizard", "IS_DISABLED_NON_GREGORIAN_CDR_FIX", defaultValue: false));
        public static bool IsDisabledNonGregorianCdrFix => _isDisabledNonGregorianCdrFix.Value;


        static readonly ISetting<bool> _isDisabledForInvariantIndexName = new LazyInitializer<bool>(() => BoolSetting("Wizard", "DRQS53143566_DISABLE", defaultValue: false));
        public static bool IsDisabledForInvariantIndexName => _isDisabledForInvariantIndexName.Value;

        static readonly ISetting<bool> _isDisabledForPreviewOptimization = new LazyInitializer<bool>(() => BoolSetting("Wizard", "ISDISABLEDFORPREVIEWOPTIMIZATION", defaultValue: false));
        public static bool IsDisabledForPreviewOptimization => _isDisabledForPreviewOptimization.Value;


        // [2013.06] Hide server selection tab in Data Pull Request
        static readonly ISetting<bool> _isHideServerTab = new LazyInitializer<bool>(() => BoolSetting("Wizard", "HIDESERVERTAB", defaultValue: false));
        /// <summary>
        /// Not inverted: the property says hidden and returns the HIDESERVERTAB flag as read.
        /// </summary>
        public static bool IsServerTabHidden => _isHideServerTab.Value;

        static readonly ISetting<bool> _isDisabledForOverrideServiceName = new LazyInitializer<bool>(() => BoolSetting("BBRTD", "ISDISABLEDFOROVERRIDESERVICENAME", defaultValue: false));
        public static bool IsDisabledForOverrideServiceName => _isDisabledForOverrideServiceName.Value;

        static readonly ISetting<bool> _isDisabledForDefaultRefreshWorksheet = new LazyInitializer<bool>(() => BoolSetting("RIBBON", "DRQS42668043_Dec2013_DISABLE", defaultValue: false));
        /// <summary>
        /// Inverted like IsEnabledForExcel2013TaskPane: the feature is on unless the disable key is
        /// set to true.
        /// </summary>
        public static bool IsEnabledForDefaultRefreshWorksheet => !_isDisabledForDefaultRefreshWorksheet.Value;

        // Disable new Zorder for SDI2013 since it conflicts with the new taskpane
        static readonly ISetting<bool> _isDisabledForSDI2013ZOrder = new LazyInitializer<bool>(() => BoolSetting("ExcelTemplateLibrary", "DRQS38617510_JUN2014_DISABLE", defaultValue: false));
        /// <summary>
        /// Inverted like IsEnabledForExcel2013TaskPane: the z-order behaviour is on unless the
        /// disable key is set to true.
        /// </summary>
        public static bool IsEnabledForSDI2013ZOrder => !_isDisabledForSDI2013ZOrder.Value;

        // Old Zorder workaround for sddl
        static readonly ISetting<bool> _isEnabledForOldZOrderWorkAround = new LazyInitializer<bool>(() => BoolSetting("NavigationTaskpane", "DRQS19841944_ENABLE", defaultValue: false));
        /// <summary>
        /// Returned unchanged, unlike the taskpane and z-order accessors above, which negate a
        /// disable key.
        /// </summary>
        public static bool IsEnabledForOldZOrderWorkAround => _isEnabledForOldZOrderWorkAround.Value;

        // B-Matrix 
        static readonly ISetting<bool> _isEnabledForBMatrix = new LazyInitializer<bool>(() => BoolSetting("BBRTD", "ISENABLEDFORBMATRIXV2", false));
        /// <summary>
        /// The property drops the V2 suffix that the key ISENABLEDFORBMATRIXV2 carries.
        /// </summary>
        public static bool IsEnabledForBMatrix => _isEnabledForBMatrix.Value;

        // Overly long data is not working with deeplinks
        static readonly ISetting<bool> _isDisabledForXlfpsvcStripChunkFromResponse = new LazyInitializer<bool>(() => BoolSetting("Wizard", "ISDISABLEDFORXLFPSVCSTRIPCHUNKFROMRESPONSE", defaultValue: false));
        /// <summary>
        /// Both Xlfpsvc switches sit in the Wizard section and are separate keys, so either one can
        /// be set on its own.
        /// </summary>
        public static bool IsDisabledForXlfpsvcStripChunkFromResponse => _isDisabledForXlfpsvcStripChunkFromResponse.Value;

        // Overly long data is not working with deeplinks
        static readonly ISetting<bool> _isDisabledForXlfpsvcExtendedDescription = new LazyInitializer<bool>(() => BoolSetting("Wizard", "ISDISABLEDFORXLFPSVCEXTENDEDDESCRIPTION", defaultValue: false));
        public static bool IsDisabledForXlfpsvcExtendedDescription => _isDisabledForXlfpsvcExtendedDescription.Value;

        /// <summary>
        /// The two internal testing switches and the HFN proxy webview switch are each a plain bool
        /// read from OFCUI.
        /// </summary>
        static readonly ISetting<bool> _isEnabledForInternalUITesting = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_ENABLED_FOR_INTERNAL_UI_TESTING", false));
        public static bool IsEnabledForInternalUITesting => _isEnabledForInternalUITesting.Value;

        static readonly ISetting<bool> _isEnabledForInternalUISnippetTesting = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_ENABLED_FOR_INTERNAL_UI_SNIPPET_TESTING", false));
        public static bool IsEnabledForInternalUISnippetTesting => _isEnabledForInternalUISnippetTesting.Value;

        static readonly ISetting<bool> _isWebviewDisabledForHFNProxy = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_WEBVIEW_DISABLED_FOR_HFN_PROXY", false));
        public static bool IsWebviewDisabledForHFNProxy => _isWebviewDisabledForHFNProxy.Value;

        /// <summary>
        /// The four BBRTD manual-calc refresh switches are read separately, and this class does not
        /// require one before another; for example, the auto-calculate key set to true with the
        /// batch key false is returned just as read.
        /// </summary>
        static readonly ISetting<bool> _enableManualCalcBatchRefresh = new LazyInitializer<bool>(() => BoolSetting("BBRTD", "ENABLEMANUALCALCREFRESHBATCH_NOV15", defaultValue: false));
        public static bool IsEnabledForManualCalcBatchRefresh => _enableManualCalcBatchRefresh.Value;

        static readonly ISetting<bool> _isEnabledManualCalcF9Refresh = new LazyInitializer<bool>(() => BoolSetting("BBRTD", "ISENABLEDFORF9BATCHREFRESH", defaultValue: false));
        public static bool IsEnabledManualCalcF9Refresh => _isEnabledManualCalcF9Refresh.Value;

        static readonly ISetting<bool> _isEnabledManualCalcAutoCalculate = new LazyInitializer<bool>(() => BoolSetting("BBRTD", "AUTOCALCULATEAFTERMANUALBATCHREFRESH", defaultValue: false));
        public static bool IsEnabledManualCalcAutoCalculate => _isEnabledManualCalcAutoCalculate.Value;

        static readonly ISetting<bool> _isForcedForEnhancedRefresh = new LazyInitializer<bool>(() => BoolSetting("BBRTD", "FORCEMANUALCALCBATCHREFRESH", defaultValue: false));
        public static bool IsForcedForEnhancedRefresh => _isForcedForEnhancedRefresh.Value;

        /// <summary>
        /// This is the only PUBLISHING key in this class.
        /// </summary>
        static readonly ISetting<bool> _isDisabledForNewBasvUrl = new LazyInitializer<bool>(() => BoolSetting("PUBLISHING", "ISDISABLEDFORNEWBASVURL", defaultValue: false));
        public static bool IsDisabledForNewBasvUrl => _isDisabledForNewBasvUrl.Value;

        /// <summary>
        /// Returned as a wrapper, like the OFCUI disable switches for user action tracking, the
        /// persistence library and the external notification service below.
        /// </summary>
        static readonly ISetting<bool> _isDisabledForRestoreFilterData = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_DISABLED_FOR_RESTORE_FILTER_DATA", false));
        public static ISetting<bool> IsDisabledForRestoreFilterData => _isDisabledForRestoreFilterData;

        /// <summary>
        /// Returned as the wrapper, so callers read the value only when they need it; the default
        /// of 50000 applies when the key is missing.
        /// </summary>
        static readonly ISetting<int> _emrsBulkUploadThreshold = new LazyInitializer<int>(() => IntSetting("OFCUI", "EMRS_BULKUPLOAD_THRESHOLD", defaultValue: 50000));
        public static ISetting<int> EMRSBulkUploadThreshold => _emrsBulkUploadThreshold;

        static readonly ISetting<bool> _isEnabledForTerminalLanguage = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_ENABLED_FOR_TERMINAL_LANGUAGE", false));
        public static bool IsEnabledForTerminalLanguage => _isEnabledForTerminalLanguage.Value;

        static readonly ISetting<bool> _isDisabledForUserActionTracking = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_DISABLED_FOR_USER_ACTION_TRACKING", false));
        public static ISetting<bool> IsDisabledForUserActionTracking => _isDisabledForUserActionTracking;

        static readonly ISetting<bool> _isDisabledForPersistenceLibrary = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_DISABLED_FOR_PERSISTENCE_LIBRARY_MAY18", false));
        public static ISetting<bool> IsDisabledForPersistenceLibrary => _isDisabledForPersistenceLibrary;

        static readonly ISetting<bool> _isDisabledForExternalNotificationService = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_DISABLED_FOR_EXTERNAL_NOTIFICATION_SERVICE", false));
        public static ISetting<bool> IsDisabledForExternalNotificationService => _isDisabledForExternalNotificationService;

        /// <summary>
        /// The legacy alert and ZFP switches are wrappers, and the two ZFP keys are independent, so
        /// the LL variant can report enabled while the base one reports disabled.
        /// </summary>
        static readonly ISetting<bool> _isDisabledForLegacyAlerts = new LazyInitializer<bool>(() => BoolSetting("BBRTD", "IS_DISABLED_FOR_LEGACY_ALERT", false));
        public static ISetting<bool> IsDisabledForLegacyAlerts => _isDisabledForLegacyAlerts;

        static readonly ISetting<bool> _isZfpEnabled = new LazyInitializer<bool>(() => BoolSetting("BBRTD", "IS_ZFP_ENABLED", false));
        public static ISetting<bool> IsZfpEnabled => _isZfpEnabled;

        static readonly ISetting<bool> _isZfpLLEnabled = new LazyInitializer<bool>(() => BoolSetting("BBRTD", "IS_ZFP_OVER_LL_ENABLED", false));
        public static ISetting<bool> IsZfpLLEnabled => _isZfpLLEnabled;

        /// <summary>
        /// The OFCDATA switches for BLQA and BVOLP fall back to false, unlike the BDDA switch in
        /// the same section, which falls back to true.
        /// </summary>
        static readonly ISetting<bool> _isBLQAEnabled = new LazyInitializer<bool>(() => BoolSetting("OFCDATA", "IS_BLQAV2_ENABLED_APR20", defaultValue: false));
        public static ISetting<bool> IsBLQAEnabled => _isBLQAEnabled;

        static readonly ISetting<bool> _isBVOLPEnabled = new LazyInitializer<bool>(() => BoolSetting("OFCDATA", "IS_BVOLP_ENABLED_APR20", defaultValue: false));
        public static ISetting<bool> IsBVOLPEnabled => _isBVOLPEnabled;

        /// <summary>
        /// The remaining switches are plain bools, read at each property access.
        /// </summary>
        static readonly ISetting<bool> _IsEnabledForBlpapiPingMetrics = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_ENABLED_FOR_BLPAPI_PING_METRICS", false));
        public static bool IsEnabledForBlpapiPingMetrics => _IsEnabledForBlpapiPingMetrics.Value;

        /// <summary>
        /// Returns the flag as read, with no inversion, so true means the disable key is set.
        /// </summary>
        static readonly ISetting<bool> _DisabledForMetricsViaGql = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "DISABLED_FOR_CPP_METRICS_VIA_GQL", false));
        public static bool DisabledForMetricsViaGql => _DisabledForMetricsViaGql.Value;

        static readonly ISetting<bool> _enabledForLegacyDataTransparency = new LazyInitializer<bool>(() => BoolSetting("OFCUI", "IS_ENABLED_FOR_LEGACY_DATA_TRANSPARENCY", false));
        public static bool IsEnabledForLegacyDataTransparency => _enabledForLegacyDataTransparency.Value;

        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();
    }
}
