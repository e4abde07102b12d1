namespace Talrotro.OfficeTools.ChartWizard
{
    partial class BulkChartSharingControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._panelLoading = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this._dataGridViewFolderNames = new System.Windows.Forms.DataGridView();
            this.FolderName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._dataGridViewChartNames = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.chartIdColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.chartNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Share = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.panel1 = new System.Windows.Forms.Panel();
            this._btnClose = new System.Windows.Forms.Button();
            this._btnSend = new System.Windows.Forms.Button();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this._ckbSharedWith = new System.Windows.Forms.CheckBox();
            this._ckbSharedSecurity = new System.Windows.Forms.CheckBox();
            this._ckbAllowEdit = new System.Windows.Forms.CheckBox();
            this._ckbAllowCopy = new System.Windows.Forms.CheckBox();
            this._tbbxSubject = new System.Windows.Forms.TextBox();
            this._tbxTo = new System.Windows.Forms.TextBox();
            this._lblSubject = new System.Windows.Forms.Label();
            this._lblMessage = new System.Windows.Forms.Label();
            this._lblTo = new System.Windows.Forms.Label();
            this._helpProvider = new System.Windows.Forms.HelpProvider();
            this._errorProvider = new WizardControls.WizardErrorProvider();
            this._panelLoading.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._dataGridViewFolderNames)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._dataGridViewChartNames)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // _panelLoading
            // 
            this._panelLoading.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._panelLoading.Controls.Add(this.label1);
            this._panelLoading.Location = new System.Drawing.Point(196, 59);
            this._panelLoading.Name = "_panelLoading";
            this._panelLoading.Size = new System.Drawing.Size(284, 87);
            this._panelLoading.TabIndex = 12;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Calibri", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(97, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(97, 26);
            this.label1.TabIndex = 0;
            this.label1.Text = "Loading...";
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
            this._dataGridViewFolderNames.Location = new System.Drawing.Point(18, 6);
            this._dataGridViewFolderNames.MultiSelect = false;
            this._dataGridViewFolderNames.Name = "_dataGridViewFolderNames";
            this._dataGridViewFolderNames.ReadOnly = true;
            this._dataGridViewFolderNames.RowHeadersVisible = false;
            this._dataGridViewFolderNames.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this._dataGridViewFolderNames.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._dataGridViewFolderNames.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._dataGridViewFolderNames.Size = new System.Drawing.Size(156, 154);
            this._dataGridViewFolderNames.TabIndex = 11;
            this._dataGridViewFolderNames.SelectionChanged += new System.EventHandler(this._dataGridViewFolderNames_SelectionChanged);
            // 
            // FolderName
            // 
            this.FolderName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.FolderName.HeaderText = "Tags";
            this.FolderName.Name = "FolderName";
            this.FolderName.ReadOnly = true;
            // 
            // _dataGridViewChartNames
            // 
            this._dataGridViewChartNames.AllowUserToAddRows = false;
            this._dataGridViewChartNames.AllowUserToResizeColumns = false;
            this._dataGridViewChartNames.AllowUserToResizeRows = false;
            this._dataGridViewChartNames.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._dataGridViewChartNames.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.chartIdColumn,
            this.chartNameColumn,
            this.Share});
            this._dataGridViewChartNames.Location = new System.Drawing.Point(175, 6);
            this._dataGridViewChartNames.MultiSelect = false;
            this._dataGridViewChartNames.Name = "_dataGridViewChartNames";
            this._dataGridViewChartNames.ReadOnly = true;
            this._dataGridViewChartNames.RowHeadersVisible = false;
            this._dataGridViewChartNames.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this._dataGridViewChartNames.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._dataGridViewChartNames.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._dataGridViewChartNames.Size = new System.Drawing.Size(491, 154);
            this._dataGridViewChartNames.TabIndex = 10;
            this._dataGridViewChartNames.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this._dataGridViewChartNames_CellContentClick);
            this._dataGridViewChartNames.CurrentCellDirtyStateChanged += new System.EventHandler(this._dataGridViewChartNames_CurrentCellDirtyStateChanged);
            this._dataGridViewChartNames.SelectionChanged += new System.EventHandler(this._dataGridViewChartNames_SelectionChanged);
            // 
            // Column1
            // 
            this.Column1.HeaderText = "Folder Name";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.Visible = false;
            // 
            // chartIdColumn
            // 
            this.chartIdColumn.HeaderText = "Chart Id";
            this.chartIdColumn.Name = "chartIdColumn";
            this.chartIdColumn.ReadOnly = true;
            // 
            // chartNameColumn
            // 
            this.chartNameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.chartNameColumn.HeaderText = "Chart Name";
            this.chartNameColumn.Name = "chartNameColumn";
            this.chartNameColumn.ReadOnly = true;
            // 
            // Share
            // 
            this.Share.FalseValue = false;
            this.Share.HeaderText = "Select To Share";
            this.Share.Name = "Share";
            this.Share.ReadOnly = true;
            this.Share.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Share.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.Share.TrueValue = true;
            this.Share.Width = 150;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.richTextBox1);
            this.panel1.Controls.Add(this.comboBox1);
            this.panel1.Controls.Add(this._ckbSharedWith);
            this.panel1.Controls.Add(this._ckbSharedSecurity);
            this.panel1.Controls.Add(this._ckbAllowEdit);
            this.panel1.Controls.Add(this._ckbAllowCopy);
            this.panel1.Controls.Add(this._tbbxSubject);
            this.panel1.Controls.Add(this._tbxTo);
            this.panel1.Controls.Add(this._lblSubject);
            this.panel1.Controls.Add(this._lblMessage);
            this.panel1.Controls.Add(this._lblTo);
            this.panel1.Location = new System.Drawing.Point(18, 164);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(648, 245);
            this.panel1.TabIndex = 13;
            // 
            // _btnClose
            // 
            this._btnClose.BackColor = System.Drawing.Color.Transparent;
            this._btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._btnClose.Location = new System.Drawing.Point(591, 415);
            this._btnClose.Name = "_btnClose";
            this._helpProvider.SetShowHelp(this._btnClose, true);
            this._btnClose.Size = new System.Drawing.Size(72, 23);
            this._btnClose.TabIndex = 12;
            this._btnClose.Text = "&Close";
            this._btnClose.UseVisualStyleBackColor = true;
            // 
            // _btnSend
            // 
            this._btnSend.BackColor = System.Drawing.Color.Transparent;
            this._btnSend.Location = new System.Drawing.Point(490, 415);
            this._btnSend.Name = "_btnSend";
            this._helpProvider.SetShowHelp(this._btnSend, true);
            this._btnSend.Size = new System.Drawing.Size(72, 23);
            this._btnSend.TabIndex = 11;
            this._btnSend.Text = "&Send";
            this._btnSend.UseVisualStyleBackColor = true;
            this._btnSend.Click += new System.EventHandler(this._btnSend_Click);
            // 
            // richTextBox1
            // 
            this.richTextBox1.Location = new System.Drawing.Point(17, 110);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(628, 129);
            this.richTextBox1.TabIndex = 10;
            this.richTextBox1.Text = "";
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(505, 63);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(140, 21);
            this.comboBox1.TabIndex = 9;
            // 
            // _ckbSharedWith
            // 
            this._ckbSharedWith.AutoSize = true;
            this._ckbSharedWith.Location = new System.Drawing.Point(412, 65);
            this._ckbSharedWith.Name = "_ckbSharedWith";
            this._ckbSharedWith.Size = new System.Drawing.Size(85, 17);
            this._ckbSharedWith.TabIndex = 8;
            this._ckbSharedWith.Text = "Shared With";
            this._ckbSharedWith.UseVisualStyleBackColor = true;
            // 
            // _ckbSharedSecurity
            // 
            this._ckbSharedSecurity.AutoSize = true;
            this._ckbSharedSecurity.Location = new System.Drawing.Point(262, 67);
            this._ckbSharedSecurity.Name = "_ckbSharedSecurity";
            this._ckbSharedSecurity.Size = new System.Drawing.Size(101, 17);
            this._ckbSharedSecurity.TabIndex = 7;
            this._ckbSharedSecurity.Text = "Shared Security";
            this._ckbSharedSecurity.UseVisualStyleBackColor = true;
            // 
            // _ckbAllowEdit
            // 
            this._ckbAllowEdit.AutoSize = true;
            this._ckbAllowEdit.Location = new System.Drawing.Point(141, 67);
            this._ckbAllowEdit.Name = "_ckbAllowEdit";
            this._ckbAllowEdit.Size = new System.Drawing.Size(72, 17);
            this._ckbAllowEdit.TabIndex = 6;
            this._ckbAllowEdit.Text = "Allow Edit";
            this._ckbAllowEdit.UseVisualStyleBackColor = true;
            // 
            // _ckbAllowCopy
            // 
            this._ckbAllowCopy.AutoSize = true;
            this._ckbAllowCopy.Location = new System.Drawing.Point(17, 67);
            this._ckbAllowCopy.Name = "_ckbAllowCopy";
            this._ckbAllowCopy.Size = new System.Drawing.Size(78, 17);
            this._ckbAllowCopy.TabIndex = 5;
            this._ckbAllowCopy.Text = "Allow Copy";
            this._ckbAllowCopy.UseVisualStyleBackColor = true;
            // 
            // _tbbxSubject
            // 
            this._tbbxSubject.Location = new System.Drawing.Point(70, 37);
            this._tbbxSubject.Multiline = true;
            this._tbbxSubject.Name = "_tbbxSubject";
            this._tbbxSubject.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._tbbxSubject.Size = new System.Drawing.Size(575, 20);
            this._tbbxSubject.TabIndex = 4;
            // 
            // _tbxTo
            // 
            this._tbxTo.Location = new System.Drawing.Point(70, 9);
            this._tbxTo.Multiline = true;
            this._tbxTo.Name = "_tbxTo";
            this._tbxTo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._tbxTo.Size = new System.Drawing.Size(575, 20);
            this._tbxTo.TabIndex = 3;
            // 
            // _lblSubject
            // 
            this._lblSubject.AutoSize = true;
            this._lblSubject.Location = new System.Drawing.Point(14, 41);
            this._lblSubject.Name = "_lblSubject";
            this._lblSubject.Size = new System.Drawing.Size(43, 13);
            this._lblSubject.TabIndex = 2;
            this._lblSubject.Text = "Subject";
            // 
            // _lblMessage
            // 
            this._lblMessage.AutoSize = true;
            this._lblMessage.Location = new System.Drawing.Point(14, 94);
            this._lblMessage.Name = "_lblMessage";
            this._lblMessage.Size = new System.Drawing.Size(50, 13);
            this._lblMessage.TabIndex = 1;
            this._lblMessage.Text = "Message";
            // 
            // _lblTo
            // 
            this._lblTo.AutoSize = true;
            this._lblTo.Location = new System.Drawing.Point(14, 9);
            this._lblTo.Name = "_lblTo";
            this._lblTo.Size = new System.Drawing.Size(20, 13);
            this._lblTo.TabIndex = 0;
            this._lblTo.Text = "To";
            // 
            // _errorProvider
            // 
            this._errorProvider.ContainerControl = this;
            // 
            // BulkChartSharingControl
            // 
            this.AcceptButton = this._btnSend;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._btnClose;
            this.ClientSize = new System.Drawing.Size(678, 446);
            this.Controls.Add(this._btnClose);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this._btnSend);
            this.Controls.Add(this._panelLoading);
            this.Controls.Add(this._dataGridViewFolderNames);
            this.Controls.Add(this._dataGridViewChartNames);
            this.Name = "BulkChartSharingControl";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Shared Charts";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.BulkChartSharingControl_HelpButtonClicked);
            this.Load += new System.EventHandler(this.BulkChartSharingControl_Load);
            this._panelLoading.ResumeLayout(false);
            this._panelLoading.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._dataGridViewFolderNames)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._dataGridViewChartNames)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorProvider)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel _panelLoading;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridView _dataGridViewFolderNames;
        private System.Windows.Forms.DataGridViewTextBoxColumn FolderName;
        private System.Windows.Forms.DataGridView _dataGridViewChartNames;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.CheckBox _ckbSharedWith;
        private System.Windows.Forms.CheckBox _ckbSharedSecurity;
        private System.Windows.Forms.CheckBox _ckbAllowEdit;
        private System.Windows.Forms.CheckBox _ckbAllowCopy;
        private System.Windows.Forms.TextBox _tbbxSubject;
        private System.Windows.Forms.TextBox _tbxTo;
        private System.Windows.Forms.Label _lblSubject;
        private System.Windows.Forms.Label _lblMessage;
        private System.Windows.Forms.Label _lblTo;
        private System.Windows.Forms.Button _btnSend;
        private System.Windows.Forms.Button _btnClose;
        private System.Windows.Forms.HelpProvider _helpProvider;
        private WizardControls.WizardErrorProvider _errorProvider;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn chartIdColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn chartNameColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Share;
    }
}
