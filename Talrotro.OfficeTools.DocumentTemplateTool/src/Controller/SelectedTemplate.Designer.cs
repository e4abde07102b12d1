namespace Talrotro.OfficeTools.DocumentTemplateTool.Controller
{
    partial class SelectedTemplate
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
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (Font != null)
                {
                    Font.Dispose();
                    Font = null;
                }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectedTemplate));
            this._dateLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this._descriptiontextBox = new System.Windows.Forms.TextBox();
            this._dateValue = new System.Windows.Forms.Label();
            this._versionValue = new System.Windows.Forms.Label();
            this._screenShot = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this._feedbackButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this._screenShot)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _dateLabel
            // 
            resources.ApplyResources(this._dateLabel, "_dateLabel");
            this._dateLabel.Name = "_dateLabel";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _descriptiontextBox
            // 
            resources.ApplyResources(this._descriptiontextBox, "_descriptiontextBox");
            this._descriptiontextBox.Name = "_descriptiontextBox";
            this._descriptiontextBox.ReadOnly = true;
            this._descriptiontextBox.TabStop = false;
            // 
            // _dateValue
            // 
            resources.ApplyResources(this._dateValue, "_dateValue");
            this._dateValue.Name = "_dateValue";
            // 
            // _versionValue
            // 
            resources.ApplyResources(this._versionValue, "_versionValue");
            this._versionValue.Name = "_versionValue";
            // 
            // _screenShot
            // 
            resources.ApplyResources(this._screenShot, "_screenShot");
            this._screenShot.Name = "_screenShot";
            this._screenShot.TabStop = false;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this._feedbackButton);
            this.panel1.Controls.Add(this._screenShot);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this._versionValue);
            this.panel1.Controls.Add(this._dateValue);
            this.panel1.Controls.Add(this._dateLabel);
            this.panel1.Name = "panel1";
            // 
            // _feedbackButton
            // 
            resources.ApplyResources(this._feedbackButton, "_feedbackButton");
            this._feedbackButton.Name = "_feedbackButton";
            this._feedbackButton.Click += new System.EventHandler(this._feedbackButton_Click);
            // 
            // SelectedTemplate
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this._descriptiontextBox);
            this.Controls.Add(this.panel1);
            this.Name = "SelectedTemplate";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this._screenShot)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label _dateLabel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox _descriptiontextBox;
        private System.Windows.Forms.Label _dateValue;
        private System.Windows.Forms.Label _versionValue;
        private System.Windows.Forms.PictureBox _screenShot;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button _feedbackButton;
    }
}
