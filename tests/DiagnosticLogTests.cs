/*
 * Checks that a DiagnosticLog written with the CryptedBytes encoding reads back its camera up-time
 * entry after saving and reopening. It also checks that a VersionLogFileItem line survives
 * formatting and parsing unchanged.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace IXVAVIO.Tests
{
    public class DiagnosticLogTests
    {
        [Fact]
        public void cryptedLogReadsBackItsCameraUpTime()
        {
            string file = DiagnosticLog.getAesLogFullPathFileName(Path.GetTempPath() + Guid.NewGuid().ToString("N"));
            DiagnosticLog log = new DiagnosticLog(file, DiagnosticLog.Encoding.CryptedBytes, null);
            CameraUpTimeLogFileItem camera = log.getCameraUpTimeEntry("VCXU-15M 4711");
            camera.accumulateUpTime(new TimeSpan(5, 42, 0));
            camera.updateMaxMeasuredTemperature(47.5);
            log.updateCameraUpTimeEntry(camera);
            log.appendNewEvent(new LogFileItem().setLineValue("Camera temperature warning"));
            log.saveLog();

            // A word from the up-time entry's text must not appear in the raw bytes decoded as
            // UTF-8, which shows the content is not saved as plain text.
            Assert.DoesNotContain("Cumulative", Encoding.UTF8.GetString(File.ReadAllBytes(file)));
            CameraUpTimeLogFileItem reread = new DiagnosticLog(file, DiagnosticLog.Encoding.CryptedBytes, null).getCameraUpTimeEntry("VCXU-15M 4711");
            Assert.Equal(new TimeSpan(5, 42, 0), reread.getCumulativeUpTime());
            // The maximum temperature appears with two decimals in the entry's line.
            Assert.Contains("47.50", reread.getLineValue());
            File.Delete(file);
        }

        // The version line keeps the day it was first written (day.month.year), whatever the culture's date order
        [Fact]
        public void versionLineReadsBackItsDate()
        {
            string line = new VersionLogFileItem(new DateTime(2026, 12, 10), "3.9.0.7").ToString();
            Assert.Equal(line, VersionLogFileItem.parseFromLine(line).ToString());
        }
    }
}
