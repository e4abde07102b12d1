/*
 * Lets the user browse, filter and pick a document template in a WinForms control whose three tree
 * views (category, list and favorites) are kept in step with a DocTemplateModel. The host must
 * call LinkWithModel before the control loads. The Load handler then runs FieldInitialize on a
 * thread-pool thread, which imports the template hierarchy and goes back to the UI thread to store
 * it, load favorites, fill the filter picker and reselect the recent template. Model events drive
 * view refreshes, and UI handlers write the search text, filter type, date and selected index back
 * to the model. Load failures show a message and close a TemplateOpen parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.DocumentTemplateTool.Model;
using WizardControls;
using Talrotro.OfficeTools.DocumentTemplateTool.Properties;
using Talrotro.Util;
using PopupControl;
using NLog;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Controller
{
    public class TemplateControl : UserControl
    {
        private DocTemplateModel _model;
        /// <summary>
        /// Raised by NodeMouseDoubleClick when an already selected template leaf is double-clicked.
        /// The constructor wires that handler only when the registry setting does not disable it.
        /// </summary>
        public event OpenSelectedTemplateHandler OpenSelectedTemplateEvent;

        #region Declarations

        public delegate void OpenSelectedTemplateHandler();
        /// <summary>
        /// Win32 SetWindowPos arguments used by _filterDropdownButton_Click to lift the top-level
        /// window to topmost while the popup opens, then drop it back, without moving or resizing
        /// it.
        /// </summary>
        private const int HWND_TOPMOST = -1;
        private const int HWND_NOTOPMOST = -2;
        private const int SWP_NOSIZE = 0x0001;
        private const int SWP_NOMOVE = 0x0002;

		private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Becomes true only when the imported hierarchy has at least one category. FieldInitialize
        /// uses it to skip a second import, and SelectSearchResult uses it to tell a failed load
        /// (show a message and close) from an empty search result.
        /// </summary>
        private bool _isModelInitialized;
        private CultureInfo _uiCulture;
        private Popup _popup;
        /// <summary>
        /// Set by _popup_Closed when the cursor is over the filter button as the popup closes. The
        /// click that caused the close then only clears the flag instead of reopening the popup, so
        /// the button acts as a toggle.
        /// </summary>
        private bool isInsideMarketDropDownButton;

        public const string DBT_TEMPLATES = "DBG%20Templates";
        /// <summary>
        /// Resource key suffixes that Model2ViewOnAvailModel appends to the model's
        /// LabelNamePrefix; a prefix P looks up "PTab1" for the category tab text.
        /// </summary>
        private const string FILTER_DROPDOWN_BUTTON_LABELID = @"FilterDropdownButtonLabelId";
        private const string TAB1 = @"Tab1";
        private const string TAB2 = @"Tab2";
        #endregion Declarations

        public TemplateControl()
        {
            InitializeComponent();
            _uiCulture = CultureInfo.CurrentUICulture;

            // Search stays disabled until non-blank text is typed, and add-favorites until a
            // template is selected.
            _searchButton.Enabled = false;
            _addFavoritesButton.Enabled = false;
            // The date picker is shown only after the Custom selection entry is chosen in the date
            // filter combo.
            _dateSearchDropDown.Hide();
            WindowsIcons.ReadExcelIconIndex();
            // All three trees share the system image list, so WindowsIcons indexes are valid as
            // node ImageIndex values.
            SystemImageList.SetTVImageList(_marketTree.Handle);
            SystemImageList.SetTVImageList(this._favoritesTree.Handle);
            SystemImageList.SetTVImageList(this._playerTree.Handle);
            // Index 0 is SinceInception here and in the list rebuilt by
            // _dateSearchDropDown_CloseUp, which _resetButton_Click relies on. Setting DataSource
            // raises SelectedIndexChanged before any model is linked.
            _filterByDateDropDown.DataSource = new ComboItem<FilterType>[]{
                new ComboItem<FilterType>(FilterType.SinceInception,Resources.dateFilterComplete), 
                new ComboItem<FilterType>(FilterType.SinceAWeekAgo,Resources.dateFilterWeek),  
                new ComboItem<FilterType>(FilterType.SinceAMonthAgo,Resources.dateFilterMonth),
                new ComboItem<FilterType>(FilterType.CustomSelection,Resources.dateFilterCustom)};
            _filterByDateDropDown.DisplayMember = @"DisplayProp";
            _filterByDateDropDown.ValueMember = @"DataValueProp";
            _multiYellowKeyPicker.Height = 204;
            _multiYellowKeyPicker.Visible = true;

            _multiYellowKeyPicker.SetBindingTags(1, 0, 2);
            _multiYellowKeyPicker.DynamicFilterUpdated +=
                new DynamicFilterUpdatedEvent(_multiYellowKeyPicker_DynamicFilterUpdated);
            ControlsAdjuster.AdjustFontForResolution(_multiYellowKeyPicker);
            // The picker is hosted in a popup as wide as the filter button, which opens it.
            _popup = new Popup(_multiYellowKeyPicker);
            _popup.Width = _filterDropdownButton.Width;
            _popup.Closed += new ToolStripDropDownClosedEventHandler(_popup_Closed);
            if (!ApiRegistrySettings.IsDisabledForDoubleClickInTempLib.Value)
            {
                this._marketTree.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(this.NodeMouseDoubleClick);
                this._playerTree.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(this.NodeMouseDoubleClick);
                this._favoritesTree.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(this.NodeMouseDoubleClick);
            }
        }

        public Button SearchButton
        {
            get { return _searchButton; }
        }

        /// <summary>
        /// Only the field is replaced, so later Enabled updates in _model_SelectedTemplateChanged
        /// go to the assigned button.
        /// </summary>
        public Button AddFavoritesButton
        {
            set
            {
                _addFavoritesButton = value;
            }
        }

        [System.Runtime.InteropServices.DllImport("user32")]
        private static extern int SetWindowPos(int hwnd, int hWndInsertAfter, int x, int y, int cx, int cy, int wFlags);

        /// <summary>
        /// The filter resource manager is handed to the model before the handlers are attached.
        /// Model2View then pushes the model's date, filter type and label prefix into the controls.
        /// _model must be set first, because setting the combo value re-enters
        /// _filterByDateDropDown_SelectedIndexChanged.
        /// </summary>
        public void LinkWithModel(DocTemplateModel model)
        {
            _model = model;
            _model.FilterResourceMgr = _multiYellowKeyPicker.ResourceManager;

            _model.TemplateHeirarchyForDisplayChanged += new TemplateHeirarchyForDisplayChangedDelegate(_model_TemplateHeirarchyForDisplayChanged);
            _model.DynamicFilterChanged += new DynamicFilterChangedDelegate(_model_DynamicFilterChanged);
            _model.SelectedTemplateChanged += new SelectedTemplateChangedDelegate(_model_SelectedTemplateChanged);
            _model.Favorites.Changed += Favorites_Changed;
            
            Model2View();
        }

        /// <summary>
        /// This can be raised off the UI thread, so it is marshalled. It refreshes the filtered
        /// members without rebuilding the available ones.
        /// </summary>
        void _model_DynamicFilterChanged()
        {
            SafeInvoke(new InvokeDelagate(this.Model2ViewOnChangedModel));
        }

        /// <summary>
        /// Unlike the other model handlers, this runs on whatever thread raises Changed.
        /// </summary>
        void Favorites_Changed()
        {
            RefreshFavoitesView();
        }

        /// <summary>
        /// Copies the template name into the file name box and calls the key handler so
        /// UserSpecifiedNameLength follows the new text. Add-favorites is enabled only when
        /// favorites are loaded, a template is selected and the favorites tab (index 2) is not
        /// active.
        /// </summary>
        void _model_SelectedTemplateChanged(DbgTemplate template)
        {
            _templateName.Text = ((_model.SelectedTemplate == null) ? "" : _model.SelectedTemplate.name);
            this._templateName_KeyUp(null, null);
            _addFavoritesButton.Enabled = _model.Favorites.Favorites != null && _model.SelectedTemplate != null && tabControlSearchResult.SelectedIndex != 2;
        }

        /// <summary>
        /// Any dot counts as an extension: "Rates" becomes "Rates.xls", while "Rates.xlsx" and
        /// "v1.2 Rates" are returned unchanged.
        /// </summary>
        public string GetTemplateNameWithExtension()
        {
            return this._templateName.Text.Contains(".") ? this._templateName.Text : this._templateName.Text + ".xls";
        }

        void _model_TemplateHeirarchyForDisplayChanged()
        {
            SafeInvoke(new InvokeDelagate(this.UpdateTemplatesTree));
        }

        private delegate void BackgroundThreadCallbackDelegate(DocTemplateModel model);

        private delegate void InvokeDelagate();
        /// <summary>
        /// Does nothing once the control is disposed. Otherwise the target runs directly on the UI
        /// thread, or through Invoke, which blocks the calling thread until the UI thread has run
        /// it.
        /// </summary>
        private void SafeInvoke(InvokeDelagate target)
        {
            if (!this.IsDisposed)
            {

                if (InvokeRequired)
                {
                    Invoke(target);
                }
                else
                {
                    target();
                }
            }
        }

        private void Model2View()
        {
            _dateSearchDropDown.Value = _model.FilterCustomDate;
            _filterByDateDropDown.SelectedValue = _model.FilterType;
            _multiYellowKeyPicker.LabelNamePrefix = _model.LabelNamePrefix;
        }

        void Model2ViewOnInitialAvailModel()
        {
            Model2ViewOnAvailModel(true);
        }

        void Model2ViewOnChangedModel()
        {
            Model2ViewOnAvailModel(false);
        }

        /// <summary>
        /// isInit is true only for the first fill after loading, when the picker receives all
        /// available markets, players and model types. Both paths then apply the filtered sets and
        /// re-lay out the popup.
        /// </summary>
        void Model2ViewOnAvailModel(bool isInit)
        {
            string prefix = _model.LabelNamePrefix;
            _filterDropdownButton.Text = Talrotro.OfficeTools.DocumentTemplateTool.Properties.Resources.ResourceManager.GetString(prefix + FILTER_DROPDOWN_BUTTON_LABELID);
            this.tabPageCategory.Text = Talrotro.OfficeTools.DocumentTemplateTool.Properties.Resources.ResourceManager.GetString(prefix + TAB1);
            this.tabPageList.Text = Talrotro.OfficeTools.DocumentTemplateTool.Properties.Resources.ResourceManager.GetString(prefix + TAB2);
            _multiYellowKeyPicker.DisplayTexts = _model.DisplayTexts;
            if (isInit)
            {
                _multiYellowKeyPicker.InitializeAvailableMembers(_model.OrderedMarkets, _model.Markets, _model.Players, _model.ModelTypes);
            }
            _multiYellowKeyPicker.SetFilteredMembers(_model.FilteredMarkets, _model.FilteredPlayers, _model.FilteredModelTypes);
            _multiYellowKeyPicker.LayoutAccordingToTextExtent(_popup);
        }

        private void TemplateControl_Load(object sender, EventArgs e)
        {
            // Keeps the designer from starting a template import.
            if (!DesignMode)
            {
                DelayedFieldInitialize();
            }
        }

        private void CloseParent()
        {
            // Closes only when the direct parent is a TemplateOpen; in any other host the control
            // stays open.
            if (Parent is TemplateOpen)
            {
                (Parent as TemplateOpen).Close();
            }
        }

        private void UpdateTemplatesTree()
        {
            // SelectedTemplateIndex is reset to -1 so no index from the old tree survives the
            // rebuild. The player tree is rebuilt from PlayerFolder with nodes identified by
            // index, then pruned, and finally a search hit is auto-selected.
            _marketTree.Nodes.Clear();
            this._model.SelectedTemplateIndex = -1;

            UpdateTemplateTree(_marketTree.Nodes, _model.TemplateHeirarchy.Categories, true);

            FolderTreeHelper.Model2View(this._model.PlayerFolder,
                this._model.SelectedPlayers, this._playerTree, OptShowFile.ShowFile, OptIdentify.ByIndex);
            FolderTreeHelper.PruneTree(this._playerTree);
            SelectSearchResult();
        }

        /// <summary>
        /// Searches depth-first and compares only leaf nodes by Name, so folders never match. On
        /// the first match it expands the direct parent, selects the node and returns true. For
        /// example, a leaf named "12" under folder A is selected and A is expanded when szIndex is
        /// "12".
        /// </summary>
        private static bool SelectRecentSelected(TreeNodeCollection nodes, string szIndex)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.GetNodeCount(true) == 0)
                {
                    if (node.Name != szIndex) continue;
                    if (node.Parent != null) node.Parent.Expand();
                    node.TreeView.SelectedNode = node;
                    return true;
                }

                if (SelectRecentSelected(node.Nodes, szIndex))
                    return true;
            }
            return false;
        }

        private void SelectSearchResult()
        {
            // Tab 1 uses the player tree. Every other tab, including favorites, falls back to the
            // market tree.
            var isPlayer = this.tabControlSearchResult.SelectedIndex == 1;
            this.SelectSearchResult(isPlayer ? this._playerTree : this._marketTree);
        }

        private void SelectSearchResult(TreeView tree)
        {
            // Auto-selects a result only after a search and only if nothing is selected yet.
            // Because of the breaks, only the first top-level node's first child is checked: that
            // child is selected if it is a leaf, otherwise its first child is.
            if (!String.IsNullOrEmpty(_model.SearchText))
            {
                if (tree.SelectedNode != null)
                {
                    return;
                }
                foreach (TreeNode clientNode in tree.Nodes)
                {
                    foreach (TreeNode parentNode in clientNode.Nodes)
                    {
                        if (parentNode.Nodes.Count == 0)
                        {
                            tree.SelectedNode = parentNode;
                            tree.Focus();
                            break;
                        }
                        else
                        {
                            foreach (TreeNode node in parentNode.Nodes)
                            {
                                tree.SelectedNode = node;
                                tree.Focus();
                                break;
                            }
                            break;
                        }
                    }
                    break;
                }
            }

            // An empty tree before initialization means the list failed to load, so the user is
            // told and the parent closes. In both cases a placeholder node is added. It has no
            // Name, so selecting it parses no index.
            if (tree.Nodes.Count == 0)
            {
                if (_isModelInitialized == false)
                {
                    MessageBox.Show(Resources.TemplateListNotAvailable, Resources.TemplateToolTitle);
					CloseParent();
                }
                TreeNode node = new TreeNode(Resources.Empty);
                tree.Nodes.Add(node);
            }
        }

        /// <summary>
        /// Builds the category tree recursively. Top-level categories are filtered by
        /// IsCategoryIncluded. Each named category becomes a folder holding its subcategory folders
        /// first and then its included templates sorted by title. Folders are added in the order
        /// OrderDisplay gives. Templates of unnamed categories go straight to the root of
        /// _marketTree, whatever nodes was passed.
        /// </summary>
        private void UpdateTemplateTree(TreeNodeCollection nodes,
            Dictionary<string, DbgTemplateCategory> categories, bool isTopLevel)
        {
            TreeNode parentNode = null;
            TreeNode node = null;
            Dictionary<string, Object> folderNodeDict = new Dictionary<string, Object>();

            foreach (KeyValuePair<string, DbgTemplateCategory> pair in categories)
            {
                if (isTopLevel && !_model.IsCategoryIncluded(pair.Key))
                {
                    continue;
                }
                string name = pair.Value.Name;
                if (name != null)
                {
                    // SortedList keeps templates in title order. A second template with the same
                    // title makes Add throw ArgumentException, and the catch below ignores that
                    // when the key already exists, so only the first template with a given title
                    // is kept.
                    System.Collections.Generic.SortedList<string, TreeNode> subNodes = new SortedList<string, TreeNode>();
                    parentNode = new TreeNode(_model.TemplateHeirarchy.FindDisplayName(name));
                    parentNode.ImageIndex = parentNode.SelectedImageIndex = WindowsIcons.FolderIconClosedIndex;
                    UpdateTemplateTree(parentNode.Nodes, pair.Value.SubCategories, false);
                    // When Simplified Chinese is not available, any title containing a character
                    // above code 255 is skipped.
                    bool isLanguage = LanguageUtil.IsLanguageAvailable(LanguageUtil.Language.CHINESE_SIMPLIFIED_CHINA);
                    for (int i = 0; i < pair.Value.Templates.Count; i++)
                    {
                        if (!pair.Value.Templates[i].isIncluded)
                        {
                            continue;
                        }
                        if (!isLanguage && HasDoubleByteChar(pair.Value.Templates[i].title))
                        {
                            continue;
                        }
                        node = new TreeNode(pair.Value.Templates[i].title);
                        // The node Name carries the template's arrayIndex as text. The AfterSelect
                        // handlers parse it back into SelectedTemplateIndex.
                        node.Name = pair.Value.Templates[i].arrayIndex.ToString();
                        // The template type, cast to int, indexes WindowsIcons.Icons to get the
                        // system image index.
                        node.ImageIndex = WindowsIcons.Icons[(int)pair.Value.Templates[i].type];
                        node.SelectedImageIndex = node.ImageIndex;
                        try
                        {
                            subNodes.Add(node.Text, node);
                        }
                        catch (ArgumentException)
                        {
                            if (!subNodes.ContainsKey(node.Text))
                            {
                                throw;
                            }
                        }
                    }
                    if (subNodes.Count > 0)
                    {
                        foreach (TreeNode subNode in subNodes.Values)
                        {
                            parentNode.Nodes.Add(subNode);
                        }
                    }
                    // Folders with no subcategory or template nodes are dropped, so empty
                    // categories never appear.
                    if (parentNode.Nodes.Count > 0)
                    {
                        folderNodeDict.Add(name, parentNode);
                    }
                }
                else
                {
                    // Templates here skip the isIncluded and title checks and use name, not title,
                    // as their text.
                    for (int i = 0; i < pair.Value.Templates.Count; i++)
                    {
                        parentNode = new TreeNode(pair.Value.Templates[i].name);
                        parentNode.Name = pair.Value.Templates[i].arrayIndex.ToString();
                        _marketTree.Nodes.Add(parentNode);
                    }
                }
            }
            if (folderNodeDict.Count > 0)
            {
                IList orderList = _model.TemplateHeirarchy.OrderDisplay(folderNodeDict);
                foreach (var item in orderList)
                {
                    nodes.Add(item as TreeNode);
                }
            }
        }

        /// <summary>
        /// Returns true for the first character whose code exceeds 255. "Café" returns false
        /// because é is 233, while any CJK character returns true.
        /// </summary>
        private bool HasDoubleByteChar(string title)
        {
            for (int i = 0; i < title.Length; i++)
            {
                int char_to_int = Convert.ToInt32(title[i]);
                if (char_to_int > 255)
                {
                    return true;
                }
            }
            return false;
        }

        private void DelayedFieldInitialize()
        {
            // The import runs on a pool thread so the UI stays responsive. Both catch paths show
            // the message and close the parent through the UI thread. Only the general path also
            // guards the Invoke calls themselves.
            ThreadPool.QueueUserWorkItem(
                delegate
                {
                    try 
                    {
                        FieldInitialize();
                    }
                    catch
                        (TemplateRequestException ex)
                    {
                        if (!this.IsDisposed)
                        {
                            this.Invoke(new InvokeDelagate(
                                delegate
                                {
                                    MessageBox.Show(Resources.TemplateListNotAvailable, Resources.TemplateToolTitle);
                                }
                            ));
                            LOGGER.ErrorException("Template request failure", ex);
                            this.Invoke(new InvokeDelagate(
                                delegate
                                {
                                    CloseParent();
                                }
                            ));
                        }
                    }
                    catch (Exception e)
                    {
                        TemplateListNotAvailable(e);
                    }
                }
            );
        }

        /// <summary>
        /// If Invoke itself throws, that is caught and the original exception is logged with a
        /// different message.
        /// </summary>
        private void TemplateListNotAvailable(Exception e)
        {
            if (!this.IsDisposed)
            {
                try
                {
                    this.Invoke(new InvokeDelagate(
                        delegate
                        {
                            MessageBox.Show(Resources.TemplateListNotAvailable, Resources.TemplateToolTitle);
                        }
                    ));
                    LOGGER.ErrorException("General template request exception", e);
                    this.Invoke(new InvokeDelagate(
                        delegate
                        {
                            CloseParent();
                        }
                    ));
                }
                catch (Exception)
                {
                    LOGGER.ErrorException("Exception during Form.Invoke", e);
                }
            }
        }

        private void FieldInitialize()
        {
            // The lock serializes concurrent calls. SafeInvoke blocks until the UI-thread delegate
            // has run, so _isModelInitialized is set before the lock is released.
            lock (this)
            {
                if (_isModelInitialized == false)
                {
                    DbgTemplateHeirarchy modelHeirarchy = _model.ImportTemplateHierarchy(_uiCulture);
                    // Order matters here. The hierarchy and favorites are in place before the
                    // picker is filled. The recent template is reselected only after the trees
                    // exist, and InitializationComplete comes last. An import with zero categories
                    // leaves _isModelInitialized false.
                    InvokeDelagate d = new InvokeDelagate(delegate
                        {
                            _model.TemplateHeirarchy = modelHeirarchy;
                            _isModelInitialized = modelHeirarchy.Categories.Count > 0;
                            _model.Favorites.Load();
                            this.Model2ViewOnInitialAvailModel();
                            SelectRecentTemplate();
                            _model.InitializationComplete();
                        }
                    );
                    SafeInvoke(d);
                }
            }
        }

        private void SelectRecentTemplate()
        {
            // A negative index means there is no recent template. The favorites tree is searched
            // by the stored template name, the other trees by the index as text.
            if (_model.RecentTemplateIndex >= 0)
            {
                TreeView tree;
                string idx = _model.RecentTemplateIndex.ToString();
                switch (_model.RecentTabIndex)
                {
                    case 1:
                        tree = _playerTree;
                        break;

                    case 2:
                        tree = _favoritesTree;
                        idx = this._model.RecentTemplate;
                        break;

                    default:
                        tree = _marketTree;
                        break;
                }
                // Switching tabs first can raise tabControlSearchResult_SelectedIndexChanged,
                // which makes its own selection attempt before this one.
                tabControlSearchResult.SelectedIndex = _model.RecentTabIndex;
                SelectRecentSelected(tree.Nodes, idx);
            }
        }

        private void _marketTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            int templateIndex;

            // Folder and placeholder nodes have non-numeric names and leave the selection
            // unchanged.
            if (int.TryParse(e.Node.Name, out templateIndex))
            {
                _model.SelectedTemplateIndex = templateIndex;
            }
        }

        private void _marketTree_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            // Only nodes with children raise these events, so only folder icons switch between
            // closed and open.
            e.Node.ImageIndex = e.Node.SelectedImageIndex = WindowsIcons.FolderIconClosedIndex;
        }

        private void _marketTree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            e.Node.ImageIndex = e.Node.SelectedImageIndex = WindowsIcons.FolderIconOpenIndex;
        }

        private void _inceptionRadButton_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton radioButton = (RadioButton)sender;
            // CheckedChanged also fires on the button being unchecked, so only the newly checked
            // one writes its Tag.
            if (radioButton.Checked == true)
            {
                _model.FilterType = (FilterType)radioButton.Tag;
            }
        }

        private void _searchButton_Click(object sender, EventArgs e)
        {
            _model.SearchText = _searchText.Text;
        }

        private void _searchText_KeyUp(object sender, KeyEventArgs e)
        {
            // Whitespace-only text keeps search disabled.
            _searchButton.Enabled = _searchText.Text.Trim().Length > 0;
        }

        /// <summary>
        /// Focus entering and leaving the search box are reported to the model as a pair of calls.
        /// </summary>
        private void _searchText_Enter(object sender, EventArgs e)
        {
            _model.FireAcceptSearchButton();
        }

        private void _searchText_Leave(object sender, EventArgs e)
        {
            _model.FireAcceptOKButton();
        }

        private void _resetButton_Click(object sender, EventArgs e)
        {
            _model.SearchText = null;
            _searchText.Text = "";
            _multiYellowKeyPicker.ResetFilters();
            // Selecting index 0 raises SelectedIndexChanged, which writes SinceInception back to
            // the model.
            _filterByDateDropDown.SelectedIndex = 0;
            _searchButton.Enabled = false;
        }

        private void _templateName_KeyUp(object sender, KeyEventArgs e)
        {
            _model.UserSpecifiedNameLength = _templateName.Text.Trim().Length;
        }

        private void _filterByDateDropDown_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Returns when the combo's DataSource is set in the constructor, before LinkWithModel.
            if (_model == null)
                return;
            // Choosing CustomSelection does not change the model. It shows the date picker and
            // sends Alt+Down to open its calendar. The model changes when CloseUp selects the
            // resulting Custom entry.
            if ((FilterType)_filterByDateDropDown.SelectedValue == FilterType.CustomSelection)
            {
                if (!_dateSearchDropDown.Visible)
                {
                    _dateSearchDropDown.BringToFront();
                    _dateSearchDropDown.Show();
                    _dateSearchDropDown.Select();
                    SendKeys.SendWait("%{DOWN}");
                }
            }
            else
            {
                _model.FilterType = (FilterType)_filterByDateDropDown.SelectedValue;
            }
        }

        private void _dateSearchDropDown_CloseUp(object sender, EventArgs e)
        {
            // Rebuilds the list with a Custom entry labelled with the picked date in short date
            // format. Selecting that entry re-enters SelectedIndexChanged, which writes
            // FilterType.Custom before FilterCustomDate is stored.
            _filterByDateDropDown.DataSource = new ComboItem<FilterType>[]{
                new ComboItem<FilterType>(FilterType.SinceInception,Resources.dateFilterComplete), 
                new ComboItem<FilterType>(FilterType.SinceAWeekAgo,Resources.dateFilterWeek),  
                new ComboItem<FilterType>(FilterType.SinceAMonthAgo,Resources.dateFilterMonth),
                new ComboItem<FilterType>(FilterType.Custom,_dateSearchDropDown.Value.ToShortDateString()),
                new ComboItem<FilterType>(FilterType.CustomSelection,Resources.dateFilterCustom)};

            _filterByDateDropDown.DisplayMember = @"DisplayProp";
            _filterByDateDropDown.ValueMember = @"DataValueProp";
            _filterByDateDropDown.SelectedValue = FilterType.Custom;
            _model.FilterCustomDate = _dateSearchDropDown.Value;

            _filterByDateDropDown.BringToFront();
            _filterByDateDropDown.Show();
            _dateSearchDropDown.Hide();
        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            string kws = "";
            // Joins keywords and trims the trailing separator: ["fx", "rates"] gives "fx, rates, "
            // and then "fx, rates".
            foreach (string keyword in _model.SelectedTemplate.keywords)
            {
                kws += keyword + ", ";
            }
            kws = kws.TrimEnd(',', ' ');
            MessageBox.Show(kws, Resources.keywords);
        }

        private void _marketTree_MouseUp(object sender, MouseEventArgs e)
        {
            // The keyword menu appears only on right-click while a template is selected.
            if (e.Button == MouseButtons.Right && _model.SelectedTemplate != null)
            {
                contextMenuStrip1.Show(_marketTree, e.Location);
            }
        }

        private void _filterDropdownButton_Click(object sender, EventArgs e)
        {
			// The window is briefly made topmost so the popup shows in front. The UI thread then
			// sleeps 100 ms before restoring normal z-order.
			if (!isInsideMarketDropDownButton)
			{
                Control ctl = GetTopParent(this);
                if (ShellAPI.IsWindows) SetWindowPos(ctl.Handle.ToInt32(), HWND_TOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE); // show it top most
                _popup.Show(_filterDropdownButton);
                System.Threading.Thread.Sleep(100);
                if (ShellAPI.IsWindows) SetWindowPos(ctl.Handle.ToInt32(), HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE);   // then set it back to normal
			}
			isInsideMarketDropDownButton = false;
        }

        void _popup_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            Point cursorPoint = Cursor.Position;
            // The button's bounds are in this control's coordinates, so they are converted to
            // screen coordinates before testing the cursor.
            isInsideMarketDropDownButton = RectangleToScreen(_filterDropdownButton.Bounds).Contains(cursorPoint);
        }

        private static Control GetTopParent(Control ctl)
        {
            // Walks the Parent chain to the root control, whose handle SetWindowPos receives.
            if (ctl.Parent == null)
            {
                return ctl;
            }
            return GetTopParent(ctl.Parent);
        }

        public void _addFavoritesButton_Click(object sender, EventArgs e)
        {
            FavoriteDocTemplates favorites = new FavoriteDocTemplates();
            favorites.LinkWithModel(_model);
            // Favorites are saved after the modal dialog closes, whatever result it returned.
            favorites.ShowDialog();
            _model.SaveFavorites();
        }

        private void tabControlSearchResult_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = this.tabControlSearchResult.SelectedIndex;
            _model.SelectedTabIndex = index;
            bool category = index == 0;
            bool list = index == 1;
            bool favorite = index == 2;
            // The favorites tab disables the search and filter controls. The other two tabs try to
            // reselect the model's current index in their own tree.
            _filterByDateDropDown.Enabled = !favorite;
            _filterDropdownButton.Enabled = !favorite;
            _searchText.Enabled = !favorite;
            if (category)
            {
                SelectRecentSelected(this._marketTree.Nodes, this._model.SelectedTemplateIndex.ToString());
            }
            else if (favorite)
            {
                this.RefreshFavoitesView();
            }
            else if (list)
            {
                SelectRecentSelected(this._playerTree.Nodes, this._model.SelectedTemplateIndex.ToString());
            }
        }

        private void RefreshFavoitesView()
        {
            // Nothing is drawn until favorites are loaded. Nodes are identified by name, not
            // index.
            if (this._model.Favorites.Favorites != null)
            {
                FolderTreeHelper.Model2View(this._model.Favorites.Favorites.Folder, null, this._favoritesTree, 
                    OptShowFile.ShowFile, OptIdentify.ByName);
                if (_model.SelectedTemplate != null)
                {
                    // Favorites nodes are named by the template name as stored (OptIdentify.ByName).
                    SelectRecentSelected(this._favoritesTree.Nodes, this._model.SelectedTemplate.name);
                }
            }
        }

        private void _favoritesTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            DbgTemplate template;
            // The lookup uses the trimmed, upper-cased node name. When nothing matches, for
            // example on a folder, TryGetValue yields null and the selection is cleared.
            _model.TemplateHeirarchy.TemplatesByName.TryGetValue(e.Node.Name.Trim().ToUpper(), out template);
            _model.SelectedTemplate = template;
        }

        private void _playerTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            int templateIndex;
            if (int.TryParse(e.Node.Name, out templateIndex))
            {
                _model.SelectedTemplateIndex = templateIndex;
            }
        }

        private void _multiYellowKeyPicker_FilterUpdated(object sender, EventArgs a)
        {
            _model.UpdateFilter(_multiYellowKeyPicker.CheckedYellowKeys,
            _multiYellowKeyPicker.CheckedFieldTypes, _multiYellowKeyPicker.CheckedModelTypes, CategoryFilterType.NA);
        }

        /// <summary>
        /// Unlike FilterUpdated, which always passes NA, this forwards the picker's type as the
        /// category filter kind.
        /// </summary>
        private void _multiYellowKeyPicker_DynamicFilterUpdated(object sender, EventArgs a, int type)
        {
            _model.UpdateFilter(_multiYellowKeyPicker.CheckedYellowKeys,
            _multiYellowKeyPicker.CheckedFieldTypes, _multiYellowKeyPicker.CheckedModelTypes, (CategoryFilterType)type);
        }

        private void tabControlSearchResult_KeyUp(object sender, KeyEventArgs e)
        {
            // Delete removes a favorite only while the favorites tab is active.
            if (this.tabControlSearchResult.SelectedIndex != 2)
            {
                return;
            }
            if (e.KeyData != Keys.Delete)
            {
                return;
            }
            FavoriteDocTemplates.DeleteFavoritesItem(this._favoritesTree, this._model);
        }

        private void NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Opens only when the clicked node's text matches the selected node's text and its
            // icon is not a folder icon, so double-clicking a folder just expands it.
            if (e.Node.TreeView.SelectedNode != null && e.Node.Text == e.Node.TreeView.SelectedNode.Text
                && e.Node.ImageIndex != WindowsIcons.FolderIconClosedIndex
                && e.Node.ImageIndex != WindowsIcons.FolderIconOpenIndex && OpenSelectedTemplateEvent != null)
            {
                OpenSelectedTemplateEvent();
            }
        }
        #region Components

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label _templatesLabel;
        private System.Windows.Forms.Label _dataTypeLabel;
        private System.Windows.Forms.TextBox _searchText;
        private System.Windows.Forms.Button _searchButton;
        private System.Windows.Forms.Label _fileNameLabel;
        private System.Windows.Forms.TextBox _templateName;
        private System.Windows.Forms.DateTimePicker _dateSearchDropDown;
        private System.Windows.Forms.Button _resetButton;
        private System.Windows.Forms.ComboBox _filterByDateDropDown;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.Panel panelTabControl;
        private WizardControls.TransparentTabControl tabControlSearchResult;
        private System.Windows.Forms.TabPage tabPageCategory;
        private System.Windows.Forms.TreeView _marketTree;
        private System.Windows.Forms.TabPage tabPageList;
        private System.Windows.Forms.TabPage tabPageFavorites;
        private System.Windows.Forms.TreeView _favoritesTree;
        private WizardControls.MarketPlayerModelTypePicker _multiYellowKeyPicker;
        private System.Windows.Forms.Button _filterDropdownButton;
        private System.Windows.Forms.Button _addFavoritesButton;
        private System.Windows.Forms.TreeView _playerTree;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // The popup is not in components, so it is disposed separately.
                if (_popup != null)
                {
                    _popup.Dispose();
                    _popup = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts, sizes and layout come from the resource file through ApplyResources. The event
        /// wiring here feeds the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplateControl));
            this._templatesLabel = new System.Windows.Forms.Label();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this._dataTypeLabel = new System.Windows.Forms.Label();
            this._searchText = new System.Windows.Forms.TextBox();
            this._searchButton = new System.Windows.Forms.Button();
            this._fileNameLabel = new System.Windows.Forms.Label();
            this._templateName = new System.Windows.Forms.TextBox();
            this._dateSearchDropDown = new System.Windows.Forms.DateTimePicker();
            this._resetButton = new System.Windows.Forms.Button();
            this._filterByDateDropDown = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.panelTabControl = new System.Windows.Forms.Panel();
            this.tabControlSearchResult = new WizardControls.TransparentTabControl();
            this.tabPageCategory = new System.Windows.Forms.TabPage();
            this._marketTree = new System.Windows.Forms.TreeView();
            this.tabPageList = new System.Windows.Forms.TabPage();
            this._playerTree = new System.Windows.Forms.TreeView();
            this.tabPageFavorites = new System.Windows.Forms.TabPage();
            this._favoritesTree = new System.Windows.Forms.TreeView();
            this._filterDropdownButton = new System.Windows.Forms.Button();
            this._addFavoritesButton = new System.Windows.Forms.Button();
            this._multiYellowKeyPicker = new WizardControls.MarketPlayerModelTypePicker();
            this.contextMenuStrip1.SuspendLayout();
            this.panelTabControl.SuspendLayout();
            this.tabControlSearchResult.SuspendLayout();
            this.tabPageCategory.SuspendLayout();
            this.tabPageList.SuspendLayout();
            this.tabPageFavorites.SuspendLayout();
            this.SuspendLayout();
            // 
            // _templatesLabel
            // 
            resources.ApplyResources(this._templatesLabel, "_templatesLabel");
            this._templatesLabel.Name = "_templatesLabel";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // _dataTypeLabel
            // 
            resources.ApplyResources(this._dataTypeLabel, "_dataTypeLabel");
            this._dataTypeLabel.Name = "_dataTypeLabel";
            // 
            // _searchText
            // 
            resources.ApplyResources(this._searchText, "_searchText");
            this._searchText.Name = "_searchText";
            this._searchText.Leave += new System.EventHandler(this._searchText_Leave);
            this._searchText.KeyUp += new System.Windows.Forms.KeyEventHandler(this._searchText_KeyUp);
            this._searchText.Enter += new System.EventHandler(this._searchText_Enter);
            // 
            // _searchButton
            // 
            resources.ApplyResources(this._searchButton, "_searchButton");
            this._searchButton.Name = "_searchButton";
            this._searchButton.Click += new System.EventHandler(this._searchButton_Click);
            // 
            // _fileNameLabel
            // 
            resources.ApplyResources(this._fileNameLabel, "_fileNameLabel");
            this._fileNameLabel.Name = "_fileNameLabel";
            // 
            // _templateName
            // 
            resources.ApplyResources(this._templateName, "_templateName");
            this._templateName.Name = "_templateName";
            this._templateName.KeyUp += new System.Windows.Forms.KeyEventHandler(this._templateName_KeyUp);
            // 
            // _dateSearchDropDown
            // 
            resources.ApplyResources(this._dateSearchDropDown, "_dateSearchDropDown");
            this._dateSearchDropDown.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this._dateSearchDropDown.Name = "_dateSearchDropDown";
            this._dateSearchDropDown.CloseUp += new System.EventHandler(this._dateSearchDropDown_CloseUp);
            // 
            // _resetButton
            // 
            resources.ApplyResources(this._resetButton, "_resetButton");
            this._resetButton.Name = "_resetButton";
            this._resetButton.Click += new System.EventHandler(this._resetButton_Click);
            // 
            // _filterByDateDropDown
            // 
            this._filterByDateDropDown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._filterByDateDropDown.FormattingEnabled = true;
            resources.ApplyResources(this._filterByDateDropDown, "_filterByDateDropDown");
            this._filterByDateDropDown.Name = "_filterByDateDropDown";
            this._filterByDateDropDown.SelectedIndexChanged += new System.EventHandler(this._filterByDateDropDown_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // panelTabControl
            // 
            this.panelTabControl.Controls.Add(this.tabControlSearchResult);
            resources.ApplyResources(this.panelTabControl, "panelTabControl");
            this.panelTabControl.Name = "panelTabControl";
            // 
            // tabControlSearchResult
            // 
            this.tabControlSearchResult.Controls.Add(this.tabPageCategory);
            this.tabControlSearchResult.Controls.Add(this.tabPageList);
            this.tabControlSearchResult.Controls.Add(this.tabPageFavorites);
            resources.ApplyResources(this.tabControlSearchResult, "tabControlSearchResult");
            this.tabControlSearchResult.Name = "tabControlSearchResult";
            this.tabControlSearchResult.SelectedIndex = 0;
            this.tabControlSearchResult.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tabControlSearchResult_KeyUp);
            this.tabControlSearchResult.SelectedIndexChanged += new System.EventHandler(this.tabControlSearchResult_SelectedIndexChanged);
            // 
            // tabPageCategory
            // 
            this.tabPageCategory.Controls.Add(this._marketTree);
            resources.ApplyResources(this.tabPageCategory, "tabPageCategory");
            this.tabPageCategory.Name = "tabPageCategory";
            this.tabPageCategory.UseVisualStyleBackColor = true;
            // 
            // _marketTree
            // 
            this._marketTree.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this._marketTree, "_marketTree");
            this._marketTree.HideSelection = false;
            this._marketTree.Name = "_marketTree";
            this._marketTree.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            ((System.Windows.Forms.TreeNode)(resources.GetObject("_marketTree.Nodes")))});
            this._marketTree.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this._marketTree_BeforeExpand);
            this._marketTree.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this._marketTree_BeforeCollapse);
            this._marketTree.MouseUp += new System.Windows.Forms.MouseEventHandler(this._marketTree_MouseUp);
            this._marketTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this._marketTree_AfterSelect);
            // 
            // tabPageList
            // 
            this.tabPageList.Controls.Add(this._playerTree);
            resources.ApplyResources(this.tabPageList, "tabPageList");
            this.tabPageList.Name = "tabPageList";
            this.tabPageList.UseVisualStyleBackColor = true;
            // 
            // _playerTree
            // 
            this._playerTree.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this._playerTree, "_playerTree");
            this._playerTree.HideSelection = false;
            this._playerTree.Name = "_playerTree";
            this._playerTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this._playerTree_AfterSelect);
            // 
            // tabPageFavorites
            // 
            this.tabPageFavorites.Controls.Add(this._favoritesTree);
            resources.ApplyResources(this.tabPageFavorites, "tabPageFavorites");
            this.tabPageFavorites.Name = "tabPageFavorites";
            this.tabPageFavorites.UseVisualStyleBackColor = true;
            // 
            // _favoritesTree
            // 
            this._favoritesTree.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this._favoritesTree, "_favoritesTree");
            this._favoritesTree.HideSelection = false;
            this._favoritesTree.Name = "_favoritesTree";
            this._favoritesTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this._favoritesTree_AfterSelect);
            // 
            // _filterDropdownButton
            // 
            resources.ApplyResources(this._filterDropdownButton, "_filterDropdownButton");
            this._filterDropdownButton.Name = "_filterDropdownButton";
            this._filterDropdownButton.UseVisualStyleBackColor = true;
            this._filterDropdownButton.Click += new System.EventHandler(this._filterDropdownButton_Click);
            // 
            // _addFavoritesButton
            // 
            resources.ApplyResources(this._addFavoritesButton, "_addFavoritesButton");
            this._addFavoritesButton.Name = "_addFavoritesButton";
            this._addFavoritesButton.UseVisualStyleBackColor = true;
            this._addFavoritesButton.Click += new System.EventHandler(this._addFavoritesButton_Click);
            // 
            // _multiYellowKeyPicker
            // 
            this._multiYellowKeyPicker.FilteredModelTypes = null;
            this._multiYellowKeyPicker.FilteredPlayers = null;
            this._multiYellowKeyPicker.FilteredOrderedMarkets = null;
            resources.ApplyResources(this._multiYellowKeyPicker, "_multiYellowKeyPicker");
            this._multiYellowKeyPicker.Name = "_multiYellowKeyPicker";
            this._multiYellowKeyPicker.FilterUpdated += new WizardControls.FilterUpdatedEvent(this._multiYellowKeyPicker_FilterUpdated);
            // 
            // TemplateControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this._multiYellowKeyPicker);
            this.Controls.Add(this._addFavoritesButton);
            this.Controls.Add(this._filterDropdownButton);
            this.Controls.Add(this.panelTabControl);
            this.Controls.Add(this._resetButton);
            this.Controls.Add(this._templateName);
            this.Controls.Add(this._fileNameLabel);
            this.Controls.Add(this._searchText);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._searchButton);
            this.Controls.Add(this._templatesLabel);
            this.Controls.Add(this._dataTypeLabel);
            this.Controls.Add(this._filterByDateDropDown);
            this.Controls.Add(this._dateSearchDropDown);
            this.Name = "TemplateControl";
            this.Load += new System.EventHandler(this.TemplateControl_Load);
            this.contextMenuStrip1.ResumeLayout(false);
            this.panelTabControl.ResumeLayout(false);
            this.tabControlSearchResult.ResumeLayout(false);
            this.tabPageCategory.ResumeLayout(false);
            this.tabPageList.ResumeLayout(false);
            this.tabPageFavorites.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Components

    }
}
