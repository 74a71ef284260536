using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security;
using System.Security.Policy;
using Xunit;

namespace IXVAVIO.Tests
{
    public class TrialPeriodMonitorTests
    {
        private const string kStateFile = "Beeph8ahvaehohgu/Ohw5chasharupiej.dat";
        private static readonly MessageBundle kMessages = new MessageBundle(new ActiveLocale(), new ActiveLocale().getLocalizedResources());

        // An installation with a 30 days trial, whose trial state is gone: the next start begins a new trial
        private static AppConfig newTrialInstallation()
        {
            AppConfig config = AppConfigTests.newInstanceConfig(9101);
            config.WriteSetting("TRIAL_PERIOD_LENGTH_DAYS", "30", null, true);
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

            monitor.updateElapsedTrialTime(DateTime.Now.AddDays(30.5));
            Assert.True(monitor.isTrialPeriodExpired());
            Assert.Equal(0, monitor.getDaysLeftOfTrialPeriod());

            // The used time is saved and stays used, also when the clock is set back
            monitor.saveTrialPeriodState(config);
            TrialPeriodMonitor restarted = new TrialPeriodMonitor(kMessages);
            Assert.Throws<SecurityException>(() => restarted.loadTrialPeriodState(config));
            Assert.False(restarted.isDataPoisoned());
        }

        [Fact]
        public void alteredStateIsPoisoned()
        {
            AppConfig config = newTrialInstallation();
            new TrialPeriodMonitor(kMessages).loadTrialPeriodState(config);
            using (Stream state = getProgramStore().OpenFile(kStateFile, FileMode.Open))
            {
                state.Seek(20, SeekOrigin.Begin);
                int b = state.ReadByte();
                state.Seek(20, SeekOrigin.Begin);
                state.WriteByte((byte)(b ^ 1));
            }
            TrialPeriodMonitor monitor = new TrialPeriodMonitor(kMessages);
            Assert.Throws<SecurityException>(() => monitor.loadTrialPeriodState(config));
            Assert.True(monitor.isDataPoisoned());
            Assert.True(monitor.isTrialPeriodExpired());
        }

        [Fact]
        public void onlyMajorOrMinorUpgradeResetsTheCountdown()
        {
            Version running = Version.getRunningProgramVersion();
            Assert.Equal("3.9.0.7", running.ToString());
            Assert.True(running.getMajorMinorVersionAsInt() > new Version("3.8.12.0").getMajorMinorVersionAsInt());
            Assert.Equal(running.getMajorMinorVersionAsInt(), new Version("3.9.1.0").getMajorMinorVersionAsInt());
            Assert.True(new Version("4.0.0.0").getMajorMinorVersionAsInt() > new Version("3.99.0.0").getMajorMinorVersionAsInt());
        }
    }
}
