namespace Talrotro.OfficeTools.SmartTagDialog
{
    partial class SmartTagControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SmartTagControl));
            this._resetButton = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this._labelCheckBox = new System.Windows.Forms.CheckBox();
            this._screenComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this._marketSectorComboBox = new System.Windows.Forms.ComboBox();
            this._functionSelectionControl = new Talrotro.OfficeTools.SmartTagDialog.FunctionSelectionControl();
            this._currentMenuControl = new Talrotro.OfficeTools.SmartTagDialog.CurrentMenuControl();
            this.SuspendLayout();
            // 
            // _resetButton
            // 
            resources.ApplyResources(this._resetButton, "_resetButton");
            this._resetButton.Name = "_resetButton";
            this._resetButton.UseVisualStyleBackColor = true;
            this._resetButton.Click += new System.EventHandler(this._resetButton_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Name = "label3";
            // 
            // _labelCheckBox
            // 
            resources.ApplyResources(this._labelCheckBox, "_labelCheckBox");
            this._labelCheckBox.Name = "_labelCheckBox";
            this._labelCheckBox.UseVisualStyleBackColor = true;
            this._labelCheckBox.CheckedChanged += new System.EventHandler(this._labelCheckBox_CheckedChanged);
            // 
            // _screenComboBox
            // 
            this._screenComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._screenComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._screenComboBox, "_screenComboBox");
            this._screenComboBox.Name = "_screenComboBox";
            this._screenComboBox.SelectedIndexChanged += new System.EventHandler(this._screenComboBox_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Name = "label1";
            // 
            // _marketSectorComboBox
            // 
            this._marketSectorComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._marketSectorComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._marketSectorComboBox, "_marketSectorComboBox");
            this._marketSectorComboBox.Name = "_marketSectorComboBox";
            this._marketSectorComboBox.SelectedIndexChanged += new System.EventHandler(this._marketSectorComboBox_SelectedIndexChanged);
            // 
            // _functionSelectionControl
            // 
            this._functionSelectionControl.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this._functionSelectionControl, "_functionSelectionControl");
            this._functionSelectionControl.Name = "_functionSelectionControl";
            this._functionSelectionControl.AddFunctionsEvent += new Talrotro.OfficeTools.SmartTagDialog.FunctionSelectionControl.AddFunctionsHandler(this._functionSelectionControl_AddFunctionsEvent);
            // 
            // _currentMenuControl
            // 
            this._currentMenuControl.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this._currentMenuControl, "_currentMenuControl");
            this._currentMenuControl.Name = "_currentMenuControl";
            // 
            // SmartTagControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this._screenComboBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._labelCheckBox);
            this.Controls.Add(this._functionSelectionControl);
            this.Controls.Add(this._currentMenuControl);
            this.Controls.Add(this._resetButton);
            this.Controls.Add(this._marketSectorComboBox);
            this.Controls.Add(this.label3);
            this.Name = "SmartTagControl";
            this.Load += new System.EventHandler(this.SmartTagControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button _resetButton;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox _labelCheckBox;
        private System.Windows.Forms.ComboBox _screenComboBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox _marketSectorComboBox;
        private FunctionSelectionControl _functionSelectionControl;
        private CurrentMenuControl _currentMenuControl;
        
    }
}
