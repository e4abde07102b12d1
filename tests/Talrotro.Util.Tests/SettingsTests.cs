/*
 * Checks settings that persist outside the process, plus two Win32 helpers. RegistrySettings
 * values are typed wrappers over values under the current user's Office Tools key and are read
 * again on each access. ApiRegistrySettings reads the terminal INI file named by
 * TALROTRO_TERMINAL_INI, and PersistenceSettings writes to the store file named by
 * TALROTRO_PERSISTENCE_FILE. Each test saves what it changes and restores it in finally, because
 * these values are shared per user and per process. The last tests register an Excel COM object in
 * the running object table and scale a label's font by screen resolution.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using Talrotro.Util.Api.DataTypes;
using Xunit;

namespace Talrotro.Util.Tests
{
    // Typed settings over the registry, the terminal's values and its store; Win32 plumbing.
    public class SettingsTests
    {
        /// <summary>
        /// Subkey of HKEY_CURRENT_USER where RegistrySettings keeps its values.
        /// </summary>
        private static readonly string Key = @"Software\Talrotro\Office Tools\Settings";

        [Fact]
        public void RegistrySettings_WriteAndReadTypedValues()
        {
            // The old values are kept so that finally can put the user's settings back.
            var autocomplete = RegistrySettings.EnableAutocomplete;
            var sector = RegistrySettings.InitMarketSector;
            bool oldAutocomplete = autocomplete.Value;
            MARKETSECTOR oldSector = sector.Value;
            try
            {
                // A false bool is stored as the string 0, an enum by its member name, and an int
                // as a number.
                autocomplete.Value = false;
                sector.Value = MARKETSECTOR.M_Mkt;
                RegistrySettings.TipMask.Value = 1 << 5;
                // Keys stay open: Mono drops a key's shared handle when any copy of it is closed.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(Key, true);
                Assert.Equal("0", key.GetValue("EnableAutocomplete"));
                Assert.Equal("M_Mkt", key.GetValue("InitMarketSector"));
                Assert.Equal(32, key.GetValue("TipMask"));
                Assert.False(autocomplete.Value);
                Assert.Equal(MARKETSECTOR.M_Mkt, sector.Value);
                Assert.Equal(32, RegistrySettings.TipMask.Value);

                // A stored name that is not a MARKETSECTOR member reads as Equity instead of
                // throwing.
                key.SetValue("InitMarketSector", "Bogus");
                Assert.Equal(MARKETSECTOR.Equity, sector.Value);
            }
            finally
            {
                autocomplete.Value = oldAutocomplete;
                sector.Value = oldSector;
                // TipMask is deleted rather than restored; false means no error is raised if the
                // value is already gone.
                Registry.CurrentUser.OpenSubKey(Key, true).DeleteValue("TipMask", false);
            }
        }

        [Fact]
        public void ApiRegistrySettings_ReadTheTerminalsValues()
        {
            string ini = Path.GetTempFileName();
            // ChartHeight is not a number, so the setting reads 216. No line here sets the
            // PowerTools flag, so it reads false.
            File.WriteAllLines(ini, new[] { "[Charts]", "ChartWidth = 800", "ChartHeight = tall", "[OFCUI]", "IS_ENABLED_FOR_TERMINAL_LANGUAGE=1", "[EMSX]", "IsEnabledForOrderBuilder=true", "[Terminal]", "Language=ja" });
            string old = Environment.GetEnvironmentVariable("TALROTRO_TERMINAL_INI");
            // Points ApiRegistrySettings at the temporary file; the previous value is restored in
            // finally.
            Environment.SetEnvironmentVariable("TALROTRO_TERMINAL_INI", ini);
            var language = RegistrySettings.LanguageOfficeTools;
            string oldLanguage = language.Value;
            try
            {
                Assert.Equal(800, ApiRegistrySettings.ChartWidth);
                Assert.Equal(216, ApiRegistrySettings.ChartHeight);
                Assert.True(ApiRegistrySettings.IsEnabledForEMSX.Value);
                Assert.False(ApiRegistrySettings.IsEnabledForPowerTools.Value);
                // Values from the terminal file are read-only, so assigning one throws
                // NotSupportedException.
                Assert.Throws<NotSupportedException>(() => ApiRegistrySettings.IsEnabledForEMSX.Value = false);

                // With the Office Tools language cleared, Language falls back to the terminal's
                // Language entry; once it is set, the Office Tools value wins.
                language.Value = null;
                Assert.Equal("ja", RegistrySettings.Language.Value);
                language.Value = "en";
                Assert.Equal("en", RegistrySettings.Language.Value);
            }
            finally
            {
                language.Value = oldLanguage;
                Environment.SetEnvironmentVariable("TALROTRO_TERMINAL_INI", old);
                File.Delete(ini);
            }
        }

        [Fact]
        public void PersistenceSettings_KeepValuesInTheStore()
        {
            // A new store path for each run means no earlier values are read.
            string store = Path.Combine(Path.GetTempPath(), "persistence-" + Guid.NewGuid() + ".txt");
            Environment.SetEnvironmentVariable("TALROTRO_PERSISTENCE_FILE", store);
            try
            {
                // Before anything is written, the settings return their defaults.
                Assert.True(PersistenceSettings.BdpUpdate.Value);
                Assert.Equal(300, PersistenceSettings.UpdateFrequency.Value);
                PersistenceSettings.BdpUpdate.Value = false;
                PersistenceSettings.UpdateFrequency.Value = 60;
                PersistenceSettings.TsapiSystem.Value = TsapiSystemSetting.Beta;
                // Each value is stored as a line options/1/Name=value, with false written as 0.
                Assert.Contains("options/1/BdpUpdate=0", File.ReadAllLines(store));
                Assert.False(PersistenceSettings.BdpUpdate.Value);
                Assert.Equal(60, PersistenceSettings.UpdateFrequency.Value);
                Assert.Equal(TsapiSystemSetting.Beta, PersistenceSettings.TsapiSystem.Value);

                // The rewritten file is picked up on the next read, and the unknown name Gamma
                // reads back as Production.
                File.WriteAllLines(store, new[] { "options/1/TsapiSystem=Gamma" });
                Assert.Equal(TsapiSystemSetting.Production, PersistenceSettings.TsapiSystem.Value);
            }
            finally
            {
                // Setting the variable to null removes it from the process environment.
                Environment.SetEnvironmentVariable("TALROTRO_PERSISTENCE_FILE", null);
                File.Delete(store);
            }
        }

        [Fact]
        public void RunningTableUtil_FindsRentsAndForgetsObjects()
        {
            var app = new ApplicationClass();
            string moniker = "SettingsTests" + Guid.NewGuid();
            // Registers the object under the moniker and returns the cookie needed to remove it.
            // GetObjects keys its result by display name, which starts with !.
            int cookie = RunningTableUtil.AddObject(moniker, app);
            Assert.Same(app, RunningTableUtil.GetObject(moniker));
            Assert.Same(app, RunningTableUtil.GetObjects(moniker)["!" + moniker]);
            Microsoft.Office.Interop.Excel.Application rented = null;
            // Looks the moniker up and hands the Excel application to the callback.
            RunningTableUtil.RentExcelInstance(moniker, a => rented = a);
            Assert.Same(app, rented);

            // After removal, GetObject throws COMException and GetObjects finds nothing.
            RunningTableUtil.RemoveObject(cookie);
            Assert.Throws<COMException>(() => RunningTableUtil.GetObject(moniker));
            Assert.Empty(RunningTableUtil.GetObjects(moniker));
        }

        [Fact]
        public void ControlsAdjuster_ScalesFontsByScreenResolution()
        {
            var label = new Label { Font = new System.Drawing.Font("Arial", 12f) };
            // The scale depends on the machine's screen, so only a plausible range is checked.
            float scale = ControlsAdjuster.GetScale(label);
            Assert.InRange(scale, 0.5f, 4f);
            // Adjusting divides the point size by the scale and reversing multiplies it back,
            // within two decimal places.
            ControlsAdjuster.AdjustFontForResolution(label);
            Assert.Equal(12f / scale, label.Font.SizeInPoints, 2);
            ControlsAdjuster.ReverseAdjustFontForResolution(label);
            Assert.Equal(12f, label.Font.SizeInPoints, 2);
        }
    }
}
