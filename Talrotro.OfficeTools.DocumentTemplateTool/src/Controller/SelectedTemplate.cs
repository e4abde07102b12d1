/*
 * Shows the description, short date, version and screen preview of the template that a
 * DocTemplateModel reports as selected. Once LinkWithModel has subscribed, each
 * SelectedTemplateChanged event refills the fields, and null empties them. The feedback button
 * opens help through BofaddinImports.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Talrotro.Util;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.DocumentTemplateTool.Accessors;
using NLog;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Controller
{
    public partial class SelectedTemplate : UserControl
    {
        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();
        DocTemplateModel _model;

        public SelectedTemplate()
        {
            InitializeComponent();
            // This fixed Tahoma font is owned by the control; Dispose releases it and sets it to
            // null.
            Font = new System.Drawing.Font("Tahoma", 8.25f);

            ControlsAdjuster.AdjustFontForResolution(new List<Control> { _descriptiontextBox, _feedbackButton });
        }

        public void LinkWithModel(DocTemplateModel model)
        {
            _model = model;
            _model.SelectedTemplateChanged += SelectedTemplateChanged;
        }

        private void SelectedTemplateChanged(DbgTemplate template)
        {
            // No selection clears every field, and the preview: its picture is set through Image,
            // which an empty ImageLocation leaves on screen.
            if(template == null)
            {
                _descriptiontextBox.Text = @"";
                _dateValue.Text = @"";
                _versionValue.Text = @"";
                _screenShot.ImageLocation = @"";
                _screenShot.Image = null;
                return;
            }
            _descriptiontextBox.Text = template.description;
            _dateValue.Text = template.date.ToShortDateString();
            _versionValue.Text = template.version;
            // Empties the box and repaints it before the preview image is fetched and set.
            _screenShot.ImageLocation = "";
            _screenShot.Refresh();
            _screenShot.Image = TemplateLibraryAccessorFacade.GetScreenPreview(template);
        }

        private void _feedbackButton_Click(object sender, EventArgs e)
        {
            BofaddinImports.OFCUI_HelpHelp();
        }
    }
}
