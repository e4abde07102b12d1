/*
 * Exercises each job of the template library: the dialog and its derivatives variant, filtering
 * and searching the model, previews, opening a template, fetching files, favourites kept between
 * runs, and host messages. Dialog work runs inside Services.OnUiThread and goes through Show,
 * which returns only once the library has loaded; the other tests take a ready model from
 * Services.LoadedModel. Anything that finishes later, such as a log file or a saved setting, is
 * awaited with Services.PumpUntil instead of being asserted at once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.DocumentTemplateTool;
using Talrotro.OfficeTools.DocumentTemplateTool.Accessors;
using Talrotro.OfficeTools.DocumentTemplateTool.Model;
using Talrotro.SmartClient.Hosting;
using Talrotro.Util;
using Talrotro.Util.ServiceAdapters;
using Xunit;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Tests
{
    /// <summary>One test per job of the template library, through the part's own code.</summary>
    public class JobTests
    {
        /// <summary>Services' settings (user registry, favourites folder...) before a test reaches them.</summary>
        public JobTests() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Services).TypeHandle);

        static string[] Names(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();

        /// <summary>
        /// The names are sorted so the checks do not depend on the order of templates in the
        /// library.
        /// </summary>
        static string[] Included(DocTemplateModel model) =>
            model.TemplateHeirarchy.Templates.Where(t => t.isIncluded).Select(t => t.name).OrderBy(n => n).ToArray();

        /// <summary>Shows the dialog in a host window and waits for the library to load.</summary>
        static Form Show(TemplateOpen dialog)
        {
            // The caller disposes the form, and with it the dialog that the form holds.
            var form = new Form { ClientSize = dialog.Size };
            form.Controls.Add(dialog);
            form.Show();
            // templateControl1 being enabled is taken as the sign that the library has loaded.
            Services.PumpUntil(() => Services.Find<Control>(dialog, "templateControl1").Enabled);
            return form;
        }

        [Fact]
        public void OpenLibrary_FillsCategoryListAndFavoritesTrees()
        {
            // Only requests made after this count are checked, so requests from earlier tests are
            // not counted.
            var before = Services.Server.Requests.Count;
            Services.OnUiThread(() =>
            {
                var dialog = new TemplateOpen(new SmartClientHost(new Dictionary<string, string>()));
                using (var form = Show(dialog))
                {
                    Assert.Equal(new[] { "Equity", "Fixed Income", "Currency", "Futures/Commodity" }, Names(Services.Find<TreeView>(dialog, "_marketTree").Nodes));
                    Assert.Equal(new[] { "Contoso Analytics", "Northwind Research", "Talrotro" }, Names(Services.Find<TreeView>(dialog, "_playerTree").Nodes).OrderBy(n => n));
                    Assert.True(Services.Find<Button>(dialog, "_filterDropdownButton").Enabled);
                }
            });
            // Opening the library posts to the template service, which Services.Server records.
            Assert.Contains(Services.Server.Requests.Skip(before), r => r.StartsWith("POST http://templates.example:10799/xltsvsvc/1/2"));
        }

        [Fact]
        public void OpenDerivativesLibrary_ShowsDerivativeTemplatesOnly()
        {
            Services.OnUiThread(() =>
            {
                var dialog = new DerivativeTemplateOpen(new SmartClientHost(new Dictionary<string, string>()));
                using (var form = Show(dialog))
                {
                    var market = Services.Find<TreeView>(dialog, "_marketTree");
                    Assert.Equal(new[] { "Derivatives" }, Names(market.Nodes));
                    Assert.Equal(new[] { "Option Greeks", "Swap Pricer" }, Names(market.Nodes[0].Nodes));
                    Assert.Equal("Definitions", Services.Find<TabPage>(dialog, "tabPageCategory").Text);
                }
            });
        }

        [Fact]
        public void FilterAndSearch_TextDateCategoriesAndReset()
        {
            var model = Services.LoadedModel();
            model.SearchText = "   ";   // an empty search filters nothing
            // Seven is every template in the library, the same count the reset at the end gives
            // back.
            Assert.Equal(7, Included(model).Length);
            model.SearchText = "dividend";
            Assert.Equal(new[] { "DividendMonitor.xlsx" }, Included(model));
            model.SearchText = null;
            // With no search text, the custom date alone leaves three of the seven.
            model.FilterCustomDate = new DateTime(2024, 1, 1);
            Assert.Equal(new[] { "BondCalculator.xlsm", "EquityScreen.xls", "FxCarry.xlsx" }, Included(model));
            // SinceInception lifts the date limit, so the model-type filter with the single entry
            // Monitor works on all seven and keeps two; the market list narrows with it.
            model.FilterType = FilterType.SinceInception;
            var all = new System.Collections.SortedList { { "Monitor", "Monitor" } };
            model.UpdateFilter(model.Markets, model.Players, all, CategoryFilterType.ModelType);
            Assert.Equal(new[] { "DividendMonitor.xlsx", "FxCarry.xlsx" }, Included(model));
            Assert.Equal(new[] { "EQ", "FX" }, model.FilteredMarkets.Cast<string>().ToArray());
            // The NA category filter brings back all seven.
            model.UpdateFilter(model.Markets, model.Players, model.ModelTypes, CategoryFilterType.NA);
            Assert.Equal(7, Included(model).Length);
        }

        [Fact]
        public void InspectTemplate_PreviewOrBuiltInFallback()
        {
            var model = Services.LoadedModel();
            var preview = TemplateLibraryAccessorFacade.GetScreenPreview(model.FindTemplateByName("EquityScreen.xls"));
            Assert.Equal(160, preview.Width);
            var fallback = TemplateLibraryAccessorFacade.GetScreenPreview(model.FindTemplateByName("YieldCurve.xls"));
            // YieldCurve.xls gives the built-in image, 16 wide, instead of a screen preview of its
            // own.
            Assert.Equal(16, fallback.Width);
            // The panel shows the selection's preview, and none once nothing is selected (a search that finds nothing).
            Services.OnUiThread(() =>
            {
                using (var panel = new Controller.SelectedTemplate())
                {
                    // Once linked, the panel follows the model's SelectedTemplate, setting or
                    // clearing the picture.
                    panel.LinkWithModel(model);
                    model.SelectedTemplate = model.FindTemplateByName("EquityScreen.xls");
                    Assert.NotNull(Services.Find<PictureBox>(panel, "_screenShot").Image);
                    model.SelectedTemplate = null;
                    Assert.Null(Services.Find<PictureBox>(panel, "_screenShot").Image);
                }
            });
        }

        [Fact]
        public void OpenTemplate_FromTheTreeStartsExcelAndCloses()
        {
            var host = new SmartClientHost(new Dictionary<string, string>());
            Services.OnUiThread(() =>
            {
                var dialog = new TemplateOpen(host);
                using (var form = Show(dialog))
                {
                    var market = Services.Find<TreeView>(dialog, "_marketTree");
                    // Nodes[1] is Fixed Income, the second market in the first test's list;
                    // selecting a template puts its file name in the name box.
                    market.SelectedNode = market.Nodes[1].Nodes.Cast<TreeNode>().First(n => n.Text == "Bond Calculator");
                    Assert.Equal("BondCalculator.xlsm", Services.Find<TextBox>(dialog, "_templateName").Text);
                    Services.Find<Button>(dialog, "_okButton").PerformClick();
                    // The OK button starts Excel on the template, and the Excel log appears once
                    // Excel has opened it; the host's close command follows.
                    Services.PumpUntil(() => File.Exists(Services.ExcelLog));
                }
            });
            Assert.Contains("opened " + Path.Combine(Path.GetTempPath(), "Talrotro", "data", "BondCalculator.xlsm"), File.ReadAllText(Services.ExcelLog));
            Assert.Contains(host.Received, m => m.Content.ContainsKey(UserInterfaceHostMessages.ReservedKeyCommandClose));
        }

        [Fact]
        public void EachWayOfFetchingTheFile()
        {
            var model = Services.LoadedModel();
            // A leading space and a different case still find FxCarry.xlsx.
            var template = model.FindTemplateByName(" fxcarry.XLSX");
            var exported = new SmartClientTemplateLocationAccessor().GetTemplateLocation(template);
            // The SmartClient accessor returns a path to a file written for the template; the
            // file's text names the route it came by.
            Assert.Equal("stand-in workbook FxCarry.xlsx (SmartClient)", File.ReadAllText(exported).Trim());
            // The Tc accessor returns just the file name and sends the terminal an open command,
            // which BofaddinImports records.
            Assert.Equal("FxCarry.xlsx", new TcTemplateLocationAccessor().GetTemplateLocation(template));
            Assert.Contains("command 1 fifw xltp /open FxCarry<go>", BofaddinImports.Calls);
            var bundled = new BundleTemplateLocationAccessor().GetTemplateLocation(model.FindTemplateByName("DividendMonitor.xlsx"));
            // The bundle accessor's file has the same contents as the copy under
            // data/bundles/tmpl/1 beside the test binaries.
            Assert.Equal(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "bundles", "tmpl", "1", "DividendMonitor.xlsx")), File.ReadAllText(bundled));
            Assert.Null(model.FindTemplateByName("NoSuchTemplate.xls"));   // not found: the dialog says so
        }

        [Fact]
        public void Favorites_AddFolderAddTemplateDelete_KeptBetweenRuns()
        {
            // Every model built with the name JobSixFavorites reads the same saved favourites,
            // which is how the test sees one run's changes from the next.
            var favorites = new FavoritesModel("JobSixFavorites");
            favorites.Load();
            var root = new TreeNode("Favorites");
            favorites.AddFolder(root, "Reports");
            var reports = root.Nodes.Add("Reports");
            favorites.AddTemplate(reports, "EquityScreen.xls", "My screen", 0);
            favorites.Save();

            var again = new FavoritesModel("JobSixFavorites");
            again.Load();
            // Favorites.Folder is the root folder, and its Folder holds the subfolders below it,
            // here only Reports.
            var folder = again.Favorites.Folder.Folder.Single();
            Assert.Equal("Reports", folder.name);
            Assert.Equal("My screen", folder.Template.Single().favLabel);
            var node = new TreeNode("Favorites");
            node.Nodes.Add("Reports").Nodes.Add("My screen");
            // The template is found by its label under the Reports node. No Save follows, yet the
            // next load sees it gone, so DeleteTemplate stores the change itself.
            again.DeleteTemplate(node.Nodes[0].Nodes[0]);

            var third = new FavoritesModel("JobSixFavorites");
            third.Load();
            // The list may come back null for an empty folder, so an empty array is used in its
            // place.
            Assert.Empty(third.Favorites.Folder.Folder.Single().Template ?? new T_Template[0]);

            // Favorites that cannot be read start as an empty tree.
            Talrotro.TemplateServices.FavoritesStore.Put("JobSixUnreadable", "not favorites");
            var unreadable = new FavoritesModel("JobSixUnreadable");
            unreadable.Load();
            // Load leaves a root folder even then, so callers can walk it without a null check.
            Assert.NotNull(unreadable.Favorites.Folder);
        }

        [Fact]
        public void HostDeactivateSavesLastTemplateAndTab_HelpReachesTerminal()
        {
            var host = new SmartClientHost(new Dictionary<string, string>());
            // Cleared first, so the wait below succeeds only when the deactivate message writes
            // the selected template.
            RegistrySettings.LastDocTemplate.Value = "";
            Services.OnUiThread(() =>
            {
                var dialog = new TemplateOpen(host);
                using (var form = Show(dialog))
                {
                    Services.Find<TabControl>(dialog, "tabControlSearchResult").SelectedIndex = 1;
                    var players = Services.Find<TreeView>(dialog, "_playerTree");
                    // Yield Curve Builder sits one level down, under a player node.
                    players.SelectedNode = players.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).First(n => n.Text == "Yield Curve Builder");
                    // Deactivate makes the dialog save the last template and tab; the help message
                    // reaches the terminal through BofaddinImports, hence the two waits.
                    host.SendOneway(new Dictionary<string, string> { { UserInterfaceHostMessages.ReservedKeyCommandDeactivate, "" } }, false);
                    host.SendOneway(new Dictionary<string, string> { { UserInterfaceHostMessages.ReservedKeyCommandDisplayHelp, "" } }, false);
                    Services.PumpUntil(() => RegistrySettings.LastDocTemplate.Value == "YieldCurve.xls");
                    Services.PumpUntil(() => BofaddinImports.Calls.Contains("help TemplateLibrary"));
                }
            });
            Assert.Equal(1, RegistrySettings.LastTabIndex.Value);
        }

        [Fact]
        public void SearchWithSecurity_RestrictsToItsMarket()
        {
            var model = Services.LoadedModel();
            // With IBM US Equity as the security, only the equity monitor is found; text that is
            // not a ticker leaves the market open, so both monitors match.
            Assert.Equal(new[] { "DividendMonitor.xlsx" }, model.Search(new List<string> { "monitor" }, "IBM US Equity").Select(t => t.name));
            var anyMarket = model.Search(new List<string> { "monitor" }, "not a ticker").Select(t => t.name).OrderBy(n => n);
            Assert.Equal(new[] { "DividendMonitor.xlsx", "FxCarry.xlsx" }, anyMarket);
        }
    }
}
