using System;
using System.IO;
using Talrotro.Start;
using Talrotro.Util;
using Xunit;

namespace Talrotro.OfficeTools.ChartWizard.Tests
{
    public class OfficeComponentTests
    {
        static IOfficeComponent Component(string office, out object app)
        {
            Func<string> print;
            // This seed string is where the bookmark value IBM US Equity checked in the Word test
            // comes from.
            app = ChartWizardTool.OfficeApplication(office, "7;Ticker;IBM US Equity", out print);
            // A new GUID in each moniker keeps every test's application apart in the table.
            string moniker = "!" + office + ":" + Guid.NewGuid().ToString("N");
            RunningTableUtil.AddObject(moniker, app);
            switch (office)
            {
                case "Word": return new WordComponent(moniker);
                case "PowerPoint": return new PowerPointComponent(moniker);
                // Any name other than Word or PowerPoint gets an Excel component.
                default: return new ExcelComponent(moniker);
            }
        }

        [Theory]
        [InlineData("Excel")]
        [InlineData("Word")]
        [InlineData("PowerPoint")]
        public void ComponentsOpenCheckSavingAndKeepCustomProperties(string office)
        {
            object app;
            IOfficeComponent component = Component(office, out app);
            Assert.False(component.CheckBeforeSaving());
            Assert.Contains("not saved", component.LastError);

            string opened = null;
            component.OnComponentOpen += (sender, args) => opened = args.ComponentName;
            string file = Path.Combine(Path.GetTempPath(), "Report." + (office == "Excel" ? "xlsx" : office == "Word" ? "docx" : "pptx"));
            component.Open(file);
            Assert.NotNull(opened);
            Assert.True(component.CheckBeforeSaving());

            component.SetCustomProperty("BBChartIds", "101,106");
            Assert.Equal("101,106", component.GetCustomPropertyValue("BBChartIds"));
            component.DeleteCustomProperty("BBChartIds");
            // A deleted property reads back as an empty string, not null.
            Assert.Equal("", component.GetCustomPropertyValue("BBChartIds"));
        }

        [Fact]
        public void WordGivesItsUniqueIdAndTalrotroBookmarks()
        {
            object app;
            WordComponent word = (WordComponent)Component("Word", out app);
            Assert.Equal(32, word.GetUniqueId().Length);
            Assert.Equal("IBM US Equity", TalrotroBookmarksParser.ParseTalrotroBookmarks(word.GetTalrotroBookmarks())[0].ContentControlValue);
        }
    }
}
