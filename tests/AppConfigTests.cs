/*
 * Tests AppConfig's settings file: settings written by one AppConfig and read by a new one of the
 * same instance, boolean switches with defaults, and calibration and LUT round trips. It also
 * checks the shipped file's validity and that registration and service access are refused. Each
 * test uses its own instance number, and newInstanceConfig deletes that instance's file first, so
 * the test starts with no settings.
 */
using System.IO;
using Xunit;

namespace IXVAVIO.Tests
{
    public class AppConfigTests
    {
        // A program instance of its own, with no settings yet
        internal static AppConfig newInstanceConfig(int instanceId)
        {
            AppConfig config = new AppConfig(instanceId);
            // File.Delete does nothing when the file is missing, so this also works on a first
            // run.
            File.Delete(config.GetConfigFilePath());
            return config;
        }

        [Fact]
        public void writtenSettingReadsBackFromTheFile()
        {
            newInstanceConfig(9001).WriteSetting(AppConfig.VIDEO_REC_USER_TAG, "weld 7", null, true);
            // A second AppConfig writes another key to the same file; the reads below check that
            // the first key was not lost.
            new AppConfig(9001).WriteSetting(AppConfig.DISC_SOURCE_LAST_FOLDER, "/tmp/x", null, true);

            AppConfig reread = new AppConfig(9001);
            Assert.Equal("weld 7", reread.GetSetting(AppConfig.VIDEO_REC_USER_TAG));
            Assert.Equal("/tmp/x", reread.getDiscSourceLastFolder());
            // A key never written reads as null.
            Assert.Null(reread.ReadSetting(AppConfig.USER_MANUAL_PATH, null, true));
        }

        [Fact]
        public void isEnabledFallsBackToTheDefault()
        {
            AppConfig config = newInstanceConfig(9002);
            Assert.True(config.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_ZOOM, true));
            config.WriteSetting(AppConfig.TOOLS_CTRL_ALLOW_ZOOM, "False", null, true);
            config.WriteSetting(AppConfig.TOOLS_CTRL_ALLOW_CALIBRATION, "true", null, true);
            // "yes" is neither true nor false: the asserts below show that isEnabled then returns
            // whatever default it is given.
            config.WriteSetting(AppConfig.TOOLS_CTRL_ALLOW_TOOLBAR, "yes", null, true);
            Assert.False(config.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_ZOOM, true));
            // A stored "true" wins over a default of false, just as a stored "False" wins over a
            // default of true.
            Assert.True(config.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_CALIBRATION, false));
            Assert.True(config.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_TOOLBAR, true));
            Assert.False(config.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_TOOLBAR, false));
        }

        [Fact]
        public void calibrationAndLutSettingsSurviveSaveAndLoad()
        {
            AppConfig config = newInstanceConfig(9003);
            config.WriteSetting(AppConfig.TOOLS_CTRL_ALLOW_CALIBRATION, "true", null, true);
            // getEffectiveCalibratedBy stays empty until CALIBRATION_DONE_AT_LEAST_ONCE is written
            // as true, even with calibration allowed and its settings saved.
            Assert.Equal("", config.getEffectiveCalibratedBy());

            CalibrationSettings calibration = new CalibrationSettings();
            // The semicolon and equals sign check that the password text is stored and read back
            // unchanged.
            calibration.setMasterPassword("master;=1");
            calibration.setCurrentPassword("current");
            calibration.setCalibratedBy("Jane");
            calibration.setHorizontalPixelEqualsUnits(0.125);
            calibration.setMode(CalibrationSettings.Mode.Conversion);
            config.saveCalibrationSettings(calibration);
            Assert.Equal("", config.getEffectiveCalibratedBy()); // saved settings are no calibration yet
            config.WriteSetting(AppConfig.CALIBRATION_DONE_AT_LEAST_ONCE, "true", null, true);

            LUTSettings lut = new LUTSettings(12, LUTSettings.kSwSettingsTag);
            lut.setGamma(150);
            lut.getMappedRanges().makeTwoPointRangeByMinMax(100, 3000);
            config.saveLUTSettings(lut);

            // A new AppConfig reads everything back from the file.
            AppConfig reread = new AppConfig(9003);
            CalibrationSettings loaded = reread.loadCalibrationSettings();
            Assert.Equal("master;=1", loaded.getMasterPassword());
            Assert.Equal("current", loaded.getCurrentPassword());
            Assert.Equal(0.125, loaded.getHorizontalPixelEqualsUnits());
            Assert.Equal(CalibrationSettings.Mode.Conversion, loaded.getMode());
            Assert.Equal("Jane", reread.getEffectiveCalibratedBy());
            Assert.True(lut.isEqual(reread.loadLUTSettings(12, LUTSettings.kSwSettingsTag)));
            // A load for 8 bits per pixel gives 8-bit settings, not the saved 12-bit ones.
            Assert.Equal(8, reread.loadLUTSettings(8, LUTSettings.kSwSettingsTag).getBitsPerPixel());
        }

        [Fact]
        public void shippedConfigurationIsValid()
        {
            // Instance 0 is the shipped configuration, read without creating an empty one.
            AppConfig config = new AppConfig(0);
            string contents = config.ReadConfigFile(config.GetConfigFilePath(), true, AppConfig.ConfigFileCreatePolicy.kDoNotCreateEmptyConfig);
            Assert.True(config.isValidConfigFileContents(contents));
            // A bare key and value as the whole text are refused as contents.
            Assert.False(config.isValidConfigFileContents("TOOLS_CTRL_ALLOW_ZOOM true"));
            // With kDoNotCreateEmptyConfig, a missing file reads as null.
            Assert.Null(newInstanceConfig(9004).ReadConfigFile(new AppConfig(9004).GetConfigFilePath(), true,
                                                               AppConfig.ConfigFileCreatePolicy.kDoNotCreateEmptyConfig));
        }

        [Fact]
        public void registrationAndServiceAccessAreRefused()
        {
            AppConfig config = newInstanceConfig(9005);
            // No register code gives 1, a code that does not verify gives 4, and the trial key
            // refused below gives 2.
            Assert.Equal(1, config.CheckSysID());
            config.WriteSetting(AppConfig.REGISTER_CODE, "bm90IGEgc2lnbmF0dXJl", null, true);
            Assert.Equal(4, config.CheckSysID());
            // the installation's trial key signs its trial length: a longer trial set in the settings breaks it
            config.WriteSetting("TRIAL_PERIOD_LENGTH_DAYS", "30", null, true);
            // The trial key of instance 0 is copied into this instance's settings.
            config.WriteSetting("TRIAL_PERIOD_SECRET_KEY", new AppConfig(0).ReadSetting("TRIAL_PERIOD_SECRET_KEY", null, true), null, true);
            Assert.NotEmpty(config.getTrialPeriodSecretKey());
            // With the same key but a 60-day length, getTrialPeriodSecretKey returns an empty
            // string.
            config.WriteSetting("TRIAL_PERIOD_LENGTH_DAYS", "60", null, true);
            Assert.Empty(config.getTrialPeriodSecretKey());
            Assert.Equal(2, config.CheckSysID());
            // An empty and a non-empty password are both refused.
            Assert.False(config.CheckAccess(""));
            Assert.False(config.CheckAccess("admin"));
        }
    }
}
