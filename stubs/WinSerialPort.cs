// Stands in for the Win32 serial port of the native helper library: a COM -port handle armed with
// SetCommMask, waited on with WaitCommEvent and read with GetCommModemStatus. Linux has no such API,
// and Mono's SerialPort can't read the modem pins of a pty, never raises PinChanged and can't read RI
// at all, so the modem pins here are simulated: each port name has CTS, DSR and RI levels, set with
// setPinLevel(). A level change wakes waitCommEvent() when the event mask selects that pin. A port
// opens when the system lists it (SerialPort.GetPortNames()) or when it was added with addSimulatedPort().
// While a port is open, its levels come from a pin file in the system temp folder, named after the last
// part of the port name: /dev/ttyS0 reads /tmp/Capture-H-ttyS0.pins, COM3 reads Capture-H-COM3.pins.
// It is read when the port opens and every 50 ms while the listener waits; each CTS=, DSR= or RI= with
// 1 (high) or 0 (low) sets that pin, pins it does not name keep their level. Raise and lower CTS with
//     echo CTS=1 > /tmp/Capture-H-ttyS0.pins
//     echo CTS=0 > /tmp/Capture-H-ttyS0.pins
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace IXVAVIO
{
    public class WinSerialPort : IDisposable
    {
        // Event mask bits of SetCommMask/WaitCommEvent, also used here to name the pins
        public const uint EV_CTS = 0x0008;
        public const uint EV_DSR = 0x0010;
        public const uint EV_RING = 0x0100;

        // Simulated pins that are high, by port name
        private static readonly Dictionary<string, uint> _pinLevels = new Dictionary<string, uint>();
        private static readonly List<WinSerialPort> _openPorts = new List<WinSerialPort>();
        private static readonly object _lock = new object();

        private string _portName;
        private uint _eventMask;
        private uint _pendingEvents;
        private bool _bCancelWait;
        private bool _bOpen;

        // Opens a port; throws IOException if it does not exist
        public WinSerialPort(string portName)
        {
            lock (_lock)
            {
                if (!_pinLevels.ContainsKey(portName))
                {
                    if (Array.IndexOf(SerialPort.GetPortNames(), portName) < 0)
                    {
                        throw new IOException("The port '" + portName + "' does not exist.");
                    }
                    _pinLevels[portName] = 0;
                }
                // A second instance may open the same port name here, while Win32 opens a COM port
                // for one handle at a time only.
                _portName = portName;
                _bOpen = true;
                _openPorts.Add(this);
                readPinFile();
            }
        }

        // Sets the pins that the port's pin file names (a line like "CTS=1 DSR=0 RI=0")
        private void readPinFile()
        {
            string text;
            try
            {
                text = File.ReadAllText(Path.Combine(Path.GetTempPath(), "Capture-H-" + Path.GetFileName(_portName) + ".pins"));
            }
            catch (IOException)
            {
                return;
            }
            foreach (string item in text.ToUpperInvariant().Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pinAndLevel = item.Split('=');
                uint pin = pinAndLevel[0] == "CTS" ? EV_CTS : pinAndLevel[0] == "DSR" ? EV_DSR : pinAndLevel[0] == "RI" ? EV_RING : 0;
                if (pin != 0 && pinAndLevel.Length == 2)
                {
                    setPinLevel(_portName, pin, pinAndLevel[1] == "1");
                }
            }
        }

        public static void addSimulatedPort(string portName)
        {
            lock (_lock)
            {
                if (!_pinLevels.ContainsKey(portName))
                {
                    _pinLevels[portName] = 0;
                }
            }
        }

        // Sets the level of a pin (EV_CTS, EV_DSR or EV_RING) of a simulated port
        public static void setPinLevel(string portName, uint pin, bool bHigh)
        {
            lock (_lock)
            {
                uint levels;
                _pinLevels.TryGetValue(portName, out levels);
                uint newLevels = bHigh ? (levels | pin) : (levels & ~pin);
                _pinLevels[portName] = newLevels;
                foreach (WinSerialPort port in _openPorts)
                {
                    if (port._portName == portName)
                    {
                        port._pendingEvents |= (levels ^ newLevels) & port._eventMask;
                    }
                }
                Monitor.PulseAll(_lock);
            }
        }

        public bool isOpen()
        {
            return _bOpen;
        }

        // Selects the pin events to wait for; 0 stops the monitoring
        public void setCommMask(uint eventMask)
        {
            lock (_lock)
            {
                // On Win32, SetCommMask during a pending WaitCommEvent makes that call return at
                // once with a zero mask. Here a waiter keeps waiting until a pin change, its
                // timeout or cancelWait().
                _eventMask = eventMask;
                _pendingEvents = 0;
            }
        }

        // Waits for pin events of the mask; returns the events, or 0 on timeout, cancel or a closed port
        public uint waitCommEvent(int timeoutMs)
        {
            lock (_lock)
            {
                int start = Environment.TickCount;
                int remaining = timeoutMs;
                readPinFile();
                while (_bOpen && _pendingEvents == 0 && !_bCancelWait && remaining > 0)
                {
                    Monitor.Wait(_lock, Math.Min(remaining, 50));
                    readPinFile();
                    remaining = timeoutMs - (Environment.TickCount - start);
                }
                uint events = _pendingEvents;
                _pendingEvents = 0;
                _bCancelWait = false;
                return events;
            }
        }

        // Wakes a waiting waitCommEvent()
        public void cancelWait()
        {
            lock (_lock)
            {
                _bCancelWait = true;
                Monitor.PulseAll(_lock);
            }
        }

        // Drops events that nobody has waited for yet
        public void purge()
        {
            lock (_lock)
            {
                _pendingEvents = 0;
            }
        }

        // Level of a pin (EV_CTS, EV_DSR or EV_RING): 1 high, 0 low, -1 if the port is closed
        public int getPinLevel(uint pin)
        {
            lock (_lock)
            {
                if (!_bOpen)
                {
                    return -1;
                }
                return (_pinLevels[_portName] & pin) != 0 ? 1 : 0;
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _bOpen = false;
                _openPorts.Remove(this);
                Monitor.PulseAll(_lock);
            }
        }
    }
}
