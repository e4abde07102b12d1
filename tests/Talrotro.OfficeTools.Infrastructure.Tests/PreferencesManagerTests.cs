/*
 * Checks that PreferencesManager keeps preferences in the file it is given: values saved by one
 * manager are read back by a new one after LoadPreferences, and a file that is not XML leaves the
 * defaults in place. Each test instance gets its own GUID folder under the temp path, and Dispose
 * removes it with everything in it.
 */
using System;
using System.IO;
using Talrotro.OfficeTools.Infrastructure.Preferences;
using Xunit;

namespace Talrotro.OfficeTools.Infrastructure.Tests
{
    public class PreferencesManagerTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        private string PreferencesFile
        {
            get { return Path.Combine(_folder, "Talrotro", "Preferences.xml"); }
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public void SavedPreferencesAreReadBackByTheNextSession()
        {
            var manager = new PreferencesManager(PreferencesFile);
            IntelliClonePreferences clone = manager.Preferences.IntelliClonePreferences;
            clone.CopyReferencing = Preferences.Preferences.CopyReferencingEnum.AdjacentReference;
            clone.SkipMaxBlanks = 3;
            clone.CloneRightShiftRows = -2;
            clone.AutoShiftRange = false;
            manager.Preferences.LinkManagerPreferences.HideFormAfterCompletion = true;
            manager.SavePreferences();

            // A second manager on the same path stands for the next session; it is asked to read
            // the file with LoadPreferences.
            var next = new PreferencesManager(PreferencesFile);
            next.LoadPreferences();
            IntelliClonePreferences read = next.Preferences.IntelliClonePreferences;
            Assert.Equal(Preferences.Preferences.CopyReferencingEnum.AdjacentReference, read.CopyReferencing);
            Assert.Equal(3, read.SkipMaxBlanks);
            Assert.Equal(-2, read.CloneRightShiftRows);
            Assert.False(read.AutoShiftRange);
            Assert.True(next.Preferences.LinkManagerPreferences.HideFormAfterCompletion);
        }

        [Fact]
        public void UnreadableFileGivesTheDefaults()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PreferencesFile));
            // WriteAllText needs the folder to exist, and nothing has created it in this test.
            File.WriteAllText(PreferencesFile, "not xml");

            var manager = new PreferencesManager(PreferencesFile);
            // The defaults checked are 1 row for CloneDownShiftRows and AutoShiftRange on.
            Assert.Equal(1, manager.Preferences.IntelliClonePreferences.CloneDownShiftRows);
            Assert.True(manager.Preferences.IntelliClonePreferences.AutoShiftRange);
        }
    }
}
