/*
 * Lists saved charts fetched from a remote chart service, grouped by tag and optionally by
 * workgroup, and writes the user's pick into a SavedChartsModel for the wizard controller.
 * InitializeModel and InitializeController both reach GetBusinessModel, which starts asynchronous
 * requests for the workgroup list and the chart list. Their callbacks move to the UI thread, fill
 * _workspacesCollection and _foldersCollection together with the workgroup and tag grids, and then
 * select the first row. Selecting a tag copies that tag's cached charts into _dataTableChartNames,
 * which the chart grid is bound to. Row adds, selection changes and errors all end in
 * SetBusinessModel, which copies the selected chart and workgroup into the model and notifies the
 * controller. Deleting a chart removes it from the caches and the table and sends a delete request
 * that reports nothing back.
 */
using Talrotro.OfficeTools.DataModel.Charts;
using Talrotro.OfficeTools.UIProcess;
using Talrotro.OfficeTools.ChartWizard.Services;
using Talrotro.Util;
using Microsoft.ApplicationBlocks.UIProcess;
using Microsoft.ApplicationBlocks.UIProcess.State;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using WizardControls;

namespace Talrotro.OfficeTools.ChartWizard
{
    /// <summary>
    /// Hosts three grids: workgroups at the top left, tags below them, and charts on the right. A
    /// "Loading..." panel sits over the chart grid until the first row is added to any grid.
    /// </summary>
    public class ChartWizardSavedAndTemplatesControl : UserControl
    {

        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Guards the bodies of GetBusinessModel and SetBusinessModel against each other. Monitor
        /// locks are reentrant, so a SetBusinessModel reached on a thread that already holds the
        /// lock does not block.
        /// </summary>
        private object _modelLock = new object();
        [DllImport("user32.dll")]
        private static extern IntPtr LoadCursor(IntPtr hInstance, int lpCursorName);
        [DllImport("user32.dll")]
        private static extern IntPtr SetCursor(IntPtr hCursor);

        private const int IDC_WAIT = 32514;
        private const int OCR_NORMAL = 32512;

        /// <summary>
        /// Set by InitializeController. The service callbacks reach it through RenderSelectedFolder
        /// and SetBusinessModel, so it must be set before any reply arrives.
        /// </summary>
        private ChartWizardController Controller;

        /// <summary>
        /// SetBusinessModel casts this to SavedChartsModel. While it is null, GetBusinessModel and
        /// SetBusinessModel return at once, so no request starts until InitializeModel runs.
        /// </summary>
        private IChartsModel _model;

        /// <summary>
        /// Maps each tag name to the charts carrying it. The chart-list callback always adds "All
        /// Charts" first, and RemoveSelectedItem looks up the tag stored in column 0 of a chart
        /// row.
        /// </summary>
        private Dictionary<String, List<ChartElement>> _foldersCollection;

        /// <summary>
        /// Keyed by the workgroup reply's keys and used to skip a key seen before. Nothing shown
        /// clears it, so a repeated reply adds no second workgroup row.
        /// </summary>
        private Dictionary<String, WorkspaceInfo> _workspacesCollection;

        /// <summary>
        /// Starts true, so the first SelectionChanged raised by the workgroup grid, such as one
        /// raised when its first row is added, does not reload the charts.
        /// </summary>
        private bool _workspacesListInitialPaint = true;

        /// <summary>
        /// Backs the chart grid. Its seven columns come from InitChartNameGrid and are read by
        /// position elsewhere, and the filter box narrows its DefaultView.
        /// </summary>
        private System.Data.DataTable _dataTableChartNames = new System.Data.DataTable();

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button _removeButton;
        private System.Windows.Forms.DataGridView _dataGridViewChartNames;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private WizardErrorProvider _errorProvider;
        private System.Windows.Forms.DataGridView _dataGridViewFolderNames;
        private System.Windows.Forms.Panel _panelLoading;
        private System.Windows.Forms.Label label1;
        private DataGridViewTextBoxColumn FolderName;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        private DataGridView _dataGridViewWorkspaceNames;
        private DataGridViewTextBoxColumn WorkspaceNameColumn;
        private DataGridViewTextBoxColumn WorkspaceIdColumn;
        private DataGridViewTextBoxColumn WorkspaceUUIDColumn;
        private TextBox _textBoxFilter;
        private Label _labelFilter;

        public ChartWizardSavedAndTemplatesControl()
        {

            InitializeComponent();
            // Needs the grid created by InitializeComponent. It builds the table columns that
            // SetBusinessModel, RemoveSelectedItem and RenderSelectedFolder index by position.
            InitChartNameGrid();

            // With workgroups off, the folder grid takes over the workgroup grid's space and
            // position, and the workgroup grid is hidden.
            if (!ApiRegistrySettings.IsChartWorkspacesEnabled)
            {
                //If Workgroup list is not shown we want the gfolder list to occupy the visible portion of the Collection Panel
                _dataGridViewFolderNames.Height += _dataGridViewWorkspaceNames.Height;
                _dataGridViewFolderNames.Top = _dataGridViewWorkspaceNames.Top;
                _dataGridViewWorkspaceNames.Visible = false;
            }
            else
            {
                _workspacesListInitialPaint = true;
            }

            // Created before any model or controller is given, so the callbacks started by a later
            // InitializeModel find them ready.
            _foldersCollection = new Dictionary<String, List<ChartElement>>();
            _workspacesCollection = new Dictionary<string, WorkspaceInfo>();
        }


        private ChartWizardController WizardController
        {
            get { return Controller; }
        }

        public void InitializeController(ChartWizardController controller)
        {
            // The first controller passed in is kept. A later call still activates again and adds
            // one more StateChanged handler.
            if (Controller == null)
            {
                Controller = controller;
            }

            // Activation runs GetBusinessModel, so each call made while a model is set sends both
            // requests again, and the callbacks merge the replies into the existing collections.
            WizardActivated();

            WizardController.State.StateChanged += new StateChangedEventHandler(State_StateChanged);
        }

        /// <summary>
        /// Storing the model lets GetBusinessModel start the requests. Their callbacks use
        /// Controller, which InitializeController sets.
        /// </summary>
        public void InitializeModel(IChartsModel model)
        {
            _model = model;
            GetBusinessModel();
        }

        private void WizardActivated()
        {
            GetBusinessModel();
            WizardController.ViewIsActivated(this.Text);
        }

        public void ViewActivated()
        {
            string chartPath = ((ChartWizardPath)WizardController.State["ChartWizardPath"]).Value;
        }

        private void State_StateChanged(object sender, StateChangedEventArgs e)
        {
            string key = e.Key;
        }

        /// <summary>
        /// Despite its name, this reads nothing from the model. It only sends the list requests
        /// that fill the grids when they complete.
        /// </summary>
        private void GetBusinessModel()
        {
            if (_model == null) return;

            // The requests only start here; their callbacks run later on the UI thread, outside
            // this lock.
            lock (_modelLock)
            {
                // The workgroup list is requested only when workgroups are enabled. The chart list
                // is always requested, with no workgroup argument.
                if (ApiRegistrySettings.IsChartWorkspacesEnabled)
                {
                    GetChartWorkspacesListAsync();
                }

                GetChartsListAsync();
            }
        }

        /// <summary>
        /// Copies the selected chart row and workgroup row into the SavedChartsModel and enables or
        /// disables the remove button. With no chart selected, the model's selected chart keeps its
        /// old values and only the button is disabled.
        /// </summary>
        private void SetBusinessModel()
        {
            if (_model == null) return;

            lock (_modelLock)
            {
                //gcharts are for SavedChartsModel...
                System.Windows.Forms.DataGridViewSelectedRowCollection chartsCollection = _dataGridViewChartNames.SelectedRows;
                if (chartsCollection != null && chartsCollection.Count != 0)
                {
                    // Columns are read by position in the order InitChartNameGrid adds them: 2 is
                    // the id, 3 the name, 5 the type and 6 the uuid. Reordering those columns
                    // breaks this code.
                    DataRow dr = ((DataRowView)chartsCollection[0].DataBoundItem).Row;
                    int chartId = Convert.ToInt32(dr[2]);
                    string chartName = dr[3].ToString();
                    string chartType = dr[5].ToString();
                    int chartUuid = Convert.ToInt32(dr[6]);
                    ((SavedChartsModel)_model).SelectedSavedChart.ChartId = chartId;
                    ((SavedChartsModel)_model).SelectedSavedChart.ChartName = chartName; ;
                    ((SavedChartsModel)_model).SelectedSavedChart.ChartType = chartType;
                    ((SavedChartsModel)_model).SelectedSavedChart.OwnersUuid = chartUuid;
                    EnableRemoveButton(true);
                }
                else
                {
                    EnableRemoveButton(false);
                }

                System.Windows.Forms.DataGridViewSelectedRowCollection workspaceCollection = _dataGridViewWorkspaceNames.SelectedRows;
                if (workspaceCollection != null && workspaceCollection.Count != 0)
                {
                    // Cells are read in the workgroup grid's column order from
                    // InitializeComponent: name, then Id, then UUID.
                    int rowIndex = workspaceCollection[0].Index;
                    string workspaceName = _dataGridViewWorkspaceNames.Rows[rowIndex].Cells[0].Value.ToString();
                    int workspaceId = Convert.ToInt32(_dataGridViewWorkspaceNames.Rows[rowIndex].Cells[1].Value);
                    int workspaceUuid = Convert.ToInt32(_dataGridViewWorkspaceNames.Rows[rowIndex].Cells[2].Value);
                    ((SavedChartsModel)_model).SelectedSavedWorkspace.WorkspaceName = workspaceName;
                    ((SavedChartsModel)_model).SelectedSavedWorkspace.WorkspaceId = workspaceId;
                    ((SavedChartsModel)_model).SelectedSavedWorkspace.WorkspaceUuid = workspaceUuid;
                }
            }

            // Runs outside the lock and whether or not anything is selected, so the controller is
            // notified on every call.
            WizardController.OnModelChanged();
        }

        delegate void SetEnableButton(bool enable);
        private void EnableRemoveButton(bool enable)
        {
            // Invoke blocks until the UI thread runs this same method again, where InvokeRequired
            // is false. SetRow and SetError use the same pattern.
            if (_removeButton.InvokeRequired)
            {
                SetEnableButton d = new SetEnableButton(EnableRemoveButton);
                this.Invoke(d, new object[] { enable });
            }
            else
            {
                _removeButton.Enabled = enable;
            }
        }

        delegate void SetRowCallback(DataGridView dataGridView, Object[] cells);
        private void SetRow(DataGridView dataGridView, Object[] cells)
        {
            if (dataGridView.InvokeRequired)
            {
                SetRowCallback d = new SetRowCallback(SetRow);
                this.Invoke(d, new object[] { dataGridView, cells });
            }
            else
            {
                // Only the first row added to any grid hides the panel. The chart-list callback
                // always adds the "All Charts" row, so the panel is gone after the first chart
                // reply, even one that fails.
                if (_panelLoading.Visible)
                {
                    _panelLoading.Visible = false;
                }

                // The wait cursor is shown while a row is added, then the previous cursor is restored.
                Cursor previousCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
                // A grid with no columns would throw on Rows.Add, so such a row is dropped.
                if (dataGridView.ColumnCount != 0)
                {
                    // The row gets its cells before it is added: Mono's grid selects a new row (raising
                    // SelectionChanged) before it fills in the values given to Rows.Add.
                    DataGridViewRow row = new DataGridViewRow();
                    row.CreateCells(dataGridView, cells);
                    dataGridView.Rows.Add(row);
                }

                Cursor.Current = previousCursor;
            }

            // Runs on every call, and after Invoke also on the calling thread. The model is
            // therefore refreshed once per row added.
            SetBusinessModel();

        }

        delegate void ClearRowsCallback(DataGridView dataGridView);
        private void ClearRows(DataGridView dataGridView)
        {
            if (dataGridView.InvokeRequired)
            {
                ClearRowsCallback d = new ClearRowsCallback(ClearRows);
                this.Invoke(d, new object[] { dataGridView });
            }
            else
            {
                dataGridView.Rows.Clear();
            }

            
        }


        delegate void SetErrorCallback(string errorMessage);

        /// <summary>
        /// Marks the chart grid with the message and logs it. It is used by both callbacks when a
        /// reply cannot be read.
        /// </summary>
        private void SetError(string errorMessage)
        {
            if (_dataGridViewChartNames.InvokeRequired)
            {
                SetErrorCallback d = new SetErrorCallback(SetError);
                this.Invoke(d, new object[] { errorMessage });
            }
            else
            {
                _errorProvider.SetError(_dataGridViewChartNames, errorMessage);
                LOGGER.Warn("Error in GGateway Request/Response: " + errorMessage);
            }
            // The model is refreshed after an error too, so the remove button and the selection
            // reflect the now empty grid.
            SetBusinessModel();
        }

        /// <summary>
        /// Asks for the chart list with a null argument, meaning no workgroup tuple is sent.
        /// </summary>
        private void GetChartsListAsync()
        {
            GExcelServiceAdapter.BeginSendRequestAsync(GetChartsListAsyncCallback, new object(), null, GExcelRequestType.ChartListRequest);
        }
        /// <summary>
        /// Packs the workgroup id and uuid, both as strings, into a Tuple that becomes the request
        /// argument. The reply goes to the same callback as the first load.
        /// </summary>
        private void GetChartsListAsync(string workspaceId, string workspaceUuid)
        {
            Tuple<string, string> workspaceTuple = new Tuple<string, string>(workspaceId, workspaceUuid);

            GExcelServiceAdapter.BeginSendRequestAsync(GetChartsListAsyncCallback, new object(), workspaceTuple, GExcelRequestType.ChartListRequest);
        }

        private void GetChartsListSync(string workspaceId, string workspaceUuid)
        {
            Tuple<string, string> workspaceTuple = new Tuple<string, string>(workspaceId, workspaceUuid);
            GExcelServiceAdapter.SendRequest(GExcelRequestType.ChartListRequest, workspaceTuple);
        }

        private void GetChartWorkspacesListAsync()
        {
            GExcelServiceAdapter.BeginSendRequestAsync(GetChartWorkspacesListAsyncCallback, new object(), null, GExcelRequestType.ChartWorkspacesListRequest);
        }

        private void DeleteChartAsync(int chartId)
        {
            // Nothing is called back, so a failed delete is not reported and the chart is already
            // gone from the list.
            GExcelServiceAdapter.BeginSendRequestAsync(null, new object(), chartId, GExcelRequestType.ChartDeleteRequest);
        }

        private void GetChartsListAsyncCallback(IAsyncResult result)
        {

            // The adapter completes on a worker thread. The whole callback is marshalled back to
            // the UI thread first, because it reads and writes grids and _foldersCollection, which
            // are only touched from the UI thread.
            if (this.InvokeRequired)
            {
                ChartServiceCallbackDelegate d = new ChartServiceCallbackDelegate(GetChartsListAsyncCallback);
                object[] args = new object[] { result };
                this.Invoke(d, args);
            }
            else
            {

                // A one-element array reused for every folder row. Each row's cells take their
                // values from it when created, so later assignments do not change rows already
                // added.
                Object[] row = new Object[1];

                // The "All Charts" row is added once and before the response is read, so it is
                // always the first folder row and exists even when the request fails. Its list
                // begins empty and grows only through a response key of the same name.
                String folderName = "All Charts";
                if (!_foldersCollection.ContainsKey(folderName))
                {
                    _foldersCollection.Add(folderName, new List<ChartElement>());
                    row[0] = folderName;
                    SetRow(_dataGridViewFolderNames, row);
                }

                try
                {
                    // The reply maps each tag name to its charts. A service failure or a reply of
                    // another type throws here and is passed to SetError.
                    Dictionary<String, List<ChartElement>> retMessage = (Dictionary<String, List<ChartElement>>)GExcelServiceAdapter.EndSendRequestAsync(result);
                    foreach (KeyValuePair<String, List<ChartElement>> item in retMessage)
                    {
                        // The same tag can arrive again, for instance when a reload merges into a
                        // collection that was not cleared. An existing tag gets the new charts
                        // appended and no second folder row.
                        if (!_foldersCollection.ContainsKey(item.Key))
                        {
                            _foldersCollection.Add(item.Key, item.Value);
                            row[0] = item.Key;
                            SetRow(_dataGridViewFolderNames, row);
                        }
                        else
                        {
                            _foldersCollection[item.Key].AddRange(item.Value);
                        }
                    }

                    // Selecting row 0 normally picks "All Charts". RenderSelectedFolder is then
                    // called directly, since a selection that is already set may not raise
                    // SelectionChanged.
                    if (_dataGridViewFolderNames.RowCount != 0)
                    {
                        _dataGridViewFolderNames.Rows[0].Selected = true;
                    }

                    RenderSelectedFolder();

                }
                catch (Exception ex)
                {
                    SetError(ex.Message);
                }
            }

        }

        /// <summary>
        /// Runs on the UI thread for the same reason as the chart-list callback. It adds one row
        /// per new workgroup and then selects one without triggering a reload.
        /// </summary>
        private void GetChartWorkspacesListAsyncCallback(IAsyncResult result)
        {

            if (this.InvokeRequired)
            {
                ChartServiceCallbackDelegate d = new ChartServiceCallbackDelegate(GetChartWorkspacesListAsyncCallback);
                object[] args = new object[] { result };
                this.Invoke(d, args);
            }
            else
            {
                try
                {
                    // Each WorkspaceInfo supplies Name, Id and Uuid, added as a row in that column
                    // order to match the workgroup grid.
                    Dictionary<String, WorkspaceInfo> retMessage = (Dictionary<String, WorkspaceInfo>)GExcelServiceAdapter.EndSendRequestAsync(result);
                    int index = 0;
                    int initialSelectedRow = 0;
                    foreach (KeyValuePair<String, WorkspaceInfo> item in retMessage)
                    {
                        if (!_workspacesCollection.ContainsKey(item.Key))
                        {
                            _workspacesCollection.Add(item.Key, item.Value);
                            string workspaceName = item.Value.Name;
                            string workspaceId = item.Value.Id;
                            string workspaceUuid = item.Value.Uuid;
                            Object[] row = new Object[] { workspaceName, workspaceId, workspaceUuid };
                            SetRow(_dataGridViewWorkspaceNames, row);
                        }

                        index++;
                        int wsIdAsInteger = 0;
                        try
                        {
                            wsIdAsInteger = int.Parse(item.Value.Id);
                        }
#pragma warning disable
                        catch (Exception e)
                        {
                            LOGGER.Warn("Failed to convert workgroup Id received: " + item.Value.Id + " to a valid integer.");
                        }

                        // initialSelectedRow is only ever assigned zero here, so the first
                        // workgroup row is the one selected. An Id that fails to parse also leaves
                        // the value at zero.
                        if (wsIdAsInteger == 0)
                        {
                            initialSelectedRow = wsIdAsInteger;
                        }
                    }

                    if (_dataGridViewWorkspaceNames.RowCount != 0)
                    {
                        // Set just before the selection so the handler treats it as the initial
                        // paint and skips the reload. It is reset to false right after, so a
                        // handler that did not fire leaves no stale flag to eat the user's first
                        // click.
                        _workspacesListInitialPaint = true;
                        _dataGridViewWorkspaceNames.Rows[initialSelectedRow].Selected = true;
                    }

                    _workspacesListInitialPaint = false;
                    // Copies the selected workgroup into the model even when the selection raised
                    // no event.
                    SetBusinessModel();

                }
#pragma warning disable
                catch (Exception ex)
                {
                    SetError(ex.Message);
                }
            }

        }

        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }


        /// <summary>
        /// Asks for confirmation first. Answering No leaves the caches, the table and the service
        /// untouched.
        /// </summary>
        private void _removeButton_Click(object sender, EventArgs e)
        {
            if (ConfirmDeleteChart() == DialogResult.Yes)
            {
                DeleteGChart();

            }

        }

        public void DeleteGChart()
        {
            DeleteGChart(true);
        }

        /// <summary>
        /// The local removal comes first. The service request is sent only if a chart id came back,
        /// so with no selection nothing is sent.
        /// </summary>
        public void DeleteGChart(bool bDeleteFromListView)
        {
            int retId = RemoveSelectedItem(bDeleteFromListView);
            if (-1 != retId)
            {
                DeleteChartAsync(retId);
            }
            // Once the last row is gone, ChartId is set to -1 so a double-click cannot finish the
            // wizard with a chart that was just deleted.
            if(_dataTableChartNames.Rows.Count == 0)
            {
                Controller.SavedChartsModel.SelectedSavedChart.ChartId = -1;
                SetBusinessModel();
            }

        }
        /// <summary>
        /// Removes the selected chart from every tag's cached list and, if asked, from the table. It
        /// returns the chart id, or -1 when nothing is selected. Column 0 holds the tag key of the
        /// folder being shown.
        /// </summary>
        public int RemoveSelectedItem(bool bDeleteFromListView)
        {
            System.Windows.Forms.DataGridViewSelectedRowCollection collection = _dataGridViewChartNames.SelectedRows;
            if (collection != null && collection.Count != 0)
            {
                DataRow dataRow = ((DataRowView)collection[0].DataBoundItem).Row;
                string key = (string)dataRow[0];
                List<ChartElement> list = _foldersCollection[key];
                int chartId = Convert.ToInt32(dataRow[2]);
                // FindIndex returns -1 rather than null, so HasValue is always true. When the id
                // is not in the list, RemoveAt gets -1.
                int? index = list.FindIndex(p => p.ChartId == chartId);
                if (index.HasValue)
                {
                    list.RemoveAt(index.Value);
                }
                // Removing the id from every tag's list also drops the chart from "All Charts" and
                // any other tag holding it, so changing folders does not bring it back.
                foreach (List<ChartElement> folderList in _foldersCollection.Values)
                {
                    folderList.RemoveAll(p => p.ChartId == chartId);
                }
                // When the grid deletes the row itself (UserDeletingRow), the caller passes false
                // so the row is not removed twice.
                if (bDeleteFromListView)
                {
                    // Removing the DataRow removes the bound grid row. The chart grid then moves
                    // its selection and raises SelectionChanged.
                    _dataTableChartNames.Rows.Remove(dataRow);
                }
                return chartId;
            }
            return -1;
        }


        /// <summary>
        /// Rebuilds the chart table from the selected tag's cached list without sending a request,
        /// so changing folders is immediate.
        /// </summary>
        private void RenderSelectedFolder()
        {
            // Seven slots matching InitChartNameGrid's column order. DataRowCollection.Add copies
            // the values into a new row, so the array is reused for every chart.
            Object[] row = new Object[7];

            System.Windows.Forms.DataGridViewSelectedRowCollection collection = _dataGridViewFolderNames.SelectedRows;
            if (collection != null && collection.Count != 0)
            {
                // The table is cleared only when a folder is selected. With no folder selected it
                // keeps its rows.
                _dataTableChartNames.Rows.Clear();

                Int32 rowIndex = collection[0].Index;
                string key = (string)_dataGridViewFolderNames.Rows[rowIndex].Cells[0].Value;
                List<ChartElement> list = _foldersCollection[key];

                if (list != null)
                {
                    foreach (ChartElement ce in list)
                    {
                        row[0] = key;
                        row[1] = ce.Shortcut;
                        row[2] = ce.ChartId;
                        row[3] = ce.ChartName;

                        // DateAccessed is in Unix seconds; 0 means never viewed. 86400 gives
                        // 1970/01/02 00:00:00 UTC before conversion to local time.
                        if (0 != ce.DateAccessed)
                        {
                            // The origin has Kind Unspecified, which ToLocalTime treats as UTC.
                            DateTime origin = new DateTime(1970, 1, 1);
                            origin = origin.AddSeconds(ce.DateAccessed);
                            origin = origin.ToLocalTime();
                            row[4] = origin.ToString("yyyy/MM/dd HH:mm:ss");
                        }
                        else
                        {
                            // Charts with no access time show this text in the string-typed column
                            // instead of a date.
                            row[4] = " N.A.";
                        }

                        row[5] = ce.ChartType;
                        row[6] = ce.ChartUuid;
                        _dataTableChartNames.Rows.Add(row);
                    }
                }
            }

            // Sorted by the shortcut column, column 1, ascending.
            _dataGridViewChartNames.Sort(_dataGridViewChartNames.Columns[1], ListSortDirection.Ascending);

            // An empty folder sets ChartId to -1, which the double-click handler checks before
            // completing.
            if (_dataTableChartNames.Rows.Count == 0)
            {
                Controller.SavedChartsModel.SelectedSavedChart.ChartId = -1;
            }
            // Copies into the model whichever chart row is left selected after the rebuild and
            // sort.
            SetBusinessModel();
        }

        /// <summary>
        /// On a workgroup switch the folders dictionary, the folder grid and the chart table are
        /// cleared first. The async callback then rebuilds them from nothing, including a fresh
        /// "All Charts" row, instead of merging with the old workgroup.
        /// </summary>
        private void RenderSelectedWorkspaceCharts(string workspaceId, string workspaceUuid)
        {
            _foldersCollection.Clear();
            _dataGridViewFolderNames.Rows.Clear();
            _dataTableChartNames.Rows.Clear();

            GetChartsListAsync(workspaceId, workspaceUuid);
        }


        /// <summary>
        /// Any change of chart row, including one caused by a rebuild, sort or delete, refreshes
        /// the model and the remove button.
        /// </summary>
        private void _dataGridViewChartNames_SelectionChanged(object sender, EventArgs e)
        {
            SetBusinessModel();
        }

        private void _dataGridViewChartNames_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                // Any exception, including a failed cast if the arguments are not MouseEventArgs
                // or a failure in Finished or CompleteTask, ends the handler silently.
                MouseEventArgs me = (MouseEventArgs)e;

                // Clicks with Y of 21 or less are taken as the header row, so double-clicking a
                // column header neither opens a chart nor finishes the wizard.
                if (me.Y > 21 && Controller.SavedChartsModel.SelectedSavedChart.ChartId != -1)
                {
                    // Runs again so the model holds the double-clicked row before the controller
                    // finishes and completes the task.
                    SetBusinessModel();
                    Controller.Finished();
                    WizardController.CompleteTask();
                }
            }
            catch
            {

            }
        }

        private void _dataGridViewFolderNames_SelectionChanged(object sender, EventArgs e)
        {
            // Switching tags only re-renders from the cache. It does not ask the service again.
            RenderSelectedFolder();
        }

        /// <summary>
        /// Raised when the user deletes a row with the keyboard. Passing false leaves the DataTable
        /// row for the grid to remove once the event is not cancelled, and No cancels the grid's
        /// removal.
        /// </summary>
        private void _dataGridViewChartNames_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            if (ConfirmDeleteChart() == DialogResult.Yes)
            {
                DeleteGChart(false);
            }
            else
            {
                e.Cancel = true;
            }
        }

        private DialogResult ConfirmDeleteChart()
        {
            // Shown without an owner window. Only a Yes result lets either delete path go ahead.
            return MessageBox.Show("This will delete your chart from G. Do you want to proceed?",
                           "Confirm Delete of G Chart",
                           MessageBoxButtons.YesNo);
        }

        private void _dataGridViewWorkspaceNames_SelectionChanged(object sender, EventArgs e)
        {
            string workspaceId = string.Empty;
            string workspaceUuid = string.Empty;

            // Selecting a row from code raises SelectionChanged. This flag swallows that one event
            // so the initial selection does not clear the folders and fire a second chart-list
            // request on top of the one GetBusinessModel already sent.
            if (_workspacesListInitialPaint)
            {
                _workspacesListInitialPaint = false;
                return;
            }

            try
            {
                // With no row selected, SelectedRows[0] throws ArgumentOutOfRangeException, which
                // is logged below and leaves the folders and charts as they were.
                workspaceId = _dataGridViewWorkspaceNames.SelectedRows[0].Cells[1].Value.ToString();
                workspaceUuid = _dataGridViewWorkspaceNames.SelectedRows[0].Cells[2].Value.ToString();
                RenderSelectedWorkspaceCharts(workspaceId, workspaceUuid);
            }
            catch (ArgumentOutOfRangeException aorex)
            {
                LOGGER.Warn("Exception was caught in _dataGridViewWorkspaceNames_SelectionChanged(): ", aorex.Message);
            }
            catch
            {
                LOGGER.Warn("Exception was caught in _dataGridViewWorkspaceNames_SelectionChanged().");
            }
        }

        private void _dataGridViewWorkspaceNames_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }

        private void _dataGridViewFolderNames_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }
        /// <summary>
        /// Builds the seven table columns in the fixed order that other methods index, then binds
        /// the grid and hides the columns the user does not need.
        /// </summary>
        private void InitChartNameGrid()
        {
            DataColumn column0 = new DataColumn("folderNameColumn", typeof(String));
            column0.Caption = "Folder Name";
            _dataTableChartNames.Columns.Add(column0);

            // Typed Int32, so sorting column 1 puts 9 before 10 rather than ordering by text. The
            // filter converts it to text before matching.
            DataColumn column1 = new DataColumn("shortcutColumn", typeof(Int32));
            column1.Caption = "Shortcut";
            _dataTableChartNames.Columns.Add(column1);

            DataColumn column2 = new DataColumn("chartIdColumn", typeof(Int32));
            column2.Caption = "Id";
            _dataTableChartNames.Columns.Add(column2);

            DataColumn column3 = new DataColumn("chartNameColumn", typeof(String));
            column3.Caption = "Chart Name";
            _dataTableChartNames.Columns.Add(column3);


            // Stored as formatted text. The yyyy/MM/dd HH:mm:ss field order makes text order
            // follow time order for real dates.
            DataColumn column4 = new DataColumn("dateAccessedColumn", typeof(string));
            column4.Caption = "Last Viewed";
            _dataTableChartNames.Columns.Add(column4);


            DataColumn column5 = new DataColumn("chartTypeColumn", typeof(string));
            column5.Caption = "Type";
            _dataTableChartNames.Columns.Add(column5);

            DataColumn column6 = new DataColumn("chartUUIDColumn", typeof(Int32));
            column6.Caption = "ChartUUID";
            _dataTableChartNames.Columns.Add(column6);

            // The grid makes its columns from the table's when bound, so it is bound once they all exist
            // (and once it has its window, which Mono's grid rebinds to, remaking the columns).
            IntPtr gridWindow = _dataGridViewChartNames.Handle;
            _dataGridViewChartNames.DataSource = _dataTableChartNames;
            // Hides the folder, id and uuid columns. The user sees shortcut, chart name, last
            // viewed and type, and the chart name column fills the spare width.
            _dataGridViewChartNames.Columns[0].Visible = false;
            _dataGridViewChartNames.Columns[2].Visible = false;
            _dataGridViewChartNames.Columns[3].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _dataGridViewChartNames.Columns[4].Width = 140;
            _dataGridViewChartNames.Columns[5].Width = 50;
            _dataGridViewChartNames.Columns[6].Visible = false;


            foreach (DataGridViewColumn col in _dataGridViewChartNames.Columns)
            {
                col.HeaderText = _dataTableChartNames.Columns[col.HeaderText].Caption;
                col.ReadOnly = true;
            }

        }

        private void _textBoxFilter_TextChanged(object sender, EventArgs e)
        {
            string rowFilter = "";
            if (!string.IsNullOrEmpty(_textBoxFilter.Text))
            {
                // The filter matches chart numbers by prefix: the int column is converted to text
                // so LIKE applies, and the trailing * is the wildcard. Typing "12" keeps shortcuts
                // 12, 120 and 1234 but not 312. An empty box clears RowFilter so every row shows
                // again.
                rowFilter = string.Format("Convert(shortcutColumn, System.String) LIKE '{0}*'", EscapeFilterValue(_textBoxFilter.Text));
            }
            // The grid bound to the table shows its DefaultView, so setting RowFilter narrows the
            // visible chart rows at once without touching the cached lists.
            _dataTableChartNames.DefaultView.RowFilter = rowFilter;
        }

        /// <summary>
        /// Makes user text literal inside a DataView LIKE pattern. Wildcard and bracket characters
        /// are wrapped in brackets, so "5*" becomes "5[*]", and a single quote is doubled so it
        /// cannot close the quoted pattern early.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            // Builds the escaped copy one character at a time. For example, "1'2" becomes "1''2"
            // and "]" becomes "[]]".
            StringBuilder escaped = new StringBuilder();
            foreach (char c in value)
            {
                if (c == '*' || c == '%' || c == '[' || c == ']')
                {
                    escaped.Append('[').Append(c).Append(']');
                }
                else if (c == '\'')
                {
                    escaped.Append("''");
                }
                else
                {
                    escaped.Append(c);
                }
            }
            return escaped.ToString();
        }

        /// <summary>
        /// Disposes the designer container when disposing is true, then lets the base class release
        /// the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates, places and wires the child controls. The chart grid gets no columns here,
        /// because InitChartNameGrid binds them. All three grids use single, full-row selection, so
        /// SelectedRows holds at most one row, which the code reads as index 0.
        /// </summary>
        private void InitializeComponent()
        {
            this._removeButton = new System.Windows.Forms.Button();
            this._dataGridViewChartNames = new System.Windows.Forms.DataGridView();
            this._dataGridViewFolderNames = new System.Windows.Forms.DataGridView();
            this.FolderName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._panelLoading = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._dataGridViewWorkspaceNames = new System.Windows.Forms.DataGridView();
            this.WorkspaceNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.WorkspaceIdColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.WorkspaceUUIDColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._errorProvider = new WizardControls.WizardErrorProvider();
            this._labelFilter = new System.Windows.Forms.Label();
            this._textBoxFilter = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this._dataGridViewChartNames)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._dataGridViewFolderNames)).BeginInit();
            this._panelLoading.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._dataGridViewWorkspaceNames)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // _removeButton
            // 
            this._removeButton.Enabled = false;
            this._removeButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._removeButton.Location = new System.Drawing.Point(172, 396);
            this._removeButton.Name = "_removeButton";
            this._removeButton.Size = new System.Drawing.Size(72, 23);
            this._removeButton.TabIndex = 5;
            this._removeButton.Text = "&Remove";
            this._removeButton.Visible = false;
            this._removeButton.Click += new System.EventHandler(this._removeButton_Click);
            // 
            // _dataGridViewChartNames
            // 
            this._dataGridViewChartNames.AllowUserToAddRows = false;
            this._dataGridViewChartNames.AllowUserToResizeColumns = false;
            this._dataGridViewChartNames.AllowUserToResizeRows = false;
            this._dataGridViewChartNames.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._dataGridViewChartNames.Location = new System.Drawing.Point(172, 51);
            this._dataGridViewChartNames.MultiSelect = false;
            this._dataGridViewChartNames.Name = "_dataGridViewChartNames";
            this._dataGridViewChartNames.ReadOnly = true;
            this._dataGridViewChartNames.RowHeadersVisible = false;
            this._dataGridViewChartNames.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this._dataGridViewChartNames.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._dataGridViewChartNames.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._dataGridViewChartNames.Size = new System.Drawing.Size(480, 330);
            this._dataGridViewChartNames.TabIndex = 6;
            this._dataGridViewChartNames.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            this._dataGridViewChartNames.SelectionChanged += new System.EventHandler(this._dataGridViewChartNames_SelectionChanged);
            this._dataGridViewChartNames.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this._dataGridViewChartNames_UserDeletingRow);
            this._dataGridViewChartNames.DoubleClick += new System.EventHandler(this._dataGridViewChartNames_DoubleClick);
            // 
            // _dataGridViewFolderNames
            // 
            this._dataGridViewFolderNames.AllowUserToAddRows = false;
            this._dataGridViewFolderNames.AllowUserToDeleteRows = false;
            this._dataGridViewFolderNames.AllowUserToResizeColumns = false;
            this._dataGridViewFolderNames.AllowUserToResizeRows = false;
            this._dataGridViewFolderNames.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._dataGridViewFolderNames.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.FolderName});
            this._dataGridViewFolderNames.Location = new System.Drawing.Point(15, 193);
            this._dataGridViewFolderNames.MultiSelect = false;
            this._dataGridViewFolderNames.Name = "_dataGridViewFolderNames";
            this._dataGridViewFolderNames.ReadOnly = true;
            this._dataGridViewFolderNames.RowHeadersVisible = false;
            this._dataGridViewFolderNames.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this._dataGridViewFolderNames.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._dataGridViewFolderNames.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._dataGridViewFolderNames.Size = new System.Drawing.Size(156, 188);
            this._dataGridViewFolderNames.TabIndex = 7;
            this._dataGridViewFolderNames.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this._dataGridViewFolderNames_CellContentClick);
            this._dataGridViewFolderNames.SelectionChanged += new System.EventHandler(this._dataGridViewFolderNames_SelectionChanged);
            // 
            // FolderName
            // 
            this.FolderName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.FolderName.HeaderText = "Tags";
            this.FolderName.Name = "FolderName";
            this.FolderName.ReadOnly = true;
            // 
            // _panelLoading
            // 
            this._panelLoading.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._panelLoading.Controls.Add(this.label1);
            this._panelLoading.Location = new System.Drawing.Point(193, 134);
            this._panelLoading.Name = "_panelLoading";
            this._panelLoading.Size = new System.Drawing.Size(284, 115);
            this._panelLoading.TabIndex = 8;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Calibri", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(93, 40);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(97, 26);
            this.label1.TabIndex = 0;
            this.label1.Text = "Loading...";
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.HeaderText = "Chart Id";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.Visible = false;
            this.dataGridViewTextBoxColumn1.Width = 175;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.HeaderText = "Chart Name";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.Width = 375;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn3.HeaderText = "Folder Name";
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn4
            // 
            this.dataGridViewTextBoxColumn4.HeaderText = "Accessed";
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            this.dataGridViewTextBoxColumn4.ReadOnly = true;
            this.dataGridViewTextBoxColumn4.Width = 77;
            // 
            // dataGridViewTextBoxColumn5
            // 
            this.dataGridViewTextBoxColumn5.HeaderText = "Chart Type";
            this.dataGridViewTextBoxColumn5.Name = "dataGridViewTextBoxColumn5";
            this.dataGridViewTextBoxColumn5.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn6
            // 
            this.dataGridViewTextBoxColumn6.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn6.HeaderText = "Tags";
            this.dataGridViewTextBoxColumn6.Name = "dataGridViewTextBoxColumn6";
            this.dataGridViewTextBoxColumn6.ReadOnly = true;
            // 
            // _dataGridViewWorkspaceNames
            // 
            this._dataGridViewWorkspaceNames.AllowUserToAddRows = false;
            this._dataGridViewWorkspaceNames.AllowUserToDeleteRows = false;
            this._dataGridViewWorkspaceNames.AllowUserToResizeColumns = false;
            this._dataGridViewWorkspaceNames.AllowUserToResizeRows = false;
            this._dataGridViewWorkspaceNames.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._dataGridViewWorkspaceNames.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.WorkspaceNameColumn,
            this.WorkspaceIdColumn,
            this.WorkspaceUUIDColumn});
            this._dataGridViewWorkspaceNames.Location = new System.Drawing.Point(15, 17);
            this._dataGridViewWorkspaceNames.MultiSelect = false;
            this._dataGridViewWorkspaceNames.Name = "_dataGridViewWorkspaceNames";
            this._dataGridViewWorkspaceNames.ReadOnly = true;
            this._dataGridViewWorkspaceNames.RowHeadersVisible = false;
            this._dataGridViewWorkspaceNames.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this._dataGridViewWorkspaceNames.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._dataGridViewWorkspaceNames.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._dataGridViewWorkspaceNames.Size = new System.Drawing.Size(156, 177);
            this._dataGridViewWorkspaceNames.TabIndex = 9;
            this._dataGridViewWorkspaceNames.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this._dataGridViewWorkspaceNames_CellContentClick);
            this._dataGridViewWorkspaceNames.SelectionChanged += new System.EventHandler(this._dataGridViewWorkspaceNames_SelectionChanged);
            // 
            // WorkspaceNameColumn
            // 
            this.WorkspaceNameColumn.HeaderText = "Workgroups";
            this.WorkspaceNameColumn.Name = "WorkspaceNameColumn";
            this.WorkspaceNameColumn.ReadOnly = true;
            this.WorkspaceNameColumn.Width = 153;
            // 
            // WorkspaceIdColumn
            // 
            this.WorkspaceIdColumn.HeaderText = "Id";
            this.WorkspaceIdColumn.Name = "WorkspaceIdColumn";
            this.WorkspaceIdColumn.ReadOnly = true;
            this.WorkspaceIdColumn.Visible = false;
            // 
            // WorkspaceUUIDColumn
            // 
            this.WorkspaceUUIDColumn.HeaderText = "UUID";
            this.WorkspaceUUIDColumn.Name = "WorkspaceUUIDColumn";
            this.WorkspaceUUIDColumn.ReadOnly = true;
            this.WorkspaceUUIDColumn.Visible = false;
            // 
            // _errorProvider
            // 
            this._errorProvider.ContainerControl = this;
            // 
            // _labelFilter
            // 
            this._labelFilter.AutoSize = true;
            this._labelFilter.Location = new System.Drawing.Point(177, 25);
            this._labelFilter.Name = "_labelFilter";
            this._labelFilter.Size = new System.Drawing.Size(127, 13);
            this._labelFilter.TabIndex = 11;
            this._labelFilter.Text = "Search By Chart Number:";
            // 
            // _textBoxFilter
            // 
            this._textBoxFilter.Location = new System.Drawing.Point(310, 22);
            this._textBoxFilter.Name = "_textBoxFilter";
            this._textBoxFilter.Size = new System.Drawing.Size(100, 20);
            this._textBoxFilter.TabIndex = 12;
            this._textBoxFilter.TextChanged += new System.EventHandler(this._textBoxFilter_TextChanged);
            // 
            // ChartWizardSavedAndTemplatesControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this._textBoxFilter);
            this.Controls.Add(this._labelFilter);
            this.Controls.Add(this._dataGridViewWorkspaceNames);
            this.Controls.Add(this._panelLoading);
            this.Controls.Add(this._dataGridViewFolderNames);
            this.Controls.Add(this._dataGridViewChartNames);
            this.Controls.Add(this._removeButton);
            this.Name = "ChartWizardSavedAndTemplatesControl";
            this.Size = new System.Drawing.Size(672, 432);
            ((System.ComponentModel.ISupportInitialize)(this._dataGridViewChartNames)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._dataGridViewFolderNames)).EndInit();
            this._panelLoading.ResumeLayout(false);
            this._panelLoading.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._dataGridViewWorkspaceNames)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
