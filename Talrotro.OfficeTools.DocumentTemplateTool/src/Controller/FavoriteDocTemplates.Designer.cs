namespace Talrotro.OfficeTools.DocumentTemplateTool.Controller
{
    partial class FavoriteDocTemplates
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(
                typeof(FavoriteDocTemplates));
            this._addLabel = new System.Windows.Forms.Label();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this._templateLabelTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this._favoritesTree = new System.Windows.Forms.TreeView();
            this._newFolderButoon = new System.Windows.Forms.Button();
            this._deleteButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _addLabel
            // 
            resources.ApplyResources(this._addLabel, "_addLabel");
            this._addLabel.Name = "_addLabel";
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this.button2_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _templateLabelTextBox
            // 
            resources.ApplyResources(this._templateLabelTextBox, "_templateLabelTextBox");
            this._templateLabelTextBox.Name = "_templateLabelTextBox";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // _favoritesTree
            // 
            this._favoritesTree.HideSelection = false;
            resources.ApplyResources(this._favoritesTree, "_favoritesTree");
            this._favoritesTree.Name = "_favoritesTree";
            this._favoritesTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this._favoritesTree_AfterSelect);
            // 
            // _newFolderButoon
            // 
            resources.ApplyResources(this._newFolderButoon, "_newFolderButoon");
            this._newFolderButoon.Name = "_newFolderButoon";
            this._newFolderButoon.UseVisualStyleBackColor = true;
            this._newFolderButoon.Click += new System.EventHandler(this.button3_Click);
            // 
            // _deleteButton
            // 
            resources.ApplyResources(this._deleteButton, "_deleteButton");
            this._deleteButton.Name = "_deleteButton";
            this._deleteButton.UseVisualStyleBackColor = true;
            this._deleteButton.Click += new System.EventHandler(this._deleteButton_Click);
            // 
            // FavoriteDocTemplates
            // 
            resources.ApplyResources(this, "$this");
            this.AcceptButton = this._okButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._deleteButton);
            this.Controls.Add(this._newFolderButoon);
            this.Controls.Add(this._favoritesTree);
            this.Controls.Add(this.label3);
            this.Controls.Add(this._templateLabelTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._addLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FavoriteDocTemplates";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label _addLabel;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox _templateLabelTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TreeView _favoritesTree;
        private System.Windows.Forms.Button _newFolderButoon;
        private System.Windows.Forms.Button _deleteButton;
    }
}
