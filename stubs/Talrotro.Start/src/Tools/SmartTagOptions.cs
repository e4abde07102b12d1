// Does the Office add-in options dialog's part for the Smart Tag page (Talrotro.OfficeTools.SmartTagDialog): a window with OK and Cancel
// hosting the page, which gets the model through SetModel; OK closes only when the page allows it
// (CanSwitchOrClose); Enter stays with the page (the function box adds on Enter). When the window closes, the
// model's settings are printed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Talrotro.Api.DataTypes;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.SmartTagDialog;

namespace Talrotro.Start
{
    static class SmartTagOptions
    {
        /// <summary>No parameters.</summary>
        public static Form Start(IDictionary<string, string> parameters)
        {
            var model = new SmartTagModel();
            var page = new SmartTagControl { Location = new Point(8, 8) };
            var form = new Form { Text = "Options - Smart Tags", ClientSize = new Size(page.Width + 16, page.Height + 48), FormBorderStyle = FormBorderStyle.FixedDialog };
            var ok = new Button { Text = "OK", Location = new Point(form.ClientSize.Width - 170, page.Bottom + 10) };
            var cancel = new Button { Text = "Cancel", Location = new Point(form.ClientSize.Width - 88, page.Bottom + 10), DialogResult = DialogResult.Cancel };
            ok.Click += delegate
            {
                if (page.CanSwitchOrClose())
                {
                    form.DialogResult = DialogResult.OK;
                    form.Close();
                }
            };
            cancel.Click += delegate { form.Close(); };
            form.Controls.AddRange(new Control[] { page, ok, cancel });
            form.CancelButton = cancel;
            page.SetModel(model);
            form.FormClosed += delegate
            {
                Console.WriteLine(form.DialogResult == DialogResult.OK ? "OK" : "Cancel");
                Console.WriteLine("Sector: {0}  Screen: {1}  Label: {2}", new YellowKey(model.CurrentMarketSector), model.SelectedScreen, model.Enabled);
                foreach (MARKETSECTOR sector in SmartTagModel.CURRENT_USABLE_SECTORS)
                {
                    model.CurrentMarketSector = sector;
                    Console.WriteLine("{0,-8}{1}", new YellowKey(sector), string.Join(" ", model.SelectedMenu.MarketSectorMenuItems));
                }
            };
            return form;
        }
    }
}
