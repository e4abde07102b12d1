namespace Talrotro.OfficeTools.TSFieldsSearchTool
{
    partial class TalrotroFieldsControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TalrotroFieldsControl));
            this._categorizedFieldsTree = new System.Windows.Forms.TreeView();
            this._talrotroFieldsPanel = new System.Windows.Forms.Panel();
            this._addAllButton = new System.Windows.Forms.Button();
            this._vistaBugPanel = new System.Windows.Forms.Panel();
            this._extendedDescriptionText = new System.Windows.Forms.TextBox();
            this._multiYellowKeyPicker = new WizardControls.MultiYellowKeyPicker();
            this.panelTabControl = new System.Windows.Forms.Panel();
            this.tabControlSearchResult = new WizardControls.TransparentTabControl();
            this.tabPageCategory = new System.Windows.Forms.TabPage();
            this.tabPageList = new System.Windows.Forms.TabPage();
            this.fieldSearchResultList1 = new Talrotro.OfficeTools.TSFieldsSearchTool.FieldSearchResultList();
            this._moreDetailsButton = new System.Windows.Forms.CheckBox();
            this._lookForLabel = new System.Windows.Forms.Label();
            this._addButton = new System.Windows.Forms.Button();
            this._searchText = new System.Windows.Forms.TextBox();
            this._searchButton = new System.Windows.Forms.Button();
            this._resetButton = new System.Windows.Forms.Button();
            this._marketsLabel = new System.Windows.Forms.Label();
            this._marketDropDownButton = new System.Windows.Forms.Button();
            this._talrotroFieldsPanel.SuspendLayout();
            this._vistaBugPanel.SuspendLayout();
            this.panelTabControl.SuspendLayout();
            this.tabControlSearchResult.SuspendLayout();
            this.tabPageCategory.SuspendLayout();
            this.tabPageList.SuspendLayout();
            this.SuspendLayout();
            // 
            // _categorizedFieldsTree
            // 
            this._categorizedFieldsTree.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this._categorizedFieldsTree, "_categorizedFieldsTree");
            this._categorizedFieldsTree.HideSelection = false;
            this._categorizedFieldsTree.Name = "_categorizedFieldsTree";
            this._categorizedFieldsTree.DoubleClick += new System.EventHandler(this._categorizedFieldsTree_DoubleClick);
            this._categorizedFieldsTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this._categorizedFieldsTree_AfterSelect);
            this._categorizedFieldsTree.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this._categorizedFieldsTree_AfterExpand);
            this._categorizedFieldsTree.MouseDown += new System.Windows.Forms.MouseEventHandler(this._categorizedFieldsTree_MouseDown);
            // 
            // _talrotroFieldsPanel
            // 
            this._talrotroFieldsPanel.Controls.Add(this._addAllButton);
            this._talrotroFieldsPanel.Controls.Add(this._vistaBugPanel);
            this._talrotroFieldsPanel.Controls.Add(this._multiYellowKeyPicker);
            this._talrotroFieldsPanel.Controls.Add(this.panelTabControl);
            this._talrotroFieldsPanel.Controls.Add(this._moreDetailsButton);
            this._talrotroFieldsPanel.Controls.Add(this._lookForLabel);
            this._talrotroFieldsPanel.Controls.Add(this._addButton);
            this._talrotroFieldsPanel.Controls.Add(this._searchText);
            this._talrotroFieldsPanel.Controls.Add(this._searchButton);
            this._talrotroFieldsPanel.Controls.Add(this._resetButton);
            this._talrotroFieldsPanel.Controls.Add(this._marketsLabel);
            this._talrotroFieldsPanel.Controls.Add(this._marketDropDownButton);
            resources.ApplyResources(this._talrotroFieldsPanel, "_talrotroFieldsPanel");
            this._talrotroFieldsPanel.Name = "_talrotroFieldsPanel";
            // 
            // _addAllButton
            // 
            resources.ApplyResources(this._addAllButton, "_addAllButton");
            this._addAllButton.Name = "_addAllButton";
            this._addAllButton.Click += new System.EventHandler(this._addAllButton_Click);
            // 
            // _vistaBugPanel
            // 
            this._vistaBugPanel.BackColor = System.Drawing.SystemColors.Control;
            this._vistaBugPanel.Controls.Add(this._extendedDescriptionText);
            resources.ApplyResources(this._vistaBugPanel, "_vistaBugPanel");
            this._vistaBugPanel.Name = "_vistaBugPanel";
            // 
            // _extendedDescriptionText
            // 
            resources.ApplyResources(this._extendedDescriptionText, "_extendedDescriptionText");
            this._extendedDescriptionText.Name = "_extendedDescriptionText";
            this._extendedDescriptionText.ReadOnly = true;
            // 
            // _multiYellowKeyPicker
            // 
            this._multiYellowKeyPicker.AvailableFieldTypes = null;
            this._multiYellowKeyPicker.AvailableYellowKeys = null;
            resources.ApplyResources(this._multiYellowKeyPicker, "_multiYellowKeyPicker");
            this._multiYellowKeyPicker.Name = "_multiYellowKeyPicker";
            this._multiYellowKeyPicker.FieldTypeUpdated += new WizardControls.FieldTypeUpdatedEvent(this._multiYellowKeyPicker_FieldTypeUpdated);
            this._multiYellowKeyPicker.MarketSectorsUpdated += new WizardControls.MarketSectorsUpdatedEvent(this._multiYellowKeyPicker_MarketSectorsUpdated);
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
            resources.ApplyResources(this.tabControlSearchResult, "tabControlSearchResult");
            this.tabControlSearchResult.Name = "tabControlSearchResult";
            this.tabControlSearchResult.SelectedIndex = 0;
            this.tabControlSearchResult.SelectedIndexChanged += new System.EventHandler(this.tabControlSearchResult_SelectedIndexChanged);
            // 
            // tabPageCategory
            // 
            this.tabPageCategory.Controls.Add(this._categorizedFieldsTree);
            resources.ApplyResources(this.tabPageCategory, "tabPageCategory");
            this.tabPageCategory.Name = "tabPageCategory";
            this.tabPageCategory.UseVisualStyleBackColor = true;
            // 
            // tabPageList
            // 
            this.tabPageList.Controls.Add(this.fieldSearchResultList1);
            resources.ApplyResources(this.tabPageList, "tabPageList");
            this.tabPageList.Name = "tabPageList";
            this.tabPageList.UseVisualStyleBackColor = true;
            // 
            // fieldSearchResultList1
            // 
            resources.ApplyResources(this.fieldSearchResultList1, "fieldSearchResultList1");
            this.fieldSearchResultList1.Name = "fieldSearchResultList1";
            this.fieldSearchResultList1.ShowMoreDetails = false;
            this.fieldSearchResultList1.DoubleClickResult += new System.EventHandler(this.fieldSearchResultList1_DoubleClickResult);
            this.fieldSearchResultList1.SelectedResult += new Talrotro.OfficeTools.TSFieldsSearchTool.FieldSearchResultList.SelectedResultHandler(this.fieldSearchResultList1_SelectedResult);
            this.fieldSearchResultList1.NeedMoreData += new Talrotro.OfficeTools.TSFieldsSearchTool.FieldSearchResultList.NeedMoreDataHandler(this.fieldSearchResultList1_NeedMoreData);
            // 
            // _moreDetailsButton
            // 
            resources.ApplyResources(this._moreDetailsButton, "_moreDetailsButton");
            this._moreDetailsButton.Name = "_moreDetailsButton";
            this._moreDetailsButton.CheckedChanged += new System.EventHandler(this._moreDetailsButton_CheckedChanged);
            // 
            // _lookForLabel
            // 
            resources.ApplyResources(this._lookForLabel, "_lookForLabel");
            this._lookForLabel.Name = "_lookForLabel";
            // 
            // _addButton
            // 
            resources.ApplyResources(this._addButton, "_addButton");
            this._addButton.Name = "_addButton";
            this._addButton.Click += new System.EventHandler(this._addButton_Click);
            // 
            // _searchText
            // 
            resources.ApplyResources(this._searchText, "_searchText");
            this._searchText.Name = "_searchText";
            this._searchText.TextChanged += new System.EventHandler(this._searchText_TextChanged);
            this._searchText.KeyDown += new System.Windows.Forms.KeyEventHandler(this._searchText_KeyDown);
            // 
            // _searchButton
            // 
            resources.ApplyResources(this._searchButton, "_searchButton");
            this._searchButton.Name = "_searchButton";
            this._searchButton.Click += new System.EventHandler(this._searchButton_Click);
            // 
            // _resetButton
            // 
            resources.ApplyResources(this._resetButton, "_resetButton");
            this._resetButton.Name = "_resetButton";
            this._resetButton.Click += new System.EventHandler(this._resetButton_Click);
            // 
            // _marketsLabel
            // 
            resources.ApplyResources(this._marketsLabel, "_marketsLabel");
            this._marketsLabel.Name = "_marketsLabel";
            // 
            // _marketDropDownButton
            // 
            resources.ApplyResources(this._marketDropDownButton, "_marketDropDownButton");
            this._marketDropDownButton.Name = "_marketDropDownButton";
            this._marketDropDownButton.Click += new System.EventHandler(this._marketDropDownButton_Click);
            this._marketDropDownButton.Paint += new System.Windows.Forms.PaintEventHandler(this._marketDropDownButton_Paint);
            // 
            // TalrotroFieldsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._talrotroFieldsPanel);
            this.Name = "TalrotroFieldsControl";
            this._talrotroFieldsPanel.ResumeLayout(false);
            this._talrotroFieldsPanel.PerformLayout();
            this._vistaBugPanel.ResumeLayout(false);
            this._vistaBugPanel.PerformLayout();
            this.panelTabControl.ResumeLayout(false);
            this.tabControlSearchResult.ResumeLayout(false);
            this.tabPageCategory.ResumeLayout(false);
            this.tabPageList.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        private System.Windows.Forms.Panel _talrotroFieldsPanel;
        private System.Windows.Forms.TreeView _categorizedFieldsTree;
        private System.Windows.Forms.TextBox _extendedDescriptionText;
        private System.Windows.Forms.CheckBox _moreDetailsButton;
        private System.Windows.Forms.Label _lookForLabel;
        private System.Windows.Forms.Button _addButton;
        private System.Windows.Forms.TextBox _searchText;
        private System.Windows.Forms.Button _searchButton;
        private System.Windows.Forms.Button _resetButton;
        private System.Windows.Forms.Label _marketsLabel;
        private System.Windows.Forms.Button _marketDropDownButton;
        private WizardControls.TransparentTabControl tabControlSearchResult;
        private System.Windows.Forms.TabPage tabPageCategory;
        private System.Windows.Forms.TabPage tabPageList;
        private FieldSearchResultList fieldSearchResultList1;
        private System.Windows.Forms.Panel panelTabControl;
        private WizardControls.MultiYellowKeyPicker _multiYellowKeyPicker;
        private System.Windows.Forms.Panel _vistaBugPanel;
        private System.Windows.Forms.Button _addAllButton;
        #endregion
    }
}
