namespace Talrotro.OfficeTools.SmartTagDialog
{
    partial class CurrentMenuControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CurrentMenuControl));
            this._removeButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this._removeAllButton = new System.Windows.Forms.Button();
            this._currentMenuTree = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // _removeButton
            // 
            resources.ApplyResources(this._removeButton, "_removeButton");
            this._removeButton.Name = "_removeButton";
            this._removeButton.UseVisualStyleBackColor = true;
            this._removeButton.Click += new System.EventHandler(this._removeButton_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Name = "label2";
            // 
            // _removeAllButton
            // 
            resources.ApplyResources(this._removeAllButton, "_removeAllButton");
            this._removeAllButton.Name = "_removeAllButton";
            this._removeAllButton.UseVisualStyleBackColor = true;
            this._removeAllButton.Click += new System.EventHandler(this._removeAllButton_Click);
            // 
            // _currentMenuTree
            // 
            this._currentMenuTree.AllowDrop = true;
            this._currentMenuTree.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this._currentMenuTree.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this._currentMenuTree.HideSelection = false;
            resources.ApplyResources(this._currentMenuTree, "_currentMenuTree");
            this._currentMenuTree.Name = "_currentMenuTree";
            this._currentMenuTree.UseCompatibleStateImageBehavior = false;
            this._currentMenuTree.View = System.Windows.Forms.View.Details;
            this._currentMenuTree.KeyUp += new System.Windows.Forms.KeyEventHandler(this._currentMenuTree_KeyUp);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // CurrentMenuControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this._currentMenuTree);
            this.Controls.Add(this._removeButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this._removeAllButton);
            this.Name = "CurrentMenuControl";
            this.Load += new System.EventHandler(this.CurrentMenuControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button _removeButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button _removeAllButton;
        private System.Windows.Forms.ListView _currentMenuTree;
        private System.Windows.Forms.ColumnHeader columnHeader1;
    }
}
