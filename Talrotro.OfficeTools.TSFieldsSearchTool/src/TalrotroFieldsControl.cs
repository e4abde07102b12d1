/*
 * Hosts a field search panel that queries a fields service asynchronously and passes the fields
 * the user picks to a host through the AddFields event. Category searches fill a tree lazily: each
 * category node gets a placeholder child, and expanding it records that category in SearchState
 * and requests its children, which the callback attaches under the recorded node. A text search
 * also fills a paged result list 20 items at a time and asks for the next page when the list
 * raises NeedMoreData. Both kinds of search build their content and property filters from the
 * field types checked in the yellow-key picker, which opens as a popup under the drop-down button.
 * InitializeUI must run before any search because it creates the service proxy, and every service
 * callback moves back to the UI thread before it touches controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Talrotro.Api.FieldsProxy;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.TSFieldsSearchTool;
using NLog;
using Talrotro.OfficeTools.TSFieldsSearchTool.MetaData;

namespace Talrotro.OfficeTools.TSFieldsSearchTool
{
    public partial class TalrotroFieldsControl : UserControl
    {
        /// <summary>
        /// Returns whether the add was accepted; a false result makes _addAllButton_Click stop
        /// adding the remaining children of a category.
        /// </summary>
        public delegate bool AddFieldsHandler(params TsapiField[] fields);

        /// <summary>
        /// Only stored by SetWizardPath and returned by GetWizardPath; nothing else in this class
        /// reads it.
        /// </summary>
        public enum WIZARD_PATH
        {
            MostRecent,
            History,
            Other,
            SINGLE_SECURITY_CHART,
            MULTI_SECURITY_CHART,
            EXP_TWO_SECURITY_SPREAD_RATIO_CHART,
            SEASONALITY_PATH
        }

        /// <summary>
        /// Raised through NotifyAddFields with the chosen fields; when no handler is attached, the
        /// add counts as accepted.
        /// </summary>
        public event AddFieldsHandler AddFields;

        #region MAGIC NUMBERS FOR DLL

        /// <summary>
        /// Win32 values for SetWindowPos: HWND_TOPMOST and HWND_NOTOPMOST move a window into or out
        /// of the topmost z-order band, and SWP_NOSIZE with SWP_NOMOVE keep its current size and
        /// position.
        /// </summary>
        private const int HWND_TOPMOST = -1;
        private const int HWND_NOTOPMOST = -2;
        private const int SWP_NOSIZE = 0x0001;
        private const int SWP_NOMOVE = 0x0002;

        /// <summary>
        /// Used by _marketDropDownButton_Click to make the top-level window topmost while the
        /// filter popup opens, then return it to normal z-order.
        /// </summary>
        [DllImport("user32")]
        private static extern int SetWindowPos(int hwnd, int hWndInsertAfter, int x, int y, int cx,
                                               int cy, int wFlags);

        #endregion

        /// <summary>
        /// Resource strings read once per instance; MSG_NOT_FOUND and the search-disabled text
        /// replace the tree contents or the list's info message when a search fails or finds
        /// nothing.
        /// </summary>
        private readonly string MSG_BOX_SEARCH_FATAL_ERROR_TITLE = Properties.Resources.MsgBoxFieldSearch;
        private readonly string MSG_BOX_SEARCH_FATAL_ERROR_TEXT = Properties.Resources.FieldSearchDisabled;
        private readonly string MSG_NOT_FOUND = Properties.Resources.NoMatchesFound;
        private readonly string MSG_MORE_FIELDS = Properties.Resources.MoreFields;

        // Used to track the location when we are determining the
        // selected node when user clicks over a node but does not select it.
        private Point _currentMouseLocation;

        /// <summary>
        /// Name of the placeholder tree node added by ClearSearchControls; SetNewFilters treats a
        /// tree whose first node has this name as not yet loaded and runs a category search.
        /// </summary>
        private const string KEY_STATUS_LOADING = "Prime";
        private const string TalrotroFieldsControl_LOG = "TalrotroFieldsControl:";

        private object _switchLocalCacheLock = new object();

        private readonly object _oClosedFolder;
        private readonly object _oOpenedFolder;
        private readonly object _oCheckBox;
        private readonly object _oUnCheckedBox;

        /// <summary>
        /// Localized labels; _rFieldType is the text painted on the market drop-down button.
        /// </summary>
        private readonly string _rAssetClass;
        private readonly string _rFieldType;

        // Datastore proxies
        private IFieldsServiceProxy _desktopProxy;

        private ImageList _fieldsTypesImageList;
        /// <summary>
        /// Offset of the next page requested by DoFieldSearch; reset to 0 on a fresh search and
        /// advanced by the count that AddResults returns.
        /// </summary>
        private int _fieldSearchListOffset;
        /// <summary>
        /// True when the last page came back full, so another page may exist.
        /// </summary>
        private bool _hasMoreData;
        /// <summary>
        /// Set while a field search request is in flight, so NeedMoreData does not start a second,
        /// overlapping page request.
        /// </summary>
        private bool _dataPullInitiated;
        /// <summary>
        /// Counter that gives each new tree node a distinct Name; it only grows and is not reset
        /// anywhere in this class.
        /// </summary>
        private int _categoriesKey;

        const int MAX_NUMBER_OF_FIELD_TYPES_SHOWN = 2;
        /// <summary>
        /// Holds the value last passed to the NumberOfFieldTypesShown setter, which also forwards
        /// it to the result list.
        /// </summary>
        private int _numberOfFieldTypesShown;

        private WIZARD_PATH _wizardPath;

        #region SearchState

        /// <summary>
        /// Replaced rather than reset when a search restarts at the root, so CurrentRootNode
        /// becomes null and category results go to the top level of the tree.
        /// </summary>
        private SearchState _searchState = new SearchState();

        /// <summary>
        /// Tracks where the next category search is rooted: the category id sent as RootCategory
        /// and the tree node whose Nodes receive the results. Both null means the root.
        /// </summary>
        private sealed class SearchState
        {
            private string _currentCategory;
            private TreeNode _currentNode;

            public SearchState()
            {
                // This is on purpose
            }

            public SearchState(string currentCategory, TreeNode currentNode)
            {
                _currentCategory = currentCategory;
                _currentNode = currentNode;
            }

            public string CurrentCategory
            {
                get { return _currentCategory; }
                set { _currentCategory = value; }
            }

            public TreeNode CurrentRootNode
            {
                get { return _currentNode; }
                set { _currentNode = value; }
            }

            /// <summary>
            /// Clearing both values makes the next category results land at the top of the tree.
            /// </summary>
            public void Reset()
            {
                _currentCategory = null;
                _currentNode = null;
            }
        }

        #endregion SearchState

        #region data source read and search

        /// <summary>
        /// WebServiceCallbackDelegate re-invokes a callback on the UI thread with the same
        /// IAsyncResult.
        /// </summary>
        private delegate void HelperDelegate(bool working);
        private delegate void WebServiceCallbackDelegate(IAsyncResult result);

        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Page size sent as Window.Count; a response with exactly this many items sets
        /// _hasMoreData. Example: if AddResults reports each page's item count, pages of 20, 20 and
        /// 7 items leave the offset at 47 and stop further requests.
        /// </summary>
        private const int FIELD_SEARCH_LIST_WINDOW_SIZE = 20;

        /// <summary>
        /// Used as bit flags: Static is 1 and Realtime is 2, so Static | Realtime is 3 and stands
        /// for both types or for no recognized type.
        /// </summary>
        private enum FieldTypeMask
        {
            Unknown = 0,
            Static,
            Realtime
        }
        #endregion

        private bool _fieldsSearchToolMode;

        /// <summary>
        /// Forwards the mode to the result list before storing it here.
        /// </summary>
        public void SetFieldsSearchToolMode(bool value)
        {
            fieldSearchResultList1.SetFieldsSearchToolMode(value);
            _fieldsSearchToolMode = value;
        }

        public int NumberOfFieldTypesShown()
        {
            return _numberOfFieldTypesShown;
        }

        public void NumberOfFieldTypesShown(int value)
        {
            _numberOfFieldTypesShown = value;
            fieldSearchResultList1.NumberOfFieldTypesShown(value);
        }

        #region ctor

        /// <summary>
        /// The designer controls are built first because the popup below wraps
        /// _multiYellowKeyPicker and takes its width from _marketDropDownButton. The service proxy
        /// is not created here but in InitializeUI.
        /// </summary>
        public TalrotroFieldsControl()
        {
            InitializeComponent();
            _currentMouseLocation = new Point(0, 0);
            var oResourceManager = new System.Resources.ResourceManager(typeof(FieldSelectionControl));
            _oClosedFolder = oResourceManager.GetObject("resource");
            _oOpenedFolder = oResourceManager.GetObject("resource1");
            _oCheckBox = oResourceManager.GetObject("resource2");
            _oUnCheckedBox = oResourceManager.GetObject("resource3");
            _rAssetClass = Properties.Resources.AssetClass;
            _rFieldType = Properties.Resources.FieldType;

            _multiYellowKeyPicker.Height = 204;
            _multiYellowKeyPicker.Visible = true;

            // The picker lives inside the popup; _popup_Closed records whether the cursor is over
            // the drop-down button when the popup closes, and _marketDropDownButton_Click reads
            // that flag.
            _popup = new PopupControl.Popup(_multiYellowKeyPicker); //Create a popup, and pass in the UserControl
            _popup.Width = _marketDropDownButton.Width;
            _popup.Closed += new ToolStripDropDownClosedEventHandler(_popup_Closed);
        }

        #endregion

        #region WIZARD_PATH Methods

        public WIZARD_PATH GetWizardPath()
        {
            return _wizardPath;
        }

        public void SetWizardPath(WIZARD_PATH value)
        {
            _wizardPath = value;
        }

        #endregion

        #region UI methods

        /// <summary>
        /// Must run before any search: DoCategorySearch, DoFieldSearch and DoFieldLookUp all call
        /// _desktopProxy, and without it their Begin calls fail inside the try blocks and the
        /// search-disabled message is shown.
        /// </summary>
        public void InitializeUI(ImageList fieldsTypesImageList)
        {
            _fieldsTypesImageList = fieldsTypesImageList;
            _desktopProxy = FieldServiceProxyFactory.GetFieldsServiceProxy(true);
        }

        /// <summary>
        /// Focuses the search box and, when it is empty, shows the category tab because there are
        /// no text results to show.
        /// </summary>
        public void ActivateUI()
        {
            _searchText.Focus();
            if (_searchText.Text.Length == 0)
            {
                tabControlSearchResult.SelectTab(tabPageCategory);
            }
        }

        /// <summary>
        /// Resets the controls only when the picker reports a change in filters; unlike
        /// SetNewFilters it starts no search, so the tree keeps the loading placeholder.
        /// </summary>
        public void InitializeModel(SortedList contentFilter, SortedList yellowKeys)
        {
            if (_multiYellowKeyPicker.SetAvailYellowKeysFieldTypesIfDiff(contentFilter, yellowKeys))
            {
                ClearSearchControls(true);
            }
        }

        /// <summary>
        /// Runs a fresh category search from the root when the tree has never been filled (empty or
        /// showing the loading placeholder) or when the picker reports different filters; otherwise
        /// the current results stay as they are.
        /// </summary>
        public void SetNewFilters(SortedList contentFilter, SortedList yellowKeys)
        {
            TreeNodeCollection nodes = _categorizedFieldsTree.Nodes;
            // Example: after ClearSearchControls the only node is named "Prime", so bFirstTime is
            // true even when the filters are unchanged.
            bool bFirstTime = (nodes.Count < 1) || (nodes[0].Name == KEY_STATUS_LOADING);
            bool bFiltersChanged = _multiYellowKeyPicker.SetAvailYellowKeysFieldTypesIfDiff(contentFilter, yellowKeys);

            if (bFirstTime || bFiltersChanged)
            {
                ClearSearchControls(true);
                _searchState = new SearchState();
                DoCategorySearch(true);
            }

            _searchText.Focus();
        }

        /// <summary>
        /// Unchecking More Details hides the list's extra details through
        /// _moreDetailsButton_CheckedChanged before the filters are applied.
        /// </summary>
        public void ResetUI(SortedList contentFilter, SortedList yellowKeys)
        {
            _moreDetailsButton.Checked = false;
            SetNewFilters(contentFilter, yellowKeys);
        }

        /// <summary>
        /// A category failure replaces the whole tree with one message node; a list failure shows
        /// the message inside the result list.
        /// </summary>
        private void SetNotFoundDisplay(bool isCategoryList)
        {
            if (isCategoryList)
            {
                _categorizedFieldsTree.Nodes.Clear();
                _categorizedFieldsTree.Nodes.Add("key", MSG_NOT_FOUND);
            }
            else
            {
                fieldSearchResultList1.SetInfoMessage(MSG_NOT_FOUND);
            }
        }

        private void SetFLDSServiceDesabledDisplay(bool isCategoryList)
        {
            if (isCategoryList)
            {
                _categorizedFieldsTree.Nodes.Clear();
                _categorizedFieldsTree.Nodes.Add("key", MSG_BOX_SEARCH_FATAL_ERROR_TEXT);
            }
            else
            {
                fieldSearchResultList1.SetInfoMessage(MSG_BOX_SEARCH_FATAL_ERROR_TEXT);
            }
        }
        #endregion

        #region output data store proxies methods
        /// <summary>
        /// Starts an asynchronous one-level category search. It returns without a request, and
        /// without changing the loading state, when no field type is checked or the entry "None" is
        /// checked. With bStartAtRoot the state is replaced, so results fill the top level;
        /// otherwise RootCategory is the category last expanded and results go under its node.
        /// </summary>
        private void DoCategorySearch(bool bStartAtRoot)
        {
            if (_multiYellowKeyPicker.CheckedFieldTypes == null || _multiYellowKeyPicker.CheckedFieldTypes.Count == 0
                || _multiYellowKeyPicker.CheckedFieldTypes.ContainsKey("None"))
            {
                return;
            }

            var categorySearchSpecification = new CategorySearchSpecification();
            categorySearchSpecification.BaseSearchSpec = new BaseSearchSpecification();
            categorySearchSpecification.BaseSearchSpec.Language = BuildInfoResources.LanguageId;
            // Depth 1 asks for one level only; deeper levels load when a node is expanded.
            categorySearchSpecification.BaseSearchSpec.Depth = 1;
            categorySearchSpecification.BaseSearchSpec.FilterString = "";

            if (_searchText.Text.Length > 0)
            {
                categorySearchSpecification.BaseSearchSpec.FilterString = _searchText.Text;
            }

            if (bStartAtRoot)
            {
                _searchState = new SearchState();
                categorySearchSpecification.BaseSearchSpec.RootCategory = null;
            }
            else
            {
                categorySearchSpecification.BaseSearchSpec.RootCategory = _searchState.CurrentCategory;
            }

            categorySearchSpecification.BaseSearchSpec.ContentFilter = BuildContentFilter();
            categorySearchSpecification.BaseSearchSpec.PropertyFilter = BuildPropertyFilter();

            categorySearchSpecification.BaseSearchSpec.returnProperties =  true;
            categorySearchSpecification.BaseSearchSpec.returnPropertiesSpecified =  true;


            try
            {
                // Disables input until CategorySearchCallback calls SetLoadingFields(false).
                SetLoadingFields(true);

                _desktopProxy.BeginCategorySearch(categorySearchSpecification, new AsyncCallback(CategorySearchCallback), new Object());
            }
            catch (Exception e)
            {
                LOGGER.ErrorException("DoCategorySearch Exception", e);
                SetFLDSServiceDesabledDisplay(true);
            }
        }

        private FilterGroup BuildPropertyFilter()
        {
            // Version 7 uses the three-group filter from BuildPropertyFilter7; every other version
            // uses BuildPropertyFilter6.
            if (TSAPIRegistryHelper.TsapiVersion == 7)
            {
                return BuildPropertyFilter7();
            }

            return BuildPropertyFilter6();
        }

        /// <summary>
        /// Null means no content filter; it is returned for version 6 or when both kinds are
        /// selected. Example: only Quote checked gives Realtime, so the array holds HasRealtime;
        /// only HistoricalEOD gives Static and the array holds NoRealtime.
        /// </summary>
        private ContentFilter[] BuildContentFilter()
        {
            if (TSAPIRegistryHelper.TsapiVersion == 6)
            {
                return null;
            }

            var fieldTypeMask = DeriveFieldTypeMask();

            if (fieldTypeMask == (FieldTypeMask.Static | FieldTypeMask.Realtime))
            {
                return null;
            }

            var contentFilter = fieldTypeMask == FieldTypeMask.Realtime
                                    ? ContentFilter.HasRealtime
                                    : ContentFilter.NoRealtime;

            return new []{contentFilter};
        }

        /// <summary>
        /// Builds the version 6 property filter as an And of filter groups: one checked static type
        /// gives two groups, one checked real-time type gives two different groups, and any other
        /// number of checked types gives four groups.
        /// </summary>
        private FilterGroup BuildPropertyFilter6()
        {
            string fieldType = "";

            // With exactly one checked type, that type decides the filter. If it is neither a
            // static nor a real-time type, an empty FilterGroup is returned.
            int ilen = _multiYellowKeyPicker.CheckedFieldTypes.Count;

            FilterGroup pf = new FilterGroup();

            if (ilen == 1)
            {
                IDictionaryEnumerator dictionaryEnumerator = _multiYellowKeyPicker.CheckedFieldTypes.GetEnumerator();
                while (dictionaryEnumerator.MoveNext())
                {
                    fieldType = dictionaryEnumerator.Value.ToString();
                }

                // DeriveFieldTypeMask reads the checked types again; with one entry its result is
                // Static, Realtime, or both when the entry is not recognized.
                if (DeriveFieldTypeMask() == FieldTypeMask.Static)
                {
                    pf.logicalOperator = LogicalOperator.And;
                    pf.logicalOperatorSpecified = true;
                    pf.filterGroups = new FilterGroup[2];

                    FilterGroup fg1 = new FilterGroup();
                    fg1.logicalOperator = Talrotro.Api.FieldsProxy.LogicalOperator.Or;
                    fg1.logicalOperatorSpecified = true;
                    fg1.filters = new PropertyFilter[3];

                    PropertyFilter pf1 = new PropertyFilter();
                    pf1.hasValue = true;
                    pf1.propertyValue = new PropertyValue();
                    pf1.propertyValue.id = "fieldtsapifield";
                    pf1.propertyValue.value = "true";

                    PropertyFilter pf211 = new PropertyFilter();
                    pf211.hasValue = false;
                    pf211.propertyValue = new PropertyValue();
                    pf211.propertyValue.id = "tsapirt";
                    pf211.propertyValue.value = "true";

                    PropertyFilter pf212 = new PropertyFilter();
                    pf212.hasValue = true;
                    pf212.propertyValue = new PropertyValue();
                    pf212.propertyValue.id = "fieldapifield";
                    pf212.propertyValue.value = "false";

                    fg1.filters[0] = pf1;
                    fg1.filters[1] = pf211;
                    fg1.filters[2] = pf212;

                    FilterGroup fg2 = new FilterGroup();
                    fg2.logicalOperator = Talrotro.Api.FieldsProxy.LogicalOperator.Or;
                    fg2.logicalOperatorSpecified = true;
                    fg2.filters = new PropertyFilter[2];

                    PropertyFilter pf221 = new PropertyFilter();
                    pf221.hasValue = true;
                    pf221.propertyValue = new PropertyValue();
                    pf221.propertyValue.id = "fieldtsapifield";
                    pf221.propertyValue.value = "true";

                    PropertyFilter pf222 = new PropertyFilter();
                    pf222.hasValue = false;
                    pf222.propertyValue = new PropertyValue();
                    pf222.propertyValue.id = "fcat";
                    pf222.propertyValue.value = "10";

                    fg2.filters[0] = pf221;
                    fg2.filters[1] = pf222;

                    pf.filterGroups[0] = fg1;
                    pf.filterGroups[1] = fg2;
                }
                else if (DeriveFieldTypeMask() == FieldTypeMask.Realtime)
                {
                    pf.logicalOperator = LogicalOperator.And;
                    pf.logicalOperatorSpecified = true;
                    pf.filterGroups = new FilterGroup[2];

                    // This group holds a single filter, so no logical operator is set on it.
                    FilterGroup fg11 = new FilterGroup();
                    fg11.filters = new PropertyFilter[1];
                    PropertyFilter pf111 = new PropertyFilter();
                    pf111.hasValue = true;
                    pf111.propertyValue = new PropertyValue();
                    pf111.propertyValue.id = "tsapirt";
                    pf111.propertyValue.value = "true";
                    fg11.filters[0] = pf111;

                    FilterGroup fg12 = new FilterGroup();
                    fg12.logicalOperator = Talrotro.Api.FieldsProxy.LogicalOperator.Or;
                    fg12.logicalOperatorSpecified = true;
                    fg12.filters = new PropertyFilter[2];

                    PropertyFilter pf121 = new PropertyFilter();
                    pf121.hasValue = true;
                    pf121.propertyValue = new PropertyValue();
                    pf121.propertyValue.id = "fieldapifield";
                    pf121.propertyValue.value = "true";

                    PropertyFilter pf122 = new PropertyFilter();
                    pf122.hasValue = true;
                    pf122.propertyValue = new PropertyValue();
                    pf122.propertyValue.id = "fcat";
                    pf122.propertyValue.value = "10";

                    fg12.filters[0] = pf121;
                    fg12.filters[1] = pf122;

                    pf.filterGroups[0] = fg11;
                    pf.filterGroups[1] = fg12;
                }
            }
            else
            {
                // With zero or several checked types, all four groups are combined with And,
                // whatever the checked types are.
                pf.logicalOperator = LogicalOperator.And;
                pf.logicalOperatorSpecified = true;
                pf.filterGroups = new FilterGroup[4];

                FilterGroup fg11 = new FilterGroup();
                fg11.filters = new PropertyFilter[1];
                PropertyFilter pf111 = new PropertyFilter();
                pf111.hasValue = true;
                pf111.propertyValue = new PropertyValue();
                pf111.propertyValue.id = "tsapirt";
                pf111.propertyValue.value = "true";
                fg11.filters[0] = pf111;

                FilterGroup fg21 = new FilterGroup();
                fg21.logicalOperator = Talrotro.Api.FieldsProxy.LogicalOperator.Or;
                fg21.logicalOperatorSpecified = true;
                fg21.filters = new PropertyFilter[2];

                PropertyFilter pf211 = new PropertyFilter();
                pf211.hasValue = true;
                pf211.propertyValue = new PropertyValue();
                pf211.propertyValue.id = "fieldapifield";
                pf211.propertyValue.value = "true";

                PropertyFilter pf212 = new PropertyFilter();
                pf212.hasValue = true;
                pf212.propertyValue = new PropertyValue();
                pf212.propertyValue.id = "fcat";
                pf212.propertyValue.value = "10";

                fg21.filters[0] = pf211;
                fg21.filters[1] = pf212;

                FilterGroup fg22 = new FilterGroup();
                fg22.logicalOperator = Talrotro.Api.FieldsProxy.LogicalOperator.Or;
                fg22.logicalOperatorSpecified = true;
                fg22.filters = new PropertyFilter[3];

                PropertyFilter pf221 = new PropertyFilter();
                pf221.hasValue = true;
                pf221.propertyValue = new PropertyValue();
                pf221.propertyValue.id = "fieldtsapifield";
                pf221.propertyValue.value = "true";

                PropertyFilter pf222 = new PropertyFilter();
                pf222.hasValue = false;
                pf222.propertyValue = new PropertyValue();
                pf222.propertyValue.id = "tsapirt";
                pf222.propertyValue.value = "true";

                PropertyFilter pf223 = new PropertyFilter();
                pf223.hasValue = true;
                pf223.propertyValue = new PropertyValue();
                pf223.propertyValue.id = "fieldapifield";
                pf223.propertyValue.value = "false";

                fg22.filters[0] = pf221;
                fg22.filters[1] = pf222;
                fg22.filters[2] = pf223;

                FilterGroup fg31 = new FilterGroup();
                fg31.logicalOperator = Talrotro.Api.FieldsProxy.LogicalOperator.Or;
                fg31.logicalOperatorSpecified = true;
                fg31.filters = new PropertyFilter[2];

                PropertyFilter pf311 = new PropertyFilter();
                pf311.hasValue = true;
                pf311.propertyValue = new PropertyValue();
                pf311.propertyValue.id = "fieldtsapifield";
                pf311.propertyValue.value = "true";

                PropertyFilter pf312 = new PropertyFilter();
                pf312.hasValue = false;
                pf312.propertyValue = new PropertyValue();
                pf312.propertyValue.id = "fcat";
                pf312.propertyValue.value = "10";

                fg31.filters[0] = pf311;
                fg31.filters[1] = pf312;

                pf.filterGroups[0] = fg11;
                pf.filterGroups[1] = fg21;
                pf.filterGroups[2] = fg22;
                pf.filterGroups[3] = fg31;
            }

            return pf;
        }

        /// <summary>
        /// STATIC and REALTIME are compared case-insensitively, beside the tool's field type
        /// names. Other values, and empty ones, are ignored.
        /// </summary>
        private FieldTypeMask DeriveFieldTypeMask()
        {
            // Adds one flag for every recognized checked value. Example: Quote and STATIC together
            // give Static | Realtime; a single unrecognized value leaves Unknown, which is turned
            // into both flags below, so callers handle it exactly like both types being checked.
            var dictionaryEnumerator = _multiYellowKeyPicker.CheckedFieldTypes.GetEnumerator();
            var fieldType = FieldTypeMask.Unknown;

            while (dictionaryEnumerator.MoveNext())
            {
                var fieldTypeString = dictionaryEnumerator.Value.ToString();

                if (!string.IsNullOrEmpty(fieldTypeString))
                {
                    // The fields search tool offers the ContentFilter names: HistoricalEOD is
                    // static data, Quote and Intraday are real-time data.
                    if (string.Compare(fieldTypeString, "STATIC", true) == 0
                        || fieldTypeString == ContentFilter.HistoricalEOD.ToString())
                    {
                        fieldType |= FieldTypeMask.Static;
                    }
                    else if (string.Compare(fieldTypeString, "REALTIME", true) == 0
                        || fieldTypeString == ContentFilter.Quote.ToString() || fieldTypeString == ContentFilter.Intraday.ToString())
                    {
                        fieldType |= FieldTypeMask.Realtime;
                    }
                }
            }

            if (fieldType == FieldTypeMask.Unknown)
            {
                fieldType = FieldTypeMask.Static | FieldTypeMask.Realtime;
            }

            return fieldType;
        }

        /// <summary>
        /// Combines three groups with And: the trading-systems group chosen by field type, and two
        /// fixed data API groups.
        /// </summary>
        private FilterGroup BuildPropertyFilter7()
        {
            var fieldType = DeriveFieldTypeMask();
            var propertyFilter = new FilterGroup();

            propertyFilter.logicalOperatorSpecified = true;
            propertyFilter.logicalOperator = LogicalOperator.And;
            propertyFilter.filterGroups = new[]
                {
                    BuildPropertyFilter7TradingSystems(fieldType),
                    BuildPropertyFilter7DataApi(),
                    BuildPropertyFilter7DataApiRealtime()
                };

            return propertyFilter;
        }

        /// <summary>
        /// An Or of two groups: one filter on the property named by
        /// TSAPIRegistryHelper.TseapiProductFilter, and one group built from the field type.
        /// Example: Realtime alone gives the single filter tseapirt; Static alone gives
        /// tseapiposition; both give tseapirt And tseapiposition.
        /// </summary>
        private FilterGroup BuildPropertyFilter7TradingSystems(FieldTypeMask fieldTypeMask)
        {
            var ret = new FilterGroup
                {
                    logicalOperator = LogicalOperator.Or,
                    logicalOperatorSpecified = true,
                    filterGroups = new FilterGroup[2]
                };

            var fg1 = new FilterGroup {filters = new PropertyFilter[1]};

            fg1.filters[0] = new PropertyFilter
                {
                    hasValue = true,
                    propertyValue = new PropertyValue
                        {
                            id = TSAPIRegistryHelper.TseapiProductFilter,
                            value = "true"
                        }
                };

            ret.filterGroups[0] = fg1;

            var fg2 = new FilterGroup();

            if (fieldTypeMask == (FieldTypeMask.Static | FieldTypeMask.Realtime))
            {
                fg2.logicalOperator = LogicalOperator.And;
                fg2.logicalOperatorSpecified = true;
                fg2.filters = new PropertyFilter[2];

                fg2.filters[0] = new PropertyFilter
                {
                    hasValue = true,
                    propertyValue = new PropertyValue
                    {
                        id = "tseapirt",
                        value = "true"
                    }
                };

                fg2.filters[1] = new PropertyFilter
                {
                    hasValue = true,
                    propertyValue = new PropertyValue
                    {
                        id = "tseapiposition",
                        value = "true"
                    }
                };
            }
            else
            {
                fg2.filters = new PropertyFilter[1];
                // Any mask other than Realtime alone reaches this branch as Static, so it filters
                // on tseapiposition.
                var attr = fieldTypeMask == FieldTypeMask.Realtime ? "tseapirt" : "tseapiposition";

                fg2.filters[0] = new PropertyFilter
                {
                    hasValue = true,
                    propertyValue = new PropertyValue
                    {
                        id = attr,
                        value = "true"
                    }
                };
            }

            ret.filterGroups[1] = fg2;

            return ret;
        }

        /// <summary>
        /// Fixed Or group: fieldapifield true, or ftype 8 with hasValue false. It does not depend
        /// on the checked types.
        /// </summary>
        private FilterGroup BuildPropertyFilter7DataApi()
        {
            var ret = new FilterGroup
                {
                    logicalOperator = LogicalOperator.Or,
                    logicalOperatorSpecified = true,
                    filters = new PropertyFilter[2]
                };

            ret.filters[0] = new PropertyFilter
            {
                hasValue = true,
                propertyValue = new PropertyValue
                {
                    id = "fieldapifield",
                    value = "true"
                }
            };

            ret.filters[1] = new PropertyFilter
            {
                hasValue = false,
                propertyValue = new PropertyValue
                {
                    id = "ftype",
                    value = "8"
                }
            };

            return ret;
        }

        /// <summary>
        /// Fixed Or group pairing fieldapifield true with fcat 10, both with hasValue true; the
        /// version 6 real-time branch builds the same pair.
        /// </summary>
        private FilterGroup BuildPropertyFilter7DataApiRealtime()
        {
            var ret = new FilterGroup
            {
                logicalOperator = LogicalOperator.Or,
                logicalOperatorSpecified = true,
                filters = new PropertyFilter[2]
            };

            ret.filters[0] = new PropertyFilter
            {
                hasValue = true,
                propertyValue = new PropertyValue
                {
                    id = "fieldapifield",
                    value = "true"
                }
            };

            ret.filters[1] = new PropertyFilter
            {
                hasValue = true,
                propertyValue = new PropertyValue
                {
                    id = "fcat",
                    value = "10"
                }
            };

            return ret;
        }

        /// <summary>
        /// Requests one page of text-search results, with the same guard as DoCategorySearch. With
        /// bStartAtBegining the paging state is reset; otherwise it continues from
        /// _fieldSearchListOffset. RootCategory comes from the current SearchState, and
        /// _searchButton_Click calls this before DoCategorySearch(true) replaces that state, so the
        /// scope is the category last expanded, or none when the state is fresh.
        /// </summary>
        private void DoFieldSearch(bool bStartAtBegining)
        {
            if (_multiYellowKeyPicker.CheckedFieldTypes == null || _multiYellowKeyPicker.CheckedFieldTypes.Count == 0
                || _multiYellowKeyPicker.CheckedFieldTypes.ContainsKey("None"))
            {
                return;
            }

            if (bStartAtBegining)
            {
                _fieldSearchListOffset = 0;
                _hasMoreData = false;
            }

            var fieldsSearchSpecification = new FieldsSearchSpecification();
            fieldsSearchSpecification.BaseSearchSpec = new BaseSearchSpecification();
            fieldsSearchSpecification.BaseSearchSpec.Language = BuildInfoResources.LanguageId;
            fieldsSearchSpecification.BaseSearchSpec.FilterString = "";
            if (_searchText.Text.Length > 0)
            {
                fieldsSearchSpecification.BaseSearchSpec.FilterString = _searchText.Text;
            }

            fieldsSearchSpecification.BaseSearchSpec.RootCategory = _searchState.CurrentCategory;
            fieldsSearchSpecification.BaseSearchSpec.ContentFilter = BuildContentFilter();
            fieldsSearchSpecification.BaseSearchSpec.PropertyFilter = BuildPropertyFilter();

            fieldsSearchSpecification.BaseSearchSpec.returnProperties = true;
            fieldsSearchSpecification.BaseSearchSpec.returnPropertiesSpecified = true;

            var window = new Talrotro.Api.FieldsProxy.Window();
            window.Count = FIELD_SEARCH_LIST_WINDOW_SIZE;
            window.Offset = _fieldSearchListOffset;
            fieldsSearchSpecification.BaseSearchSpec.Window = window;

            try
            {
                SetLoadingFields(true);
                _desktopProxy.BeginFieldsSearch(fieldsSearchSpecification, new AsyncCallback(FieldSearchCallback), new Object());
                // Set only after the request starts, so when Begin throws, NeedMoreData is still
                // free to ask again.
                _dataPullInitiated = true;
            }
            catch (Exception e)
            {
                LOGGER.ErrorException("DoFieldSearch Exception", e);
                SetFLDSServiceDesabledDisplay(false);
            }

        }

        /// <summary>
        /// Requests the extended description of one field by id; FieldLookUpCallback writes the
        /// result to the description box. This request does not change the loading state.
        /// </summary>
        private void DoFieldLookUp(string fieldId)
        {
            var flrs = new FieldLookupSpecification();
            flrs.LanguageSpecified = true;
            flrs.Language = BuildInfoResources.LanguageId;

            FieldLookupIdentifier[] fArray = new FieldLookupIdentifier[1];

            FieldLookupIdentifier fi = new FieldLookupIdentifier();
            fi.Item = fieldId;
            fi.ItemElementName = Talrotro.Api.FieldsProxy.ItemChoiceType.Id;
            fArray[0] = fi;

            flrs.LookupIds = fArray;
            try
            {
                _desktopProxy.BeginFieldsLookup(flrs, new AsyncCallback(FieldLookUpCallback), new Object());
            }
            catch (Exception e)
            {
                LOGGER.ErrorException("DoFieldLookUp Exception", e);
                SetFLDSServiceDesabledDisplay(false);
            }
        }
        #endregion

        #region Web Services CallBacks
        /// <summary>
        /// First called on a worker thread; Invoke re-runs it on the UI thread and blocks until
        /// that run finishes, and only the second run reads the response.
        /// </summary>
        private void FieldLookUpCallback(IAsyncResult result)
        {
            if (InvokeRequired)
            {
                var helperInvoke =
                    new WebServiceCallbackDelegate(FieldLookUpCallback);
                object[] argArray = { result };
                Invoke(helperInvoke, argArray);
                return;
            }

            try
            {
                FieldsServiceDesktopResponse pm = _desktopProxy.EndFieldsLookup(result);

                if (pm == null)
                {
                    return;
                }

                // Errors are logged, and only a warning shows the not-found message; any response
                // items present are still processed afterwards.
                if (pm.Status.IsError == true)
                {
                    if (pm.Status.Severity == Talrotro.Api.FieldsProxy.ErrorSeverity.Fatal)
                    {
                        LOGGER.Error("FieldLookUpCallback Callback Fatal Error:{0}", pm.Status.Description);

                    }
                    else if (pm.Status.Severity == Talrotro.Api.FieldsProxy.ErrorSeverity.Warning)
                    {
                        LOGGER.Warn("FieldLookUpCallback Callback Warning Error:{0}", pm.Status.Description);
                        SetNotFoundDisplay(false);
                    }
                }

                // Each FieldLookupResponse overwrites the description box, so with several items
                // the last one is shown.
                if (pm.ResponseItems != null)
                {
                    foreach (ResponseItem resp in pm.ResponseItems)
                    {
                        if (resp.Item is FieldLookupResponse)
                        {
                            FieldLookupResponse flrsp = (FieldLookupResponse)resp.Item;
                            ProcessFieldLookupResponse(flrsp);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LOGGER.ErrorException("FieldLookUpCallback Exception", e);
                SetFLDSServiceDesabledDisplay(false);
            }
        }

        /// <summary>
        /// Completes a category search on the UI thread. With no recorded root node the tree is
        /// cleared and results go to the top level; otherwise they are appended under the expanded
        /// node. Categories get a placeholder child for lazy loading, and fields become leaf nodes.
        /// </summary>
        private void CategorySearchCallback(IAsyncResult result)
        {
            if (InvokeRequired)
            {
                var helperInvoke =
                    new WebServiceCallbackDelegate(CategorySearchCallback);
                object[] argArray = { result };
                Invoke(helperInvoke, argArray);
                return;
            }

            try
            {
                var pm = _desktopProxy.EndCategorySearch(result);

                if (pm == null)
                {
                    LOGGER.Warn("CategorySearch Warining : Null Response Received");
                    SetLoadingFields(false);
                    return;
                }

                if (pm.Status.IsError)
                {
                    if (pm.Status.Severity == ErrorSeverity.Fatal)
                    {
                        LOGGER.Error("CategorySearch Callback Fatal Error:{0}", pm.Status.Description);
                    }
                    else if (pm.Status.Severity == ErrorSeverity.Warning)
                    {
                        LOGGER.Warn("CategorySearch Callback Warning Error:{0}", pm.Status.Description);
                        SetNotFoundDisplay(true);
                    }
                }

                if (pm.ResponseItems != null)
                {
                    // Only a root search clears the tree, which also removes the loading
                    // placeholder; an expansion keeps the existing siblings.
                    if (_searchState.CurrentRootNode == null)
                    {
                        _categorizedFieldsTree.Nodes.Clear();
                    }

                    foreach (ResponseItem resp in pm.ResponseItems)
                    {
                        if (resp.Item is CategorySearchResponse)
                        {
                            CategorySearchResponse csr = (CategorySearchResponse)resp.Item;

                            if (csr.categoryValue.Item is CategoryResponseInfo)
                            {
                                ProcessCategoryResponse((CategoryResponseInfo)csr.categoryValue.Item);
                            }
                            else if(csr.categoryValue.Item is FieldIdentity)
                            {
                                ProcessFieldIdentityResponse((FieldIdentity)csr.categoryValue.Item);
                            }
                        }
                    }
                    // Re-checks Add All for the selected node, since its children may have just
                    // arrived.
                    EnableAddAll(_categorizedFieldsTree.SelectedNode);
                }
                else
                {
                    SetNotFoundDisplay(true);
                }
            }
            catch (Exception ex)
            {
                LOGGER.ErrorException("CategorySearchCallback Exception", ex);
                SetFLDSServiceDesabledDisplay(true);
            }

            // Runs after both success and caught failures; a null response returns earlier after
            // the same loading reset.
            SetLoadingFields(false);
            _searchText.Focus();
        }

        /// <summary>
        /// Completes one page of field results on the UI thread; an error whose severity is neither
        /// Fatal nor Warning falls through to the normal handling of any items.
        /// </summary>
        private void FieldSearchCallback(IAsyncResult result)
        {
            if (InvokeRequired)
            {
                var helperInvoke =
                    new WebServiceCallbackDelegate(FieldSearchCallback);
                object[] argArray = { result };
                Invoke(helperInvoke, argArray);
                return;
            }

            try
            {
                var pm = _desktopProxy.EndFieldsSearch(result);

                if (pm == null)
                {
                    LOGGER.Warn("FieldSearchCallback Warining : Null Response Received");
                    SetLoadingFields(false);
                    _dataPullInitiated = false;
                    return;
                }

                if (pm.Status.IsError)
                {
                    SetLoadingFields(false);
                    _dataPullInitiated = false;
                    if (pm.Status.Severity == ErrorSeverity.Fatal)
                    {
                        LOGGER.Error("FieldSearchCallback Fatal Error:{0}", pm.Status.Description);
                        return;
                    }
                    else if (pm.Status.Severity == ErrorSeverity.Warning)
                    {
                        LOGGER.Warn("FieldSearchCallback Warining Error:{0}", pm.Status.Description);
                        SetNotFoundDisplay(false);
                        return;
                    }
                }

                if (pm.ResponseItems != null)
                {
                    // Example: at offset 0 a page of 20 items is added, so the offset becomes 20
                    // (by the count AddResults returns) and _hasMoreData is true; a later page of
                    // 7 sets it false and paging stops.
                    _fieldSearchListOffset += fieldSearchResultList1.AddResults(pm);
                    _hasMoreData = pm.ResponseItems.Length == FIELD_SEARCH_LIST_WINDOW_SIZE;
                }
                else if (_hasMoreData)
                {
                    // no more data we advanced beyond the last page, so don't
                    // ask for more data.
                    _hasMoreData = false;
                }
                else if (_fieldSearchListOffset == 0)
                {
                    // our first search got us nothing
                    SetNotFoundDisplay(false);
                }
            }
            catch (Exception ex)
            {
                LOGGER.ErrorException("FieldSearchCallback Exception", ex);

                SetFLDSServiceDesabledDisplay(false);
            }

            SetLoadingFields(false);
            // Clearing the in-flight flag lets the next NeedMoreData request a further page.
            _dataPullInitiated = false;
        }

        #endregion

        #region Preparation of External display

        /// <summary>
        /// Adds a category node named with the next _categoriesKey and tagged with the response.
        /// The placeholder child tagged with a string makes the TreeView show an expand glyph, and
        /// _categorizedFieldsTree_AfterExpand removes it before loading the real children.
        /// </summary>
        private void ProcessCategoryResponse(CategoryResponseInfo catResp)
        {
            _categoriesKey++;
            var newNode = new TreeNode(catResp.Definition)
            {
                Name = _categoriesKey.ToString(),
                Tag = catResp
            };

            // Load the Dummy to show controlling Node
            TreeNode sNode = new TreeNode();
            sNode.Tag = "DummyExpansionNode";
            newNode.Nodes.Add(sNode);

            TreeNodeCollection nodeCollection;
            if (_searchState.CurrentRootNode == null)
            {
                nodeCollection = _categorizedFieldsTree.Nodes;
            }
            else
            {
                nodeCollection = _searchState.CurrentRootNode.Nodes;
            }

            try
            {
                nodeCollection.Add(newNode);
            }
            catch (Exception e)
            {
                LOGGER.ErrorException(@"ProcessCategoryResponse, error adding tree node", e);
            }
        }

        private void ProcessFieldIdentityResponse(FieldIdentity FieldIdentityResp)
        {
            _categoriesKey++;
            // The node text is the definition, three spaces and the mnemonic in brackets, for
            // example "Definition   [MNEM]"; the FieldIdentity tag is what the add and lookup
            // handlers look for.
            var newFieldNode = new TreeNode(FieldIdentityResp.Definition + "   [" + FieldIdentityResp.Mnemonic + "]")
            {
                Name = _categoriesKey.ToString(),
                Tag = FieldIdentityResp
            };

            TreeNodeCollection nodeCollection;
            if (_searchState.CurrentRootNode == null)
            {
                nodeCollection = _categorizedFieldsTree.Nodes;
            }
            else
            {
                nodeCollection = _searchState.CurrentRootNode.Nodes;
            }

            try
            {
                nodeCollection.Add(newFieldNode);
            }
            catch (Exception e)
            {
                LOGGER.ErrorException("Field ProcessFieldIdentityResponse, error adding tree node", e);
            }
        }

        private void SetExtendedDescriptionText(string mnemonic, string extDescription)
        {
            _extendedDescriptionText.Text = extDescription;
        }

        private void ProcessFieldLookupResponse(FieldLookupResponse flrsp)
        {
            SetExtendedDescriptionText(flrsp.FieldInfo.Identity.Mnemonic, flrsp.FieldInfo.ExtendedDescription);
        }

        #endregion

        #region UI clear out and set states

        /// <summary>
        /// Clears both result views and the description, puts the loading placeholder in the tree
        /// and empties the search box, which raises TextChanged; callers that need the text must
        /// save and restore it, as _searchButton_Click does.
        /// </summary>
        private void ClearSearchControls(bool withInfoMessage)
        {
            fieldSearchResultList1.ClearResults();
            if (withInfoMessage)
            {
                fieldSearchResultList1.SetInfoMessage(Properties.Resources.MsgRunSearchForResults);
            }

            _categorizedFieldsTree.Nodes.Clear();
            // Named KEY_STATUS_LOADING so SetNewFilters can recognize a tree that has not been
            // filled.
            _categorizedFieldsTree.Nodes.Add(KEY_STATUS_LOADING, "                         " + Properties.Resources.StatusLoading);

            _extendedDescriptionText.Text = String.Empty;
            _searchText.Clear();
        }

        /// <summary>
        /// Also called with false when a request ends; the search button is disabled in both cases
        /// and is enabled again only by a text or filter change. The drop-down stays disabled after
        /// DisableMarketDropDownButton.
        /// </summary>
        private void SetLoadingFields(bool bLoading)
        {
            _searchText.Enabled = !bLoading;
            _resetButton.Enabled = !bLoading;
            _marketDropDownButton.Enabled = !bLoading && !_marketDropDownDisabled;
            _addButton.Enabled = !bLoading;
            _moreDetailsButton.Enabled = !bLoading;
            _searchButton.Enabled = false;
        }

        private bool _marketDropDownDisabled;

        /// <summary>
        /// Keeps the filter drop-down off, also after a search ends.
        /// </summary>
        public void DisableMarketDropDownButton()
        {
            _marketDropDownDisabled = true;
            _marketDropDownButton.Enabled = false;
        }

        /// <summary>
        /// A filter change repaints the drop-down button and allows a new search; the new filters
        /// take effect only when that search runs.
        /// </summary>
        private void OnSearchFilterUpdated()
        {
            _marketDropDownButton.Update();
            _searchButton.Enabled = true;
        }
        #endregion

        #region Add button lifetime methods

        /// <summary>
        /// Returns the handler's answer for a field node and true for anything else, so Add All
        /// passes over category nodes and placeholders instead of stopping.
        /// </summary>
        private bool AddCategorizedListItemToSelected(TreeNode oNode)
        {
            var isRealtime = false;

            if (oNode != null && oNode.Tag is FieldIdentity)
            {
                isRealtime = TsapiFieldProperties.IsRealTimeField((FieldIdentity)oNode.Tag);
                var field = new TsapiField(((FieldIdentity)oNode.Tag).Mnemonic,
                                           ((FieldIdentity)oNode.Tag).Definition,
                                           isRealtime);
                return NotifyAddFields(new[] { field });
            }

            return true;
        }

        /// <summary>
        /// Passes the list's selected fields; the handler's answer is not used here.
        /// </summary>
        private void AddListItemsToSelected()
        {
            NotifyAddFields(fieldSearchResultList1.SelectedFields);
        }

        /// <summary>
        /// The event is copied to a local before the null check, so a handler removed in between
        /// cannot leave a null to invoke.
        /// </summary>
        private bool NotifyAddFields(params TsapiField[] fields)
        {
            var binding = AddFields;

            return binding == null || binding(fields);
        }

        #endregion

        #region Control state handlers

        /// <summary>
        /// Empty text restarts the category tree from the root. Other text shows the list tab and
        /// runs a field search and a category search with that text; the text is saved first
        /// because ClearSearchControls empties the box. The button is disabled at the end because
        /// restoring the text raised TextChanged and enabled it.
        /// </summary>
        private void _searchButton_Click(object sender, EventArgs e)
        {
            if (_searchText.Text.Length == 0)
            {
                ClearSearchControls(true);
                tabControlSearchResult.SelectTab(tabPageCategory);
                DoCategorySearch(true);
            }
            else
            {
                tabControlSearchResult.SelectTab(tabPageList);
                string sSearchString = _searchText.Text;
                ClearSearchControls(false);
                _searchText.Text = sSearchString;
                DoFieldSearch(true);
                DoCategorySearch(true);
            }

            _searchButton.Enabled = false;
        }

        /// <summary>
        /// Draws the field type label in the left part of the button. Example: a client width of
        /// 105 gives a column of (105 - 5) / 2 = 50, and the text rectangle starts 5 pixels in with
        /// width 40, ending in an ellipsis when the label does not fit.
        /// </summary>
        private void _marketDropDownButton_Paint(object sender, PaintEventArgs e)
        {
            int iWidth = _marketDropDownButton.ClientSize.Width;
            int spacing = 5;
            int iColumnWidth = ((iWidth - spacing) / 2);

            Rectangle rcLocation = _marketDropDownButton.ClientRectangle;
            rcLocation.Width = iColumnWidth;

            // Drawing filter types on the left side
            rcLocation.X += spacing;
            rcLocation.Width = iColumnWidth - 10;

            TextRenderer.DrawText(e.Graphics, _rFieldType, _marketDropDownButton.Font, rcLocation, _marketDropDownButton.ForeColor, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
        }

        private void _multiYellowKeyPicker_MarketSectorsUpdated(object sender, EventArgs e)
        {
            OnSearchFilterUpdated();
        }

        private void _multiYellowKeyPicker_FieldTypeUpdated(object sender, EventArgs e)
        {
            OnSearchFilterUpdated();
        }

        private void _searchText_TextChanged(object sender, EventArgs e)
        {
            _searchButton.Enabled = true;
        }

        /// <summary>
        /// Enter runs the search only while the button is enabled, so repeated presses do nothing
        /// until the text or filters change.
        /// </summary>
        private void _searchText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return && _searchButton.Enabled)
            {
                _searchButton_Click(sender, null);
            }
        }

        /// <summary>
        /// Raised by the list when it wants more rows; a page is requested only when the last page
        /// was full and no request is pending.
        /// </summary>
        private void fieldSearchResultList1_NeedMoreData()
        {
            if (_hasMoreData && !_dataPullInitiated)
            {
                DoFieldSearch(false /* bStartAtBegining */);
            }
        }

        private void _moreDetailsButton_CheckedChanged(object sender, EventArgs e)
        {
            fieldSearchResultList1.ShowMoreDetails = _moreDetailsButton.Checked;
        }

        /// <summary>
        /// Index 1 is the list tab, where Add All does not apply; on any other tab it is
        /// re-evaluated from the tree selection.
        /// </summary>
        private void tabControlSearchResult_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabControlSearchResult.SelectedIndex == 1)
            {
                _addAllButton.Enabled = false;
            }
            else
            {
                EnableAddAll(_categorizedFieldsTree.SelectedNode);
            }
        }

        private void fieldSearchResultList1_SelectedResult(string mnemonic, string description)
        {
            SetExtendedDescriptionText(mnemonic, description);
        }

        /// <summary>
        /// Add All is turned off first because EnableAddAll only ever enables it. A category clears
        /// the description; a field clears it and requests that field's extended description.
        /// </summary>
        private void _categorizedFieldsTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            _addAllButton.Enabled = false;
                // if node is a category, obviously don't do a field lookup since it will result in useless delays!
            if (e.Node.Tag is CategoryResponseInfo)
            {
                _extendedDescriptionText.Text = String.Empty;
                EnableAddAll(e.Node);
            }
            else if (e.Node.Tag is FieldIdentity)
            {
                _extendedDescriptionText.Text = String.Empty;
                DoFieldLookUp(((FieldIdentity)e.Node.Tag).Id);
            }
        }

        /// <summary>
        /// Enables Add All only for a node whose first child is a field, which is how a loaded
        /// category holding fields looks; a category still holding its placeholder does not
        /// qualify.
        /// </summary>
        private void EnableAddAll(TreeNode node)
        {
            if (node != null && node.Nodes.Count > 0 && node.Nodes[0].Tag is FieldIdentity)
            {
                _addAllButton.Enabled = true;
            }
        }

        /// <summary>
        /// Records the expanded category as the search root. The first expansion removes the
        /// placeholder and loads the children, and a category with no children searches again on
        /// each expansion; a loaded node whose first child is real makes no request. BeginUpdate
        /// and EndUpdate suppress redrawing while nodes change.
        /// </summary>
        private void _categorizedFieldsTree_AfterExpand(object sender, TreeViewEventArgs e)
        {
            _categorizedFieldsTree.BeginUpdate();

            var node = e.Node;

            if (node != null && node.Tag is CategoryResponseInfo)
            {
                _searchState.CurrentCategory = ((CategoryResponseInfo)node.Tag).Id;
                _searchState.CurrentRootNode = node;

                if (node.Nodes.Count > 0)
                {
                    // A string tag marks the placeholder added by ProcessCategoryResponse.
                    if (node.Nodes[0].Tag is string)
                    {
                        node.Nodes.RemoveAt(0);
                        // Make the server call
                        DoCategorySearch(false);
                    }
                }
                else
                {
                    _extendedDescriptionText.Text = String.Empty;
                        // Make the server call (Branch again)
                    DoCategorySearch(false);
                }
            }

            _categorizedFieldsTree.EndUpdate();
        }

        // This captures the current location of the mouse (X,Y) within the tree, so
        // when we receive a double click on a tree node we can use the GetNodeAt()
        // method of the control to determine the container node.
        private void _categorizedFieldsTree_MouseDown(object sender, MouseEventArgs e)
        {
            _currentMouseLocation.X = e.X;
            _currentMouseLocation.Y = e.Y;
        }

        /// <summary>
        /// Clears the text and filters, then reuses the search handler, which with empty text
        /// rebuilds the category tree from the root.
        /// </summary>
        private void _resetButton_Click(object sender, EventArgs e)
        {
            _searchText.Clear();
            _multiYellowKeyPicker.ResetFilters();
            _searchButton_Click(sender, e);
        }

        /// <summary>
        /// Finds the node under the last MouseDown point, since DoubleClick carries no coordinates.
        /// The lookup is asynchronous, so the description fills in after the field has already been
        /// passed to AddFields.
        /// </summary>
        private void _categorizedFieldsTree_DoubleClick(object sender, EventArgs e)
        {
            _extendedDescriptionText.Text = String.Empty;
            var oNode = _categorizedFieldsTree.GetNodeAt(_currentMouseLocation);

            // Make a field lookup request before the add
            if (oNode != null && oNode.Tag is FieldIdentity)
            {
                DoFieldLookUp(((FieldIdentity)oNode.Tag).Id);

                AddCategorizedListItemToSelected(oNode);
            }
        }

        /// <summary>
        /// Adds from whichever tab is shown: the list's selection or the tree's selected node.
        /// </summary>
        private void _addButton_Click(object sender, EventArgs e)
        {
            if (tabControlSearchResult.SelectedTab == tabPageList)
            {
                AddListItemsToSelected();
            }
            else if (tabControlSearchResult.SelectedTab == tabPageCategory)
            {
                AddCategorizedListItemToSelected(_categorizedFieldsTree.SelectedNode);
            }
        }

        private void fieldSearchResultList1_DoubleClickResult(object sender, EventArgs e)
        {
            AddListItemsToSelected();
        }

        public string SelectedTsType
        {
            set
            {
            }
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Disposes the designer components and the service proxy created in InitializeUI.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing && _desktopProxy != null)
            {
                _desktopProxy.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Drop Box

        /// <summary>
        /// Pops up when user clicks on the Market Sector Drop Down control.
        /// </summary>
        private PopupControl.Popup _popup;
        /// <summary>
        /// Set by _popup_Closed when the popup closed with the cursor over the drop-down button.
        /// </summary>
        private bool isInsideMarketDropDownButton = false;
        /// <summary>
        /// A click on the button while the popup is open closes the popup first, and _popup_Closed
        /// sets the flag, so this click does not reopen it; the flag is then cleared so the next
        /// click opens it again. Show is wrapped between making the top-level window topmost and
        /// returning it to normal order.
        /// </summary>
        private void _marketDropDownButton_Click(object sender, EventArgs e)
        {
            if(!isInsideMarketDropDownButton)
            {
                var parent = GetTopParent(this);
                SetWindowPos(parent.Handle.ToInt32(), HWND_TOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE);
                _popup.Show(_marketDropDownButton);
                SetWindowPos(parent.Handle.ToInt32(), HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE);
            }
            isInsideMarketDropDownButton = false;
        }

        /// <summary>
        /// Walks Parent links up to the outermost control, which is the control itself when it has
        /// no parent.
        /// </summary>
        private static Control GetTopParent(Control ctl)
        {
            if (ctl.Parent == null)
            {
                return ctl;
            }
            return GetTopParent(ctl.Parent);
        }

        #endregion

        #region Add All
        /// <summary>
        /// Adds all fields of the selected category
        /// </summary>
        private void _addAllButton_Click(object sender, EventArgs e)
        {
            // Adds each child of the selected node in order and stops at the first field the
            // handler rejects; category children return true and are passed over.
            if (_categorizedFieldsTree.SelectedNode == null)
                return;

            foreach (TreeNode childNode in _categorizedFieldsTree.SelectedNode.Nodes)
            {
                var success = AddCategorizedListItemToSelected(childNode);
                if (!success)
                    break;
            }
        }
        #endregion

        void _popup_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            var mousePosition = System.Windows.Forms.Cursor.Position;
            // The button bounds are converted to screen coordinates so they can be compared with
            // the screen cursor position.
            isInsideMarketDropDownButton = this.RectangleToScreen(_marketDropDownButton.Bounds).Contains(mousePosition);
        }
    }
}
