/*
 * Saves the auto-delete and cloud upload settings of instance 9305 and loads them back. It also
 * checks the defaults when nothing is saved, and that cloud uploads stay off until the
 * installation setting allows them. The whole folder of the configuration file is deleted at the
 * end, whether the test passed or not.
 */
using System.IO;
using Xunit;

namespace IXVAVIO.Tests
{
    // AppConfig's auto-delete and cloud upload settings (AppConfig.AutoDelete.cs, AppConfig.CloudUpload.cs)
    public class AppConfigRecordingTests
    {
        [Fact]
        public void savedAutoDeleteAndCloudUploadSettingsLoadBack()
        {
            AppConfig config = new AppConfig(9305);
            string dir = Path.GetDirectoryName(config.GetConfigFilePath());
            try
            {
                // Nothing saved: the recordings' folder is scanned, and it is the base folder
                string recordings = config.getVideoRecSettings().getBasePath();
                // With nothing saved, the folder list is exactly the recording settings' base
                // path.
                Assert.Equal(new string[] { recordings }, config.loadAutoDeleteSettings().getAllFolders());
                Assert.Equal(recordings, config.loadAutoDeleteSettings().getBaseFolderPath());

                AutoDeleteSettings s = config.loadAutoDeleteSettings();
                s.setEnabled(true);
                s.setRateFilesSecond(25);
                s.setAgeLimitDays(7);
                s.setRecursive(false);
                // A space and a semicolon in the folder names must come back unchanged after save
                // and load.
                s.setFolders(new string[] { "/rec/a b", "/rec/c;d" });
                config.saveAutoDeleteEnableAndRate(s);
                config.saveAutoDeleteExtraOptions(s);
                AutoDeleteSettings loaded = config.loadAutoDeleteSettings();
                Assert.True(loaded.isEnabled());
                Assert.Equal(25, loaded.getRateFilesSecond());
                // The age limit of 7 days is read back as a time span.
                Assert.Equal(7, loaded.getTimeLimitAsSpan().Days);
                Assert.False(loaded.isRecursive());
                Assert.Equal(new string[] { "/rec/a b", "/rec/c;d" }, loaded.getAllFolders());
                config.saveAutoDeleteEnable(false);
                Assert.False(config.loadAutoDeleteSettings().isEnabled());

                // Uploads are on only where the installation allows the cloud upload
                CloudUploadSettings cloud = config.loadCloudUploadSettings();
                cloud.setEnabled(true);
                cloud.setServerUrl("https://upload.example/api");
                config.saveCloudUploadSettings(cloud);
                // Saved as enabled, yet loaded as disabled while TOOLS_CTRL_ALLOW_CLOUD_UPLOAD is
                // unset; once that setting is "true", the same saved settings load as enabled,
                // with the URL kept.
                Assert.False(config.loadCloudUploadSettings().isEnabled());
                config.WriteSetting(AppConfig.TOOLS_CTRL_ALLOW_CLOUD_UPLOAD, "true", null, true);
                Assert.True(config.loadCloudUploadSettings().isEnabled());
                Assert.Equal("https://upload.example/api", config.loadCloudUploadSettings().getServerUrl());
            }
            finally
            {
                // Deletes the folder that holds the configuration file, with everything in it.
                Directory.Delete(dir, true);
            }
        }
    }
}
