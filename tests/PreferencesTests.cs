/*
 * Checks that SystemPreferences written by one Server are read by a later one from an XML file in
 * the test directory. An unreadable file is expected to give the defaults, and an unwritable path
 * is expected to make saving return false.
 */
using System;
using System.IO;
using IAStorDataMgr;
using IAStorUtil.Preferences;
using Xunit;

namespace IAStorDataMgrSvc.Tests
{
    public class PreferencesTests : IDisposable
    {
        private static readonly string FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SystemPreferences.xml");

        public PreferencesTests()
        {
            // Clears whatever an earlier run left at the path before each test.
            Dispose();
        }

        public void Dispose()
        {
            // One test turns the path into a directory, and File.Delete would fail on that.
            if (Directory.Exists(FilePath))
                Directory.Delete(FilePath);
            File.Delete(FilePath);
        }

        [Fact]
        public void ChangedPreferencesAreReadBackAfterARestart()
        {
            SystemPreferences preferences = DataModelTests.NewServer().Preferences;
            Assert.True(preferences.NotifyInformation && preferences.NotifyWarning && preferences.NotifyError);

            preferences.NotifyWarning = false;
            // Separate servers save and reload the preferences, so the value must come back
            // through the file.
            Assert.True(DataModelTests.NewServer().OnSystemPreferencesChange(preferences));

            SystemPreferences restarted = DataModelTests.NewServer().Preferences;
            Assert.False(restarted.NotifyWarning);
            Assert.True(restarted.NotifyInformation && restarted.NotifyError);
        }

        [Fact]
        public void UnreadableFileGivesTheDefaultsAndAnUnwritableOneFalse()
        {
            Server server = DataModelTests.NewServer();
            File.WriteAllText(FilePath, "not preferences");
            Assert.True(server.Preferences.NotifyWarning);

            File.Delete(FilePath);
            // A directory at the file's path makes writing fail, so the change is refused and the
            // defaults stay.
            Directory.CreateDirectory(FilePath);
            Assert.False(server.OnSystemPreferencesChange(new SystemPreferences { NotifyWarning = false }));
            Assert.True(server.Preferences.NotifyWarning);
        }
    }
}
