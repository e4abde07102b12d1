namespace Talrotro.OfficeTools.ChartWizard
{
    partial class ChartWizardUipPage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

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

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // BEstWizardUipPage
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Name = "BEstWizardUipPage";
            this.Size = new System.Drawing.Size(562, 370);
            this.ResumeLayout(false);

        }
        #endregion

        #endregion

    }
}
