namespace Talrotro.OfficeTools.SmartTagDialog
{
    partial class FunctionSelectionControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FunctionSelectionControl));
            this._functionListView = new System.Windows.Forms.ListView();
            this.FunctionColumn = new System.Windows.Forms.ColumnHeader();
            this.label1 = new System.Windows.Forms.Label();
            this._addFunctionButton = new System.Windows.Forms.Button();
            this._verifyButton = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this._functionTextBox = new System.Windows.Forms.TextBox();
            this._addFunctionListButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _functionListView
            // 
            this._functionListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.FunctionColumn});
            this._functionListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this._functionListView.HideSelection = false;
            resources.ApplyResources(this._functionListView, "_functionListView");
            this._functionListView.Name = "_functionListView";
            this._functionListView.UseCompatibleStateImageBehavior = false;
            this._functionListView.View = System.Windows.Forms.View.Details;
            this._functionListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this._functionListView_MouseDoubleClick);
            // 
            // FunctionColumn
            // 
            resources.ApplyResources(this.FunctionColumn, "FunctionColumn");
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Name = "label1";
            // 
            // _addFunctionButton
            // 
            resources.ApplyResources(this._addFunctionButton, "_addFunctionButton");
            this._addFunctionButton.Name = "_addFunctionButton";
            this._addFunctionButton.UseVisualStyleBackColor = true;
            this._addFunctionButton.Click += new System.EventHandler(this._addFunctionButton_Click);
            // 
            // _verifyButton
            // 
            resources.ApplyResources(this._verifyButton, "_verifyButton");
            this._verifyButton.Name = "_verifyButton";
            this._verifyButton.UseVisualStyleBackColor = true;
            this._verifyButton.Click += new System.EventHandler(this._verifyButton_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Name = "label4";
            // 
            // _functionTextBox
            // 
            resources.ApplyResources(this._functionTextBox, "_functionTextBox");
            this._functionTextBox.Name = "_functionTextBox";
            this._functionTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this._functionTextBox_KeyUp);
            // 
            // _addFunctionListButton
            // 
            resources.ApplyResources(this._addFunctionListButton, "_addFunctionListButton");
            this._addFunctionListButton.Name = "_addFunctionListButton";
            this._addFunctionListButton.UseVisualStyleBackColor = true;
            this._addFunctionListButton.Click += new System.EventHandler(this._addFunctionListButton_Click);
            // 
            // FunctionSelectionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this._functionTextBox);
            this.Controls.Add(this._functionListView);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._addFunctionButton);
            this.Controls.Add(this._verifyButton);
            this.Controls.Add(this.label4);
            this.Controls.Add(this._addFunctionListButton);
            this.Name = "FunctionSelectionControl";
            this.Load += new System.EventHandler(this.FunctionSelectionControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ListView _functionListView;
        private System.Windows.Forms.ColumnHeader FunctionColumn;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button _addFunctionButton;
        private System.Windows.Forms.Button _verifyButton;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox _functionTextBox;
        private System.Windows.Forms.Button _addFunctionListButton;
    }
}
