/*
 * A WinForms user control that shows field search results in one of two views, a compact grid and
 * a detailed preview list, both bound to the same DataTable. AddResults and AddResult append rows
 * built from search responses, and SetInfoMessage replaces every row with a single message row.
 * ShowMoreDetails swaps the visible view and carries the selection and first visible row across to
 * the other view. Selection changes raise SelectedResult, double clicks raise DoubleClickResult,
 * and scrolling to the end of either view raises NeedMoreData so the host can append another page.
 * SelectedFields turns the current view's selection into TsapiField objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Talrotro.Api.FieldsProxy;
using Talrotro.OfficeTools.Resources;
using Talrotro.OfficeTools.TSFieldsSearchTool.Properties;
using Talrotro.OfficeTools.TSFieldsSearchTool.MetaData;
using WizardControls;

namespace Talrotro.OfficeTools.TSFieldsSearchTool
{
    public class FieldSearchResultList : UserControl
    {
        #region Constants

        /// <summary>
        /// Raised with the selected row's Mnemonic and ExtendedDescription columns; either may be
        /// null for an info row.
        /// </summary>
        public delegate void SelectedResultHandler(string mnemonic, string description);

        /// <summary>
        /// Takes no arguments; the handler is expected to fetch and append the next page through
        /// AddResults.
        /// </summary>
        public delegate void NeedMoreDataHandler();

        /// <summary>
        /// Upper bound for _numberOfFieldTypesShown, which in turn limits the text and icons drawn
        /// in the field type column.
        /// </summary>
        private const int MAX_NUMBER_OF_FIELD_TYPES_SHOWN = 2;

        #endregion

        #region Member Variables

        /// <summary>
        /// Backing value for ShowMoreDetails; true means the preview list is the visible view.
        /// </summary>
        private bool moreDetailsShown;

        private readonly string MSG_NOT_FOUND = Properties.Resources.NoMatchesFound;

        private readonly string MSG_MORE_FIELDS = Properties.Resources.MoreFields;

        //limit the number of field types to be shown to 2.
        private int _numberOfFieldTypesShown;

        //flag to show whether it's initiated and called in fields search tool or bulk request window of data functions.
        private bool _fieldsSearchToolMode;

        /// <summary>
        /// Single data source for both views, so a row index in one view names the same row in the
        /// other.
        /// </summary>
        private DataTable _displayData;

        private IContainer components;

        private ImageList _fieldsTypesImageList;

        private PreviewList previewList;

        private ImageList _fieldsSearchFieldTypesImageList;

        private DataGridView dataGridView1;

        private DataGridViewTextBoxColumn ColFieldType;

        private DataGridViewTextBoxColumn ColName;

        private DataGridViewTextBoxColumn ColMnemonic;

        #endregion

        #region Constructor

        /// <summary>
        /// The order matters: InitializeComponent creates the controls and InitDisplayData builds
        /// the table before InitDataBindings binds the one to the other.
        /// </summary>
        public FieldSearchResultList()
        {
            InitializeComponent();
            InitDisplayData();
            InitDataBindings();
        }

        #endregion

        #region Properties

        [DefaultValue(false)]
        public bool ShowMoreDetails
        {
            get { return moreDetailsShown; }
            set
            {
                moreDetailsShown = value;
                // The inner assignment sets the preview list's visibility, and the grid gets the
                // opposite value, so exactly one view is shown.
                dataGridView1.Visible = !(previewList.Visible = moreDetailsShown);

                //prevent firstdisplayindex being -1
                if (dataGridView1.FirstDisplayedScrollingRowIndex < 0 || previewList.TopIndex < 0)
                {
                    return;
                }

                if (moreDetailsShown)
                {
                    previewList.SelectedIndices.Clear();
                    foreach (DataGridViewRow row in dataGridView1.SelectedRows)
                    {
                        // Grid row indices can be reused as list indices because both views are
                        // bound to _displayData.
                        previewList.SelectedIndices.Add(row.Index);
                    }
                    // Keeps the same row at the top so the view switch does not jump the scroll
                    // position.
                    previewList.TopIndex = dataGridView1.FirstDisplayedScrollingRowIndex;
                    previewList.Focus();
                }
                else
                {
                    dataGridView1.ClearSelection();
                    foreach (int index in previewList.SelectedIndices)
                    {
                        dataGridView1.Rows[index].Selected = true;
                    }
                    dataGridView1.FirstDisplayedScrollingRowIndex = previewList.TopIndex;
                    dataGridView1.Focus();
                }
            }
        }

        public TsapiField[] SelectedFields
        {
            get
            {
                // Walks whichever view is visible; a row with the "Realtime" type yields a
                // realtime TsapiField, and realtime is reset after each row so the flag does not
                // carry over.
                List<TsapiField> fieldlist = new List<TsapiField>();

                string mnemonic = "";
                string fieldname = "";

                bool realtime = false;
                if (moreDetailsShown)
                {
                    foreach (DataRowView row in previewList.SelectedItems)
                    {
                        // An info row (a message such as "No Matches Found") is no field.
                        if (row["FieldTypes"] is DBNull)
                        {
                            continue;
                        }
                        if (!String.IsNullOrEmpty(row["Mnemonic"] as string))
                        {
                            mnemonic = row["Mnemonic"] as string;
                        }

                        if (!String.IsNullOrEmpty(row["Name"] as string))
                        {
                            fieldname = row["Name"] as string;
                        }

                        List<string> fieldtype = row["FieldTypes"] as List<string>;

                        //If realtime type is in the list, set realtime to true.
                        if (fieldtype != null && fieldtype.Contains("Realtime"))
                        {
                            realtime = true;
                        }

                        fieldlist.Add(new TsapiField(mnemonic, fieldname, realtime));

                        realtime = false;
                    }
                }
                else
                {
                    foreach (DataGridViewRow row in dataGridView1.SelectedRows)
                    {
                        // The grid is bound to the table, so its row index addresses the table's
                        // DefaultView.
                        if (_displayData.DefaultView[row.Index]["FieldTypes"] is DBNull)
                        {
                            continue;
                        }
                        if (!String.IsNullOrEmpty(_displayData.DefaultView[row.Index]["Mnemonic"] as string))
                        {
                            mnemonic = _displayData.DefaultView[row.Index]["Mnemonic"] as string;
                        }

                        if (!String.IsNullOrEmpty(_displayData.DefaultView[row.Index]["Name"] as string))
                        {
                            fieldname = _displayData.DefaultView[row.Index]["Name"] as string;
                        }

                        List<string> fieldtype = _displayData.DefaultView[row.Index]["FieldTypes"] as List<string>;

                        //If realtime type is in the list, set realtime to true.
                        if (fieldtype != null && fieldtype.Contains("Realtime"))
                        {
                            realtime = true;
                        }

                        fieldlist.Add(new TsapiField(mnemonic, fieldname, realtime));

                        realtime = false;

                    }
                }

                return fieldlist.ToArray();
            }
        }

        #endregion

        #region Internal and Private Methods and Event Handling

        public void NumberOfFieldTypesShown(int value)
        {

            // Caps the request at two: 5 becomes 2 and 1 stays 1, while 0 hides the column.
            _numberOfFieldTypesShown = Math.Min(value, MAX_NUMBER_OF_FIELD_TYPES_SHOWN);
            // A grid column cannot be narrower than its MinimumWidth: with no types it is hidden instead.
            ColFieldType.Visible = _numberOfFieldTypesShown > 0;
            // Allows 20 pixels per type, so 2 types give 40 unless MinimumWidth is larger.
            ColFieldType.Width = Math.Max(ColFieldType.MinimumWidth, 20 * _numberOfFieldTypesShown);
        }

        public void SetFieldsSearchToolMode(bool value)
        {
            _fieldsSearchToolMode = value;
        }

        public void SetInfoMessage(string message)
        {
            // Replaces all results with a single row carrying only the message; it has no Mnemonic
            // and no FieldTypes, so SelectedFields skips it.
            ClearResults();
            DataRow row = _displayData.NewRow();
            row["DisplayTitle"] = message;
            row["Name"] = message;
            _displayData.Rows.Add(row);
        }

        public int AddResults(FieldsServiceDesktopResponse fieldSearchResult)
        {
            // Appends rather than replaces, which is what paging through NeedMoreData relies on; a
            // null ResponseItems adds nothing and returns 0.
            int count = 0;

            if (fieldSearchResult.ResponseItems != null)
            {
                // Suspends notifications and index upkeep while the batch is added; EndLoadData
                // applies them once.
                _displayData.BeginLoadData();
                foreach (ResponseItem responseItem in fieldSearchResult.ResponseItems)
                {
                    FieldsSearchResponse fsrp = responseItem.Item as FieldsSearchResponse;
                    // Only FieldsSearchResponse items are added and counted; other item types are
                    // skipped.
                    if (fsrp != null)
                    {
                        AddResult(fsrp);
                        ++count;
                    }
                }
                _displayData.EndLoadData();
            }
            return count;
        }

        public void AddResult(FieldsSearchResponse fsrp)
        {
            string name = fsrp.FieldInfo.Identity.Definition;
            string mnemonic = fsrp.FieldInfo.Identity.Mnemonic;
            string description = fsrp.FieldInfo.ExtendedDescription;

            DataRow row = _displayData.NewRow();
            row["Name"] = name;
            row["Mnemonic"] = mnemonic;
            // For example, the definition Close Price with mnemonic CP gives "Close Price [CP]".
            row["DisplayTitle"] = String.Format("{0} [{1}]", name, mnemonic);
            row["Category"] = FieldCategoriesJoin(fsrp.CategoryInfo);
            row["ExtendedDescription"] = description;
            // An empty type list is still not DBNull, so every result row counts as a field in
            // SelectedFields.
            row["FieldTypes"] = GetFieldTypes(fsrp.FieldInfo.Identity);
            _displayData.Rows.Add(row);
        }

        public void ClearResults()
        {
            // Removes the rows but keeps the columns defined in InitDisplayData.
            _displayData.Clear();
        }

        private void DoubleClickHandler(object sender, EventArgs e)
        {
            // Both views route their double clicks here, and the event is raised with this control
            // as sender.
            if (DoubleClickResult != null)
            {
                DoubleClickResult(this, e);
            }
        }

        private void SelectedIndexChangedHandler(object sender, EventArgs e)
        {

            if (SelectedResult != null)
            {
                // Each view has its own BindingContext, so the position is read from the view that
                // raised the event; -1 after a Clear is rejected below.
                var index = ((Control)sender).BindingContext[_displayData].Position;
                if (index < 0 || index >= _displayData.Rows.Count)
                {
                    return;
                }
                SelectedResult(_displayData.DefaultView[index]["Mnemonic"] as string,
                    _displayData.DefaultView[index]["ExtendedDescription"] as string);
            }
        }

        private void previewList_TopIndexChanged(object sender, EventArgs e)
        {
            // Fires once the last item is in view, and again on each further top index change
            // while it stays in view.
            if (previewList.BottomIndex >= previewList.Items.Count - 1 && NeedMoreData != null)
            {
                NeedMoreData();
            }
        }

        private void dataGridView1_Scroll(object sender, ScrollEventArgs e)
        {
            // e.NewValue is the new first row; with 50 rows and 10 visible, scrolling to row 40
            // gives 40 + 10 >= 50 and fires.
            if (dataGridView1.Rows.Count > 0 && e.NewValue + VisibleGridRowCount >= dataGridView1.Rows.Count &&
                NeedMoreData != null)
            {
                NeedMoreData();
            }
        }

        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Turns the list into comma-separated text capped at _numberOfFieldTypesShown, e.g.
            // ["Realtime"] gives "Realtime"; setting FormattingApplied stops the grid from
            // converting the List itself.
            if (dataGridView1.Columns[e.ColumnIndex].Name.Equals("ColFieldType") && e.RowIndex >= 0)
            {
                var fieldTypes = e.Value as List<string>;

                StringBuilder stringBuilder = new StringBuilder();

                if (fieldTypes != null && Math.Min(fieldTypes.Count, _numberOfFieldTypesShown) > 0)
                {
                    stringBuilder.Append(fieldTypes[0]);
                    for (int i = 1; i < Math.Min(fieldTypes.Count, _numberOfFieldTypesShown); i++)
                    {
                        stringBuilder.AppendFormat(", {0}", fieldTypes[i]);
                    }
                }
                e.Value = stringBuilder.ToString();
                e.FormattingApplied = true;
            }
        }

        private void dataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (dataGridView1.Columns[e.ColumnIndex].Name.Equals("ColFieldType") && e.RowIndex >= 0)
            {
                // Passing true paints the selection background, so selected rows stay highlighted
                // behind the icons.
                e.PaintBackground(e.ClipBounds, true);

                var fieldTypes = e.Value as List<string>;

                if (fieldTypes != null)
                {
                    int padding = 2; //padding for x and y.
                    int top = 2; //padding top.

                    for (int i = 0; i < Math.Min(fieldTypes.Count, _numberOfFieldTypesShown); i++)
                    {
                        Image typeImage = GetTypeImage(fieldTypes[i]);

                        Point p = e.CellBounds.Location + new Size(padding, top);
                        // Icons go left to right, each shifted by its width plus 2 pixels; with
                        // 16-pixel icons the second starts 20 pixels from the cell's left edge.
                        p.X += i * (typeImage.Width + padding);

                        e.Graphics.DrawImage(typeImage, p);
                    }
                }
                // Skips default painting so the formatted text is not drawn over the icons.
                e.Handled = true;
            }
        }

        private void InitDisplayData()
        {
            _displayData = new DataTable();
            _displayData.Columns.Add("Name", typeof(string));
            _displayData.Columns.Add("Mnemonic", typeof(string));
            _displayData.Columns.Add("DisplayTitle", typeof(string));
            _displayData.Columns.Add("Category", typeof(string));
            _displayData.Columns.Add("ExtendedDescription", typeof(string));
            // Rows added by SetInfoMessage leave this column DBNull, which is how SelectedFields
            // tells them from results.
            _displayData.Columns.Add("FieldTypes", typeof(List<string>));
        }

        private void InitDataBindings()
        {
            previewList.DataSource = _displayData;
            previewList.DisplayTitleMember = "DisplayTitle";
            previewList.DisplayAnnotationMember = "Category";
            previewList.DisplayDescriptionMember = "ExtendedDescription";
            previewList.ValueMember = "Mnemonic";

            // A separate BindingContext gives the grid its own position, so moving through one
            // view does not move the other.
            dataGridView1.BindingContext = new BindingContext();
            // Only the three designer columns appear, matched to table columns through
            // DataPropertyName.
            dataGridView1.AutoGenerateColumns = false;
            dataGridView1.DataSource = _displayData;
        }

        /// <summary>
        /// Joins the category definitions with backslashes, e.g. A, B and C give "A\B\C"; null or
        /// an empty array gives "".
        /// </summary>
        private String FieldCategoriesJoin(CategoryResponseInfo[] categories)
        {
            if (categories == null)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < categories.Length; ++i)
            {
                sb.Append(categories[i].Definition);

                // Checking the last element
                if (i < categories.Length - 1)
                {
                    sb.Append("\\");
                }
            }
            return sb.ToString();
        }

        private Image GetTypeImage(string fieldType)
        {
            // Maps a type name to its icon; GetFieldTypes here only produces "Realtime".
            switch (fieldType)
            {
                case "Realtime":
                    return ResourceMan.GetImage(ImageIdentifier.RealtimeFieldType);
                case "Dataset":
                    return ResourceMan.GetImage(ImageIdentifier.DatasetFieldType);
                case "Historical":
                    return ResourceMan.GetImage(ImageIdentifier.HistoricalFieldType);

                default:
                    return null;
            }
        }

        // categorize field type
        private List<string> GetFieldTypes(FieldIdentity fldId)
        {
            // The result holds either "Realtime" or nothing.
            List<string> typeCollection = new List<string>();
            if (TsapiFieldProperties.IsRealTimeField(fldId))
            {
                typeCollection.Add("Realtime");
            }

            return typeCollection;
        }
        #endregion

        #region Property

        private int VisibleGridRowCount
        {
            // Integer division floors the count: a height of 210 with 20-pixel rows gives 10.
            get { return dataGridView1.Height / dataGridView1.RowTemplate.Height; }
        }

        /// <summary>
        /// Raised when either view is double-clicked.
        /// </summary>
        public event EventHandler DoubleClickResult;

        /// <summary>
        /// Raised on a selection change in either view whenever the binding position is valid.
        /// </summary>
        public event SelectedResultHandler SelectedResult;

        /// <summary>
        /// Raised when either view is scrolled to its last row.
        /// </summary>
        public event NeedMoreDataHandler NeedMoreData;

        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            // components owns the two image lists, so disposing it releases them.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both views share the double click and selection handlers; sizes, positions and header
        /// texts come from the resource file through ApplyResources.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FieldSearchResultList));
            _fieldsTypesImageList = new ImageList(components);
            _fieldsSearchFieldTypesImageList = new ImageList(components);
            dataGridView1 = new DataGridView();
            ColFieldType = new DataGridViewTextBoxColumn();
            ColName = new DataGridViewTextBoxColumn();
            ColMnemonic = new DataGridViewTextBoxColumn();
            previewList = new PreviewList();
            ((ISupportInitialize)dataGridView1).BeginInit();
            SuspendLayout();
            // 
            // _fieldsTypesImageList
            // 
            _fieldsTypesImageList.ImageStream = (ImageListStreamer)resources.GetObject("_fieldsTypesImageList.ImageStream");
            _fieldsTypesImageList.TransparentColor = Color.Transparent;
            _fieldsTypesImageList.Images.SetKeyName(0, "Realtime");
            _fieldsTypesImageList.Images.SetKeyName(1, "Historical");
            _fieldsTypesImageList.Images.SetKeyName(2, "Dataset");
            _fieldsTypesImageList.Images.SetKeyName(3, "Blank");
            _fieldsTypesImageList.Images.SetKeyName(4, "Override");
            // 
            // _fieldsSearchFieldTypesImageList
            // 
            _fieldsSearchFieldTypesImageList.ImageStream = (ImageListStreamer)resources.GetObject("_fieldsSearchFieldTypesImageList.ImageStream");
            _fieldsSearchFieldTypesImageList.TransparentColor = Color.Transparent;
            _fieldsSearchFieldTypesImageList.Images.SetKeyName(0, "Realtime");
            _fieldsSearchFieldTypesImageList.Images.SetKeyName(1, "Historical");
            _fieldsSearchFieldTypesImageList.Images.SetKeyName(2, "Dataset");
            _fieldsSearchFieldTypesImageList.Images.SetKeyName(3, "Blank");
            _fieldsSearchFieldTypesImageList.Images.SetKeyName(4, "Realtime_Historical");
            // 
            // dataGridView1
            // 
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.AllowUserToResizeRows = false;
            dataGridView1.BorderStyle = BorderStyle.None;
            dataGridView1.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            resources.ApplyResources(dataGridView1, "dataGridView1");
            dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridView1.Columns.AddRange(new DataGridViewColumn[] { ColFieldType, ColName, ColMnemonic });
            dataGridView1.Name = "dataGridView1";
            dataGridView1.ReadOnly = true;
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.RowTemplate.Height = 20;
            dataGridView1.RowTemplate.Resizable = DataGridViewTriState.False;
            dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridView1.CellPainting += new DataGridViewCellPaintingEventHandler(dataGridView1_CellPainting);
            dataGridView1.CellFormatting += new DataGridViewCellFormattingEventHandler(dataGridView1_CellFormatting);
            dataGridView1.Scroll += new ScrollEventHandler(dataGridView1_Scroll);
            dataGridView1.DoubleClick += new EventHandler(DoubleClickHandler);
            dataGridView1.SelectionChanged += new EventHandler(SelectedIndexChangedHandler);
            // 
            // ColFieldType
            // 
            ColFieldType.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            ColFieldType.DataPropertyName = "FieldTypes";
            ColFieldType.FillWeight = 40F;
            resources.ApplyResources(ColFieldType, "ColFieldType");
            ColFieldType.Name = "ColFieldType";
            ColFieldType.ReadOnly = true;
            ColFieldType.Resizable = DataGridViewTriState.False;
            // 
            // ColName
            // 
            ColName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            ColName.DataPropertyName = "Name";
            ColName.FillWeight = 20F;
            resources.ApplyResources(ColName, "ColName");
            ColName.Name = "ColName";
            ColName.ReadOnly = true;
            // 
            // ColMnemonic
            // 
            ColMnemonic.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            ColMnemonic.DataPropertyName = "Mnemonic";
            ColMnemonic.FillWeight = 25F;
            resources.ApplyResources(ColMnemonic, "ColMnemonic");
            ColMnemonic.Name = "ColMnemonic";
            ColMnemonic.ReadOnly = true;
            // 
            // previewList
            // 
            previewList.BorderStyle = BorderStyle.None;
            previewList.DisplayAnnotationMember = null;
            previewList.DisplayDescriptionMember = null;
            previewList.DisplayTitleMember = null;
            resources.ApplyResources(previewList, "previewList");
            previewList.FormattingEnabled = true;
            previewList.Name = "previewList";
            previewList.SelectionMode = SelectionMode.MultiExtended;
            previewList.DoubleClick += new EventHandler(DoubleClickHandler);
            previewList.SelectedIndexChanged += new EventHandler(SelectedIndexChangedHandler);
            previewList.TopIndexChanged += new EventHandler(previewList_TopIndexChanged);
            // 
            // FieldSearchResultList
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(dataGridView1);
            Controls.Add(previewList);
            Name = "FieldSearchResultList";
            ((ISupportInitialize)dataGridView1).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}
