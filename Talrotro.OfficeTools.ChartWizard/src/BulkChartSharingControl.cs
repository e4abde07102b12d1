/*
 * Lists the user's shared charts by folder and sends a share request for the charts the user
 * ticks. The constructor starts an asynchronous chart list request. Its callback runs on the UI
 * thread: it fills the folder grid, keeps every chart once by id in _chartCollection and shows the
 * first folder. Selecting a folder redraws the chart grid from that map, so a chart's tick is the
 * same in every folder. Ticks update both the map and the Subject text. Send collects all ticked
 * ids from the map. Grid helpers marshal onto the UI thread through Invoke, which needs the window
 * handle the constructor creates.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using NLog;
using Talrotro.OfficeTools.CLRHost;
using Talrotro.OfficeTools.ChartWizard.Services;
using System.Runtime.InteropServices;
using Talrotro.Util;

namespace Talrotro.OfficeTools.ChartWizard
{
    public partial class BulkChartSharingControl : Talrotro.OfficeTools.CLRHost.ToolBase, IAsyncInvokeReturn
    {
        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();
        [DllImport("user32.dll")]
        private static extern IntPtr LoadCursor(IntPtr hInstance, int lpCursorName);
        [DllImport("user32.dll")]
        private static extern IntPtr SetCursor(IntPtr hCursor);

        private const int IDC_WAIT = 32514;
        private const int OCR_NORMAL = 32512;

        /// <summary>
        /// Shared by GetBusinessModel and SetBusinessModel so that starting the request and reading
        /// the selected chart row never overlap.
        /// </summary>
        private object _modelLock = new object();
        /// <summary>
        /// Folder name to its charts as the reply listed them. "All Charts" is added first with an
        /// empty list and only gains charts if the reply has a key of that name.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, List<SharedChartElement>> _foldersCollection;
        private string _currentFolder = string.Empty;
        /// <summary>
        /// One element per chart id, taken from the first folder the id appeared in. It holds the
        /// tick state that rendering and Send read.
        /// </summary>
        private Dictionary<int, SharedChartElement> _chartCollection = null;
        private readonly string _helpKeyword;
        private delegate void SetRowCallback(System.Windows.Forms.DataGridView dataGridView, object[] cells);
        private delegate void SetErrorCallback(string errorMessage);
        private delegate void SetEnableButton(bool enable);
        private delegate void ClearRowsCallback(System.Windows.Forms.DataGridView dataGridView);
        /// <summary>
        /// Names of ticked charts in tick order, without duplicates, joined with commas into the
        /// Subject box.
        /// </summary>
        List<string> bulkSharingSubject;
        public BulkChartSharingControl()
        {
            InitializeComponent();
            this.IsModalTool = true;
            _foldersCollection = new System.Collections.Generic.Dictionary<string, List<SharedChartElement>>();
            _chartCollection = new Dictionary<int, SharedChartElement>();
            bulkSharingSubject = new List<string>();
            _helpKeyword = _helpProvider.GetHelpKeyword(this);
            // The chart list request starts while the dialog is built, so rows may arrive before
            // or after it is shown; the handle is created first so replies can be marshalled.
            if (!this.IsHandleCreated)
            {
                this.CreateHandle();
            }
            // Runs after InitializeComponent and the collections are set up, because the reply
            // callback fills those grids and dictionaries.
            GetBusinessModel();
        }

        public void AsyncInvokeActionReturned(string[] parameters)
        {
        }

        public override void ActivateModal()
        {
            base.ActivateModal();
        }

        private void BulkChartSharingControl_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Uses the keyword read from the help provider in the constructor.
            BofaddinImports.OFCUI_ShowHelp(_helpKeyword);
            // Cancelling stops the form's own help handling, so only the help opened above
            // appears.
            e.Cancel = true; 
        }


        private void _btnSend_Click(object sender, EventArgs e)
        {
            // The ticked charts go to the words of To; a failed share is shown like a failed list.
            List<int> chartIds = new List<int>();
            // Reads the tick state from the id map, not from the grid, so charts ticked in a
            // folder that is no longer shown are still sent.
            foreach (SharedChartElement chart in _chartCollection.Values)
            {
                if (chart.IsCheckedForShared)
                    chartIds.Add(chart.ChartId);
            }
            // Any mix of spaces, commas, semicolons and line breaks separates names, and empty
            // pieces are dropped; "ann, bob;;cy" gives ann, bob and cy.
            string[] recipients = _tbxTo.Text.Split(new[] { ' ', ',', ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                GExcelServiceAdapter.SendRequest(GExcelRequestType.ChartShareRequest, Tuple.Create(chartIds, recipients));
                // Setting DialogResult closes the modal dialog. It is reached only if SendRequest
                // did not throw.
                this.DialogResult = DialogResult.OK;
            }
            catch (ApplicationException ex)
            {
                // Only ApplicationException is shown on the chart grid; any other exception leaves
                // this handler.
                this.SetError(ex.Message);
            }
        }
        
      


        private void BulkChartSharingControl_Load(object sender, EventArgs e)
        {

        }
        
        private void GetBusinessModel()
        {
            lock (_modelLock)
            {
                GetChartsListAsync();
            }
        }

        private void SetBusinessModel()
        {
            lock (_modelLock)
            {
                if (_dataGridViewChartNames.SelectedRows != null && _dataGridViewChartNames.SelectedRows.Count > 0)
                {
                    // Cell positions follow the grid's column order: 0 is the hidden folder name,
                    // 1 the id, 2 the name and 3 the share tick.
                    int index = _dataGridViewChartNames.SelectedRows[0].Index;
                    int idValue = Convert.ToInt32(_dataGridViewChartNames.Rows[index].Cells[1].Value);
                    string chartName = _dataGridViewChartNames.Rows[index].Cells[2].Value.ToString();
                    string chartRef = _dataGridViewChartNames.Rows[index].Cells[3].Value.ToString();
                    
                }
            }
        }

        private void SetRow(DataGridView dataGridView, object[] cells)
        {
            // On a worker thread the call is re-run through Invoke, which waits until the UI
            // thread has added the row.
            if (dataGridView.InvokeRequired)
            {
                SetRowCallback d = new SetRowCallback(SetRow);
                Invoke(d, new object[] { dataGridView, cells });
            }
            else
            {
                if(this._panelLoading.Visible)
                {
                    // The loading panel is hidden by the first row that reaches either grid.
                    _panelLoading.Visible = false;
                }
                Cursor previousCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
                // The row gets its cells before it is added: Mono's grid selects a new row (raising
                // SelectionChanged) before it fills in the values given to Rows.Add.
                DataGridViewRow row = new DataGridViewRow();
                row.CreateCells(dataGridView, cells);
                dataGridView.Rows.Add(row);
                Cursor.Current = previousCursor;

            }
            // Runs on both paths, so a marshalled call reaches it twice: once inside the UI-thread
            // call and once after Invoke returns.
            SetBusinessModel();

        }
        private void ClearRows(DataGridView dataGridView)
        {
            if (dataGridView.InvokeRequired)
            {
                ClearRowsCallback d = new ClearRowsCallback(ClearRows);
                Invoke(d, new object[] { dataGridView });

            }
            else
            {
                dataGridView.Rows.Clear();
            }
        }

        private void SetError(string errorMessage)
        {
            if (_dataGridViewChartNames.InvokeRequired)
            {
                SetErrorCallback d = new SetErrorCallback(this.SetError);
                Invoke(d, new object[] { errorMessage });
            }
            else
            {
                // The error icon sits beside the chart grid whether the list request or the share
                // request failed.
                _errorProvider.SetError(_dataGridViewChartNames, errorMessage);
                LOGGER.Warn("Error in GGateway Request/Response: " + errorMessage);
            }
            SetBusinessModel();
        }

        

        
        private void GetChartsListAsync()
        {
            // Replies come back on GetChartsListAsyncCallback.
            GExcelServiceAdapter.BeginSendRequestAsync(new AsyncCallback(GetChartsListAsyncCallback), new object(), null, GExcelRequestType.ChartListRequest);
        }

        private void GetChartsListAsyncCallback(IAsyncResult result)
        {
            // Invoke is synchronous, so the marshalled copy does all the work; the return stops
            // this worker-thread call from repeating it.
            if (this.InvokeRequired)
            {
                ChartServiceCallbackDelegate cb = new ChartServiceCallbackDelegate(GetChartsListAsyncCallback);
                object[] args = { result };
                this.Invoke(cb, args);
                return;
            }
            object[] cells = new object[1];
            string folderKey = "All Charts";
            // The check keeps "All Charts" to one row if this callback runs more than once.
            if (!_foldersCollection.ContainsKey(folderKey))
            {
                _foldersCollection.Add(folderKey, new List<SharedChartElement>());
                cells[0] = folderKey;
                SetRow(_dataGridViewFolderNames, cells);
            }
        try
            {
                // A reply of another type throws InvalidCastException. That exception, and any
                // failure of the request itself, goes to the catch below and is shown through
                // SetError.
                Dictionary<string, List<ChartElement>> items = (Dictionary<string, List<ChartElement>>)GExcelServiceAdapter.EndSendRequestAsync(result);
                foreach (KeyValuePair<string, List<ChartElement>> kv in items)
                {
                    List<SharedChartElement> list = ConvertToSharedCharts(kv.Value);
                    if (!_foldersCollection.ContainsKey(kv.Key))
                    {
                        _foldersCollection.Add(kv.Key, list);
                        cells[0] = kv.Key;
                        SetRow(_dataGridViewFolderNames, cells);
                    }
                    else
                    {
                        // A folder already known, such as "All Charts", gets the new charts
                        // appended instead of a second grid row.
                        _foldersCollection[kv.Key].AddRange(list);
                    }
                    foreach (SharedChartElement chart in list)
                    {
                        // If an id appears in several folders, the element from the first folder
                        // stays in the map. Later folders keep their own objects, but those are
                        // only used to look up the id.
                        if (!_chartCollection.ContainsKey(chart.ChartId))
                        {
                            _chartCollection[chart.ChartId] = chart;
                        }
                    }
                }
                
                // Row 0 is "All Charts", which is always added before any folder from the reply,
                // so the dialog opens on it.
                _dataGridViewFolderNames.Rows[0].Selected = true;
                RenderSelectedFolder();
            }
            catch (Exception ex)
            {
                this.SetError(ex.Message);
            }
        }

        private List<SharedChartElement> ConvertToSharedCharts(List<ChartElement> list)
        {
            List<SharedChartElement> returnList = new List<SharedChartElement>();
            foreach(var item in  list)
            {
                // Only the id and name are copied into each new shared element.
                returnList.Add(new SharedChartElement(item.ChartId, item.ChartName));
            }
            return returnList;
        }

        private void RenderSelectedFolder()
        {
            object[] cells = new object[4];
            if(_dataGridViewFolderNames.SelectedRows != null && _dataGridViewFolderNames.SelectedRows.Count > 0)
            {
                // The chart grid is rebuilt for each selection. Clearing first stops charts from
                // piling up when the user switches folders.
                this.ClearRows(_dataGridViewChartNames);
                int index = _dataGridViewFolderNames.SelectedRows[0].Index;
                this._currentFolder = (String)_dataGridViewFolderNames.Rows[index].Cells[0].Value;
                List<SharedChartElement> list = _foldersCollection[this._currentFolder];
                if (list != null)
                {
                    foreach (SharedChartElement chart in list)
                    {
                        cells[0] = this._currentFolder;
                        // Values come from the id map rather than the folder's own element, so
                        // ticks carry across folders. If chart 7 is ticked under one folder, it
                        // shows ticked under every other folder that lists it.
                        cells[1] = _chartCollection[chart.ChartId].ChartId;
                        cells[2] = _chartCollection[chart.ChartId].ChartName;
                        cells[3] = _chartCollection[chart.ChartId].IsCheckedForShared;
                        SetRow(_dataGridViewChartNames, cells);
                    }
                }
            }
            if (this._dataGridViewChartNames.Rows.Count == 0)
            {
                // With no chart rows there is no selection, so SetBusinessModel only takes and
                // releases the lock.
                this.SetBusinessModel() ;
            }
        }

        private void _dataGridViewChartNames_SelectionChanged(object sender, EventArgs e)
        {
            SetBusinessModel();
        }

        private void _dataGridViewFolderNames_SelectionChanged(object sender, EventArgs e)
        {
            RenderSelectedFolder();
        }

        private DialogResult ConfirmDeleteChart()
        {
            // Returns the user's Yes or No; the caller decides what to do with it.
            return MessageBox.Show("This will delete your chart from G. Do you want to proceed?", "Confirm Delete of G Chart", MessageBoxButtons.YesNo);
        }

        private void _dataGridViewChartNames_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only the share tick column, index 3, is handled.
            if (e.ColumnIndex != 3)
            {
                return;
            }
            var checkCell = (DataGridViewCheckBoxCell)_dataGridViewChartNames.Rows[_dataGridViewChartNames.CurrentRow.Index].Cells[3];
            int chartIdValue = (int)_dataGridViewChartNames.Rows[_dataGridViewChartNames.CurrentRow.Index].Cells[1].Value;
            string chartNameValue = (string)_dataGridViewChartNames.Rows[_dataGridViewChartNames.CurrentRow.Index].Cells[2].Value;

            // A cell that was never set counts as unticked, so its first click ticks it.
            if (checkCell.Value == null)
            {
                checkCell.Value = false;
            }
            
            // The column is read-only, so the grid does not toggle the tick itself; this switch
            // flips it and updates the id map and subject list together.
            switch (checkCell.Value.ToString())
            {
                case "True":
                    checkCell.Value = false;
                    _chartCollection[chartIdValue].IsCheckedForShared = false;
                    if (bulkSharingSubject.Contains(chartNameValue))
                        bulkSharingSubject.Remove(chartNameValue);
                    break;

                case "False":
                    checkCell.Value = true;
                    _chartCollection[chartIdValue].IsCheckedForShared = true;
                    if (!bulkSharingSubject.Contains(chartNameValue))
                    {
                        bulkSharingSubject.Add(chartNameValue);
                    }
                    break;

                default:
                    break;
            }
            // Replaces any typed subject. Ticking "Oil" then "Gold" gives "Oil,Gold", and then
            // unticking "Oil" gives "Gold".
            _tbbxSubject.Text= String.Join(",", bulkSharingSubject.ToArray());
            _dataGridViewChartNames.EndEdit(); 
        }

        private void _dataGridViewChartNames_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (_dataGridViewChartNames.IsCurrentCellDirty)
            {
                // Commits a check box change at once instead of waiting for the current cell to
                // lose focus.
                _dataGridViewChartNames.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }      
    }
}
