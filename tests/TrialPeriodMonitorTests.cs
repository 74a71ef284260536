/*
 * Checks the trial countdown of TrialPeriodMonitor against its saved, encrypted state in
 * machine-wide isolated storage. Each test first builds a 30-day installation and deletes any
 * saved state. It then either drives a monitor through load, elapsed-time update and save, or
 * writes a state itself through the monitor's private encryption method. Finally it checks days
 * left, expiry and whether the data counts as poisoned. All tests share the one state file, so
 * each depends on it being reset at its start.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Security;
using System.Security.Policy;
using Xunit;

namespace IXVAVIO.Tests
{
    public class TrialPeriodMonitorTests
    {
        /// <summary>
        /// Path of the saved trial state inside the program store; the tests delete, alter and
        /// write this one file.
        /// </summary>
        private const string kStateFile = "Beeph8ahvaehohgu/Ohw5chasharupiej.dat";
        private static readonly MessageBundle kMessages = new MessageBundle(new ActiveLocale(), new ActiveLocale().getLocalizedResources());

        // An installation with a 30 days trial, whose trial state is gone: the next start begins a new trial
        private static AppConfig newTrialInstallation()
        {
            AppConfig config = AppConfigTests.newInstanceConfig(9101);
            config.WriteSetting("TRIAL_PERIOD_LENGTH_DAYS", "30", null, true);
            // The secret key is copied over from a configuration created with 0, so this
            // installation uses that configuration's key.
            config.WriteSetting("TRIAL_PERIOD_SECRET_KEY", new AppConfig(0).ReadSetting("TRIAL_PERIOD_SECRET_KEY", null, true), null, true);
            IsolatedStorageFile store = getProgramStore();
            if (store.FileExists(kStateFile))
            {
                store.DeleteFile(kStateFile);
            }
            return config;
        }

        // The program's own store of the trial state
        private static IsolatedStorageFile getProgramStore()
        {
            // The evidence is the code base of the assembly holding TrialPeriodMonitor, not of the
            // test assembly, so the store found is the one identified by that assembly.
            return IsolatedStorageFile.GetStore(IsolatedStorageScope.Machine | IsolatedStorageScope.Assembly, null,
                                                new Url(typeof(TrialPeriodMonitor).Assembly.CodeBase));
        }

        [Fact]
        public void newTrialRunsItsDaysThenExpires()
        {
            AppConfig config = newTrialInstallation();
            TrialPeriodMonitor monitor = new TrialPeriodMonitor(kMessages);
            monitor.loadTrialPeriodState(config);
            Assert.True(monitor.isOnTrialPeriod());
            Assert.Equal(30, monitor.getDaysLeftOfTrialPeriod());
            Assert.False(monitor.isTrialPeriodExpired());

            // 30.5 days from now is past the 30-day length, so the trial expires and the days left
            // stop at 0 rather than going negative.
            monitor.updateElapsedTrialTime(DateTime.Now.AddDays(30.5));
            Assert.True(monitor.isTrialPeriodExpired());
            Assert.Equal(0, monitor.getDaysLeftOfTrialPeriod());

            // The used time is saved: a restart finds the trial used up, and the clock, now behind the saved time, refused
            monitor.saveTrialPeriodState(config);
            TrialPeriodMonitor restarted = new TrialPeriodMonitor(kMessages);
            Assert.Throws<SecurityException>(() => restarted.loadTrialPeriodState(config));
            // A clock behind the saved time still throws, but it does not mark the data as
            // poisoned; the next test shows that altered data does.
            Assert.False(restarted.isDataPoisoned());
            Assert.True(restarted.isTrialPeriodExpired());
            Assert.Equal(0, restarted.getDaysLeftOfTrialPeriod());
        }

        [Fact]
        public void alteredStateIsPoisoned()
        {
            AppConfig config = newTrialInstallation();
            // Loading on a fresh installation writes the state file, which is opened with
            // FileMode.Open just below and would otherwise not exist.
            new TrialPeriodMonitor(kMessages).loadTrialPeriodState(config);
            using (Stream state = getProgramStore().OpenFile(kStateFile, FileMode.Open))
            {
                // Flips the lowest bit of the byte at offset 20; the second seek is needed because
                // ReadByte has moved the position one byte on.
                state.Seek(20, SeekOrigin.Begin);
                int b = state.ReadByte();
                state.Seek(20, SeekOrigin.Begin);
                state.WriteByte((byte)(b ^ 1));
            }
            TrialPeriodMonitor monitor = new TrialPeriodMonitor(kMessages);
            // One changed bit is enough: the load throws, marks the data poisoned and treats the
            // trial as expired.
            Assert.Throws<SecurityException>(() => monitor.loadTrialPeriodState(config));
            Assert.True(monitor.isDataPoisoned());
            Assert.True(monitor.isTrialPeriodExpired());
        }

        // A trial state of 20 used days, saved by the given program version
        private static void saveStateOfVersion(AppConfig config, string version)
        {
            // The joined values are the ticks of 20 days ago, 20 days as ticks, the ticks of now,
            // 30 and the given version, in the order TrialPeriodInfo.deserialize reads them.
            TrialPeriodInfo saved = TrialPeriodInfo.deserialize(string.Join("|", DateTime.Now.AddDays(-20).Ticks,
                                                                 TimeSpan.FromDays(20).Ticks, DateTime.Now.Ticks, 30, version));
            IsolatedStorageFile store = getProgramStore();
            // The state file sits in a subdirectory, which has to exist before CreateFile can make
            // the file inside it.
            store.CreateDirectory(Path.GetDirectoryName(kStateFile));
            // The private encryptTrialStateTo is called by reflection, so the state is written in
            // the monitor's own format with the installation's key.
            typeof(TrialPeriodMonitor).GetMethod("encryptTrialStateTo", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new TrialPeriodMonitor(kMessages), new object[] { saved, config.getTrialPeriodSecretKey(), store.CreateFile(kStateFile) });
        }

        [Theory]
        [InlineData("3.8.12.0", 30)]    // a minor upgrade begins a new trial
        [InlineData("3.9.0.5", 10)]     // a patch keeps the used days
        public void onlyMajorOrMinorUpgradeResetsTheCountdown(string savedVersion, int daysLeft)
        {
            AppConfig config = newTrialInstallation();
            saveStateOfVersion(config, savedVersion);
            TrialPeriodMonitor monitor = new TrialPeriodMonitor(kMessages);
            monitor.checkAndMemorizeStartOfTrialPeriod(config, null);
            monitor.loadTrialPeriodState(config);
            Assert.Equal(daysLeft, monitor.getDaysLeftOfTrialPeriod());
        }
    }
}
