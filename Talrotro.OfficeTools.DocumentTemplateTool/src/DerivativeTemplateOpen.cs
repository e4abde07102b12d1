/*
 * Builds the dialog for opening derivative templates: it sets the form's size and caption, then
 * gives the base dialog a model tied to the registry settings for the last derivative template and
 * tab.
 */
using Talrotro.OfficeTools.DocumentTemplateTool.Model;
using Talrotro.OfficeTools.DocumentTemplateTool.Accessors;
using Talrotro.OfficeTools.DataModel;
using Talrotro.Util;

namespace Talrotro.OfficeTools.DocumentTemplateTool
{
    /// <summary>
    /// Dialog for opening Derivative templates.
    /// </summary>
    public class DerivativeTemplateOpen : TemplateOpen
    {
        public DerivativeTemplateOpen(object smartClientCookie) 
            : base(smartClientCookie)
        {
            InitializeComponent();
            // The model is set after the form is laid out and before LinkWithModel is called.
            _model = new DerivativeTemplateModel(RegistrySettings.LastDerivativeTemplate, RegistrySettings.LastDerivativeTabIndex);
            LinkWithModel();
        }

        /// <summary>
        /// Initialize - dialog size and caption.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ClientSize = new System.Drawing.Size(672, 472);
            this.Name = "DerivativeTemplateOpen";
            this.Text = "Talrotro Derivatives Library";
            this.ResumeLayout(false);
        }

    }
}
