/*
 * Drives the IntelliClone options view model through a SmartClientHostAdapter over a host built
 * with no parameters, reading back what it sent from the host's Received list. Options are kept by
 * the shared PreferencesManager.Instance, whose file sits under XDG_CONFIG_HOME, pointed here at
 * one temp folder for the whole class that Dispose deletes after each test. Before each test the
 * constructor puts fresh default IntelliClonePreferences into the shared instance, so nothing set
 * earlier is in memory when the view model opens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Talrotro.OfficeTools.Infrastructure.Preferences;
using Talrotro.OfficeTools.IntelliClone.ViewModels;
using Talrotro.SmartClient.Hosting;
using Talrotro.Util.ServiceAdapters;
using Xunit;
using K = Talrotro.Util.ServiceAdapters.UserInterfaceHostMessages;

namespace Talrotro.OfficeTools.IntelliClone.Tests
{
    /// <summary>The options panel's view model as its view joins it to the host; the preferences file is kept in a temp folder.</summary>
    public sealed class IntelliCloneTests : IDisposable
    {
        // Under Mono the application data folder, where PreferencesManager keeps its file, is XDG_CONFIG_HOME.
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly SmartClientHost _host = new SmartClientHost(new Dictionary<string, string>());
        private readonly IntelliClonePreferencesViewModel _vm;

        public IntelliCloneTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
            // The manager instance outlives each test, so without this reset one test's options
            // would show in the next.
            PreferencesManager.Instance.Preferences.IntelliClonePreferences = new IntelliClonePreferences();
            _vm = Open();
        }

        public void Dispose()
        {
            if (Directory.Exists(Folder))
                Directory.Delete(Folder, true);
        }

        private IntelliClonePreferencesViewModel Open()
        {
            return new IntelliClonePreferencesViewModel(new SmartClientHostAdapter(_host));
        }

        private string[] Sent()
        {
            // Each message becomes Close when it carries the close key, otherwise its service
            // request and message joined by a space, as in RunMacro IntelliCloneTranspose.
            return _host.Received.Select(m => m.Content.ContainsKey(K.ReservedKeyCommandClose) ? "Close"
                : m.Content[K.ReservedKeyServiceRequest] + " " + m.Content[K.ReservedKeyServiceMessage]).ToArray();
        }

        [Fact]
        public void OpensWithTheDefaultOptions()
        {
            Assert.Equal(Preferences.CopyReferencingEnum.Range, _vm.CopyReferencing);
            Assert.Equal(1, _vm.CloneDownShiftRows);
            Assert.Equal(1, _vm.CloneRightShiftColumns);
            Assert.True(_vm.PreserveLinks);
            Assert.False(_vm.IsShiftRangeEnabled);
        }

        [Fact]
        public void BoxesTakeWholeNumbersAndMaxBlanksNoNegative()
        {
            // PositiveIntegerRule lets 0 through and rejects negatives and decimals; IntegerRule
            // takes a negative but not an empty box.
            Assert.Equal(new[] { true, false, false }, new[] { "0", "-3", "2.5" }.Select(v => new PositiveIntegerRule().Validate(v, null).IsValid));
            Assert.Equal(new[] { true, false }, new[] { "-2", "" }.Select(v => new IntegerRule().Validate(v, null).IsValid));
        }

        [Fact]
        public void ApplySavesTheOptionsForTheNextOpenAndCloses()
        {
            _vm.CopyReferencing = Preferences.CopyReferencingEnum.AdjacentReference;
            _vm.SkipMaxBlanks = 3;
            _vm.CloneRightShiftRows = -2;
            _vm.AutoShiftRange = false;
            _vm.ApplyCommand.Execute(null);
            Assert.Equal(new[] { "Close" }, Sent());

            // Clearing the in-memory options before loading makes the next view model's values
            // come from the saved file.
            PreferencesManager.Instance.Preferences.IntelliClonePreferences = new IntelliClonePreferences();
            PreferencesManager.Instance.LoadPreferences();
            IntelliClonePreferencesViewModel next = Open();
            Assert.Equal(Preferences.CopyReferencingEnum.AdjacentReference, next.CopyReferencing);
            Assert.Equal(3, next.SkipMaxBlanks);
            Assert.Equal(-2, next.CloneRightShiftRows);
            // IsShiftRangeEnabled is false with the default AutoShiftRange and true after
            // AutoShiftRange was set false.
            Assert.True(next.IsShiftRangeEnabled);
        }

        [Fact]
        public void CancelClosesWithoutSaving()
        {
            _vm.SkipMaxBlanks = 3;
            _vm.CancelCommand.Execute(null);
            Assert.Equal(new[] { "Close" }, Sent());
            // A new view model still shows 0 blanks, the default, since Cancel saved nothing.
            Assert.Equal(0, Open().SkipMaxBlanks);
        }

        [Fact]
        public void EachActionSavesClosesAndThenRunsItsMacro()
        {
            _vm.PreserveValues = true;
            _vm.TransposeCommand.Execute(null);
            _vm.PasteDownCommand.Execute(null);
            _vm.PasteRightCommand.Execute(null);
            // Each action sends Close first and its RunMacro second, so three actions give six
            // messages in that order.
            Assert.Equal(new[] { "Close", "RunMacro IntelliCloneTranspose", "Close", "RunMacro IntelliCloneCopyDown",
                                 "Close", "RunMacro IntelliCloneCopyRight" }, Sent());
            // PreserveValues, set before the actions, is read back by a new view model, so the
            // actions saved it.
            Assert.True(Open().PreserveValues);
        }
    }
}
