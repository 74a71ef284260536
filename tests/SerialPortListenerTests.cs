/*
 * Runs SerialPortListener against simulated ports whose pin levels are read from a text file, and
 * records what it reports through ISerialPortEvents in a blocking queue. Each test registers a
 * fresh port name, calls openPort and then beginMonitoringEvents, writes pin lines to the file,
 * and waits for the event each write should cause. Port names carry a new GUID so each test gets
 * its own pin file.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Threading;
using Xunit;
using Policy = IXVAVIO.SerialEventTriggerPolicy;

namespace IXVAVIO.Tests
{
    public class SerialPortListenerTests
    {
        // Gives each key as its text
        private class KeyResources : ResourceManager
        {
            public override string GetString(string name) { return name; }
            public override string GetString(string name, CultureInfo culture) { return name; }
        }

        private class EventsRecorder : ISerialPortEvents
        {
            /// <summary>
            /// Handler calls add events here and the test takes them out in arrival order.
            /// </summary>
            public readonly BlockingCollection<string> events = new BlockingCollection<string>();
            public void serialPortRingIndicatorEventTriggered(bool bEventTriggered) { events.Add("RI " + bEventTriggered); }
            public void serialPortDsrEventTriggered(bool bEventTriggered) { events.Add("DSR " + bEventTriggered); }
            public void serialPortCtsEventTriggered(bool bEventTriggered) { events.Add("CTS " + bEventTriggered); }

            public string next()
            {
                string e;
                // Waits up to 5 seconds; a missing event gives "none", so the assertion fails with
                // that text instead of hanging.
                return events.TryTake(out e, 5000) ? e : "none";
            }
        }

        private static readonly MessageBundle _messages = new MessageBundle(null, new KeyResources());

        private static string newSimulatedPort()
        {
            // Format N gives 32 hex digits without hyphens; the /dev/ prefix is what pinFile
            // strips.
            string port = "/dev/SIM" + Guid.NewGuid().ToString("N");
            WinSerialPort.addSimulatedPort(port);
            return port;
        }

        // The pin file of a port /dev/X: the user writes the pin levels there
        private static string pinFile(string port)
        {
            return Path.Combine(Path.GetTempPath(), "Capture-H-" + port.Substring("/dev/".Length) + ".pins");
        }

        private static void writePins(string port, string pins)
        {
            // The whole file is replaced on every write.
            File.WriteAllText(pinFile(port), pins + "\n");
        }

        private static SerialPortSettings settings(string port, Policy ri, Policy dsr, Policy cts)
        {
            return new SerialPortSettings(new SerialPortTriggers(ri, dsr, cts), port);
        }

        [Fact]
        public void pinsWrittenToThePinFileReachTheEventHandlerByTheirPolicies()
        {
            string port = newSimulatedPort();
            EventsRecorder handler = new EventsRecorder();
            using (SerialPortListener listener = new SerialPortListener(50))
            {
                // A pin that is already high when the monitoring starts gives its state, not an event
                writePins(port, "DSR=1");
                // openPort returns null when the port opens.
                Assert.Null(listener.openPort(handler,
                    settings(port, Policy.kRisingEdge, Policy.kSignalHighIsOn, Policy.kRisingEdgeToggles), _messages));
                listener.beginMonitoringEvents(_messages, null);
                // Under high-is-on the DSR pin written high before monitoring is active.
                Assert.True(listener.isDsrPinInActiveState());

                writePins(port, "CTS=1");
                // First rising CTS edge under a rising toggle turns it on.
                Assert.Equal("CTS True", handler.next());
                // The falling CTS edge is "no action" under a toggle policy: only DSR is reported
                writePins(port, "CTS=0 DSR=0");
                Assert.Equal("DSR False", handler.next());
                writePins(port, "CTS=1");
                // The next rising CTS edge toggles it off.
                Assert.Equal("CTS False", handler.next());
                writePins(port, "RI=1");
                Assert.Equal("RI True", handler.next());

                // After closing, pin changes must not reach the handler within 300 ms; the pause
                // between RI=0 and RI=1 makes the low level last long enough that a watched port
                // would see a rising edge.
                listener.closePort();
                Assert.False(listener.isEventMonitoringStarted());
                writePins(port, "RI=0");
                Thread.Sleep(100);
                writePins(port, "RI=1");
                string late;
                Assert.False(handler.events.TryTake(out late, 300));
            }
            File.Delete(pinFile(port));
        }

        [Fact]
        public void reopeningWithNewSettingsReplacesTheTriggers()
        {
            string port = newSimulatedPort();
            EventsRecorder handler = new EventsRecorder();
            using (SerialPortListener listener = new SerialPortListener(50))
            {
                // The first open is not checked; reopening with new policies must replace DSR
                // high-is-on with CTS low-is-on.
                listener.openPort(handler, settings(port, Policy.kDisabled, Policy.kSignalHighIsOn, Policy.kDisabled), _messages);
                listener.beginMonitoringEvents(_messages, null);
                Assert.Null(listener.openPort(handler,
                    settings(port, Policy.kDisabled, Policy.kDisabled, Policy.kSignalLowIsOn), _messages));
                listener.beginMonitoringEvents(_messages, null);

                writePins(port, "DSR=1 CTS=1");
                // With DSR and CTS both high, only CTS reports, as off under low-is-on, and DSR is
                // no longer enabled.
                Assert.Equal("CTS False", handler.next());
                Assert.False(listener.isDsrPinEnabled());
            }
            File.Delete(pinFile(port));
        }

        [Fact]
        public void aPortThatDoesNotExistGivesAnErrorAndStaysClosed()
        {
            using (SerialPortListener listener = new SerialPortListener(50))
            {
                // A port name never registered as simulated.
                string err = listener.openPort(new EventsRecorder(),
                    settings("NO_SUCH_PORT", Policy.kDisabled, Policy.kSignalHighIsOn, Policy.kDisabled), _messages);
                Assert.Contains("ExternalControlErrorComPortMsg", err);
                Assert.True(listener.isPortClosed());
                Assert.False(listener.isDsrPinEnabled());
                // Monitoring a port that failed to open throws.
                Assert.Throws<Exception>(() => listener.beginMonitoringEvents(_messages, null));
            }
        }
    }
}
