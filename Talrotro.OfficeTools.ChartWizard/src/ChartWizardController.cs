/*
 * Holds everything the chart wizard's steps share, and drives the UIP wizard navigation between
 * them. Choosing a path stores it in the task State, loads that path's view sequence from
 * PathViews into the WizardNavigator and moves on. Later steps read the stored path back through
 * ChartWizardPath. The steps fill the chart models and the SecurityList, and every change to the
 * list becomes State change notices, so the views after the security step can reset. Finish reads
 * the chart settings; the theme default is loaded from the registry at construction and written
 * back only by UpdateChartSettings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ApplicationBlocks.UIProcess;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.DataModel.Charts;
using Talrotro.OfficeTools.UIProcess;
using Talrotro.Util;
using Talrotro.Util.Api.DataTypes;

namespace Talrotro.OfficeTools.ChartWizard
{
    /// <summary>
    /// The chart wizard's controller: the path taken (in State["ChartWizardPath"]) and its steps, the wizard's
    /// state, the chart models the steps fill and the chart settings Finish reads.
    /// </summary>
    public class ChartWizardController : RangeController
    {
        public enum WizardStates
        {
            Running,
            Finished,
            Cancelled
        }

        /// <summary>The views of each path, in order (the UIP navigation graph).</summary>
        private static readonly Dictionary<ChartWizardPath, string[]> PathViews = new Dictionary<ChartWizardPath, string[]>
        {
            { ChartWizardPath.TemplatesChartPath, new[] { "ChartWizardSavedAndTemplatesControl", "ChartWizardLayoutControl" } },
            { ChartWizardPath.MultipleSecurityChartPath, new[] { "ChartWizardSecurityPicker", "ChartWizardFieldPicker", "ChartWizardDefinitionControl", "ChartWizardLayoutControl" } },
            { ChartWizardPath.SingleSecurityChartPath, new[] { "ChartWizardSecurityPicker", "ChartWizardFieldPicker", "ChartWizardDefinitionControl", "ChartWizardLayoutControl" } },
            { ChartWizardPath.TwoSecuritySpreadRatioChartPath, new[] { "ChartWizardSecurityPicker", "ChartWizardFieldPicker", "ChartWizardDefinitionControl", "ChartWizardLayoutControl" } },
            { ChartWizardPath.SeasonalityChartPath, new[] { "ChartWizardSecurityPicker", "ChartWizardFieldPicker", "ChartWizardDefinitionControl", "ChartWizardLayoutControl" } },
            { ChartWizardPath.EditChartPath, new[] { "ChartWizardLayoutControl" } },
            { ChartWizardPath.DragDropChartPath, new[] { "ChartWizardLayoutControl" } },
        };

        /// <summary>Where the wizard remembers the theme chosen with "Set Office Default" ("uuid:themeId").</summary>
        private static readonly ISetting<string> ExcelChartThemeDefaultSetting = new PersistentSettingRegistry<string>(
            new TalrotroRegistryKey<HKeyCurrentUser>(@"Office Tools\Settings", true), "ExcelChartThemeDefault", string.Empty);

        /// <summary>
        /// Static, so every controller instance shares one bookmark list: SetTalrotroBookmarks on
        /// any instance replaces what FentatraBookmarks and GetTalrotroBookmarks return for all of
        /// them.
        /// </summary>
        private static List<TalrotroBookmark> _fentatraBookmarks;

        /// <summary>
        /// One model object sits behind both MultiSecurityNoSpreadRatioChartsModel and
        /// MultipleSecurityChartsModel, so items added through either name are seen through the
        /// other.
        /// </summary>
        private readonly MultiSecurityNoSpreadRatioChartsModel _multiSecurityModel = new MultiSecurityNoSpreadRatioChartsModel();
        /// <summary>
        /// Starts empty rather than null, and the FieldList setter keeps it that way.
        /// </summary>
        private IField[] _fieldList = new IField[0];

        public ChartWizardController()
        {
            WizardState = WizardStates.Running;
            SavedChartsModel = new SavedChartsModel();
            SingleSecurityChartsModel = new SingleSecurityChartsModel();
            TwoSecuritySpreadRatioModel = new TwoSecuritySpreadRatioChartsModel();
            SecurityList = new SecurityList();
            // Subscribed right after the list is created, so every Add or Remove from any step
            // raises the SelectedYellowKeys and ResetPostSecurityPickerViews state notices.
            SecurityList.Changed += delegate { OnSelectedYellowKeysChanged(); };
            // Word and PowerPoint give no cell: the chart is then placed as at A1.
            OriginAddress = new ExcelAddress("A1", false);
            // With the TC host enabled, the size comes from the registry settings; otherwise the
            // fixed 368 by 216 is used.
            ChartControlWidth = ApiRegistrySettings.IsEnabledTcHost ? ApiRegistrySettings.ChartWidth : 368;
            ChartControlHeight = ApiRegistrySettings.IsEnabledTcHost ? ApiRegistrySettings.ChartHeight : 216;
            // Read once here; setting ExcelChartThemeDefault changes only this field until
            // UpdateChartSettings writes it back.
            _excelChartThemeDefault = ExcelChartThemeDefaultSetting.Value;
        }

        #region navigation

        public ApplicationType AppType { get; set; }

        /// <summary>
        /// Running from construction; Finished() moves it to Finished.
        /// </summary>
        public WizardStates WizardState { get; private set; }

        public event Action modelChangedHandler;

        public ChartWizardPath ChartWizardPath
        {
            // Reads back the path that NavigateNextAlongNewPath stored in the task State.
            get { return (ChartWizardPath)State["ChartWizardPath"] ?? ChartWizardPath.NonePath; }
        }

        private WizardNavigator Wizard
        {
            get { return (WizardNavigator)Navigator; }
        }

        /// <summary>Starts the path's steps after the current one and moves to the first of them.</summary>
        public void NavigateNextAlongNewPath(ChartWizardPath path)
        {
            // Precondition: path must be one of the keys of PathViews, because the indexer below
            // throws KeyNotFoundException for any other. The path is put in State before
            // navigating, so the next view already sees it through ChartWizardPath.
            State["ChartWizardPath"] = path;
            Wizard.SetPath(PathViews[path]);
            Wizard.NavigateNext();
        }

        public void NavigatingNext()
        {
            Wizard.NavigateNext();
        }

        public void NavigatingBack()
        {
            Wizard.NavigateBack();
        }

        public void Finished()
        {
            WizardState = WizardStates.Finished;
        }

        /// <summary>Ends the task without the Finish button (a double-click on a chart).</summary>
        public void CompleteTask()
        {
            // Calls the navigator's OnNavigated directly instead of taking a step transition, and
            // leaves WizardState unchanged.
            Navigator.OnNavigated();
        }

        public bool NextEnabled
        {
            // Write-only: the flag is stored with the ViewManager under this task's id and the
            // NextEnabled key.
            set { Navigator.ViewManager.StoreProperty(State.TaskId, "NextEnabled", value); }
        }

        public bool FinishEnabled
        {
            set { Navigator.ViewManager.StoreProperty(State.TaskId, "FinishEnabled", value); }
        }

        /// <summary>The caption of the step shown now.</summary>
        public string ActiveViewCaption { get; private set; }

        /// <summary>
        /// Called by each step when it becomes active; ActiveViewCaption keeps only the latest
        /// caption.
        /// </summary>
        public void ViewIsActivated(string caption)
        {
            ActiveViewCaption = caption;
        }

        public void OnModelChanged()
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a NullReferenceException.
            Action handler = modelChangedHandler;
            if (handler != null) handler();
        }

        #endregion

        #region models

        public SavedChartsModel SavedChartsModel { get; private set; }

        /// <summary>The multi-security chart's model; MultipleSecurityChartsModel is the same object.</summary>
        public MultiSecurityNoSpreadRatioChartsModel MultiSecurityNoSpreadRatioChartsModel
        {
            get { return _multiSecurityModel; }
        }

        public MultiSecurityNoSpreadRatioChartsModel MultipleSecurityChartsModel
        {
            get { return _multiSecurityModel; }
        }

        public SingleSecurityChartsModel SingleSecurityChartsModel { get; private set; }

        public TwoSecuritySpreadRatioChartsModel TwoSecuritySpreadRatioModel { get; private set; }

        public SecurityList SecurityList { get; private set; }

        /// <summary>The market sectors the field step filters on: one entry per yellow key of the picked securities.</summary>
        public SortedList SelectedYellowKeys
        {
            get
            {
                // Built afresh on each read and keyed by the sector's string, so entries come out
                // sorted by that text. A second security of an already listed sector adds nothing:
                // three securities over two sectors give two entries, and an empty list gives an
                // empty SortedList.
                SortedList keys = new SortedList();
                foreach (Security security in SecurityList.Securities)
                {
                    string key = security.MarketSector.ToString();
                    if (!keys.ContainsKey(key))
                        keys.Add(key, security.MarketSector);
                }
                return keys;
            }
        }

        public object SecurityTypeModel { get; set; }

        public object SecuritySourceModel { get; set; }

        public IField[] FieldList
        {
            get { return _fieldList; }
            // Null is stored as an empty array, so readers can enumerate FieldList without a null
            // check.
            set { _fieldList = value ?? new IField[0]; }
        }

        private void OnSelectedYellowKeysChanged()
        {
            // Raised for every list change, whether or not the set of sectors actually changed.
            State.OnStateChanged("SelectedYellowKeys");
            State.OnStateChanged("ResetPostSecurityPickerViews");
        }

        public bool IsSingleSecurityChart()
        {
            // True only for exactly one definition item; an empty model gives false.
            return MultiSecurityNoSpreadRatioChartsModel.MultiSecurityDefinitionItems.Count == 1;
        }

        public bool IsValidChartName { get; set; }

        #endregion

        #region chart settings

        public bool ShowTime { get; set; }

        public DateTime? StartDateTime { get; set; }

        public DateTime? EndDateTime { get; set; }

        public bool StartEndDateTimeRangeValid
        {
            // Both ends must be set and the start must be strictly earlier, so equal start and end
            // count as invalid.
            get { return StartDateTime.HasValue && EndDateTime.HasValue && StartDateTime.Value < EndDateTime.Value; }
        }

        public ExcelAddress OriginAddress { get; set; }

        public string OriginalOriginAddress { get; set; }

        public ExcelAddress RenderedFormulaAddress { get; set; }

        public ExcelMaxRangeCalculator XLMaxRangeCalculator { get; set; }

        public bool RenderFormula { get; set; }

        public bool SizeAndMoveWithCell { get; set; }

        public int ChartControlWidth { get; set; }

        public int ChartControlHeight { get; set; }

        public ThemeInfo ChartTheme { get; set; }

        private string _excelChartThemeDefault;

        /// <summary>"uuid:themeId" of the Office default theme; UpdateChartSettings remembers it.</summary>
        public string ExcelChartThemeDefault
        {
            get { return _excelChartThemeDefault; }
            set { _excelChartThemeDefault = value; }
        }

        public void UpdateChartSettings()
        {
            // Persists the remembered default; null is stored as an empty string.
            ExcelChartThemeDefaultSetting.Value = _excelChartThemeDefault ?? string.Empty;
        }

        public string ThemeOverrideOwnersUUID { get; set; }

        public string ThemeOverrideThemeID { get; set; }

        public string SecurityOverride { get; set; }

        public string HideFooterText { get; set; }

        public string HideFooterDate { get; set; }

        public string AutoLinkSecurity { get; set; }

        #endregion

        #region bookmarks

        public TalrotroBookmark TalrotroBookmark { get; set; }

        /// <summary>The Word document's Talrotro bookmarks, as the launcher last read them.</summary>
        public static List<TalrotroBookmark> FentatraBookmarks
        {
            get { return _fentatraBookmarks; }
        }

        public void SetTalrotroBookmarks(List<TalrotroBookmark> bookmarks)
        {
            // Stores the list itself, not a copy, in the shared static field.
            _fentatraBookmarks = bookmarks;
        }

        public List<TalrotroBookmark> GetTalrotroBookmarks()
        {
            return _fentatraBookmarks;
        }

        #endregion
    }
}
