/*
 * Watches the RI, DSR and CTS pins of an open COM port on a background thread, and lets callers
 * query each pin's trigger policy and active state. Every public instance method takes the lock on
 * _mutex, either directly or through isPortOpen or closePort, so port, thread and pin state change
 * under one lock. beginMonitoringEvents needs a port that is already open. It syncs the three pin
 * trackers to the live line levels and starts a single thread. closePort reverses this: it cancels
 * the pending wait, raises _threadExitSignal, joins the thread, then releases the port and resets
 * every pin trigger; Dispose runs the same teardown.
 */
using System;
using System.IO.Ports;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Threading;

namespace IXVAVIO
{
    public partial class SerialPortListener: IDisposable
    {
        /// <summary>
        /// Native port wrapper; null whenever no port is open, and set back to null by closePort
        /// after it is disposed.
        /// </summary>
        private WinSerialPort _pPort;

        /// <summary>
        /// Object passed to Monitor.Enter and Monitor.Exit by every locking method; it is the
        /// string literal assigned in the constructor.
        /// </summary>
        private string _mutex;

        /// <summary>
        /// The single monitoring thread; non-null means monitoring was started and not yet torn
        /// down, which beginMonitoringEvents checks so it never starts a second thread.
        /// </summary>
        private Thread _eventProcessor;

        private ISerialPortEvents _eventHandler;

        /// <summary>
        /// Per-pin tracker holding a trigger policy and the last known line level; the constructor
        /// labels the three trackers RI, DSR and CTS.
        /// </summary>
        private SerialPinTriggerState _ringIndicatorPin;

        private SerialPinTriggerState _dsrPin;

        private SerialPinTriggerState _ctsPin;    

        /// <summary>
        /// Exit flag read and written with Interlocked: 0 lets the monitoring thread run and 1 asks
        /// it to stop. closePort sets it to 1 only around the join and puts it back to 0
        /// afterwards.
        /// </summary>
        private long _threadExitSignal;

        /// <summary>
        /// Only records settings; no port is opened and no thread is started here.
        /// </summary>
        public unsafe SerialPortListener(int responseBlockTimeMs)
        {
            _pPort = null;
            _responseBlockTimeMs = responseBlockTimeMs;
            _mutex = "SerialPortListener mutex";
            _eventProcessor = null;
            _eventHandler = null;
            _ringIndicatorPin = new SerialPinTriggerState("RI");
            _dsrPin = new SerialPinTriggerState("DSR");
            _ctsPin = new SerialPinTriggerState("CTS");       
            _threadExitSignal = 0;
        }

        private void releaseResources()
        {
            closePort();
        }

        /// <summary>
        /// Returns true both when a new thread starts and when one is already running. Throws if no
        /// port is open, and wraps any start failure in a message built from the
        /// SerialPortErrorListenerFails string with the original message as its argument.
        /// </summary>
        public bool beginMonitoringEvents(MessageBundle messages, LogWindow pLogWindow)
        {
            Monitor.Enter(_mutex);
            try
            {
                if (!isPortOpenImpl())
                {
                    throw new Exception("Error: You must open an existing COM -port before starting the event monitoring loop.");
                }
                //
                // Event monitoring thread already running: 
                //
                if (_eventProcessor != null)
                {
                    return true;
                }
                try
                {
                    // The exit flag is zeroed before the thread exists, so a thread started after
                    // an earlier close does not see a stale 1 and quit at once.
                    Thread eventProcessor;
                    // Clear the exit signal before instantiating a new thread of execution.
                    Interlocked.Exchange(ref _threadExitSignal, 0L);
                    eventProcessor = new Thread(serialPortEventHandlerThreadFunc);
                    _eventProcessor = eventProcessor;
                    _eventProcessor.Name = "Serial Port Listener Thread";
                    //
                    // Syncrhonize the trigger -pin states to the actual COM -port pin states and start the thread:
                    // 
                    syncPinStatesToComPortState();
                    // The log window is handed to the thread function as its start parameter.
                    _eventProcessor.Start(pLogWindow);
                    return true;
                }
                catch (Exception ex)
                {
                    string errorMsg;
                    errorMsg = string.Format(
                        messages.getLocalizedString("SerialPortErrorListenerFails"),
                        ex.Message
                    );
                    //
                    // The monitoring thread did not start, so clear the thread object:
                    // 
                    if (_eventProcessor != null)
                    {
                        _eventProcessor = null;
                    }
                    // The original exception is replaced, so only its Message survives in the new
                    // one.
                    throw new Exception(errorMsg);
                }
            }
            finally
            {
                Monitor.Exit(_mutex);
            }
        }

        public bool isEventMonitoringStarted()
        {
            Monitor.Enter(_mutex);
            try
            {
                return isPortOpenImpl() && _eventProcessor != null;
            }
            finally
            {
                Monitor.Exit(_mutex);
            }
        }

        /// <summary>
        /// Order matters: the pending comm wait is cancelled before the exit flag is raised, so a
        /// thread blocked in that wait can wake and see the flag, and the join happens while the
        /// lock is still held. With no port or thread present, the call only clears the handler and
        /// resets the pin triggers, so repeated calls and Dispose after closePort just do that
        /// again.
        /// </summary>
        public unsafe void closePort()
        {
            Monitor.Enter(_mutex);
            WinSerialPort pPort;
            Thread eventProcessor;
            try
            {
                //
                // Cancel the Win32 'WaitCommEvent' using the port handle
                //
                pPort = _pPort;
                // Cancelling is skipped when no thread exists, since nothing would be waiting.
                if (pPort != null && _eventProcessor != null)
                {
                    Helpers.cancelCommMonitor(pPort);
                }
                //
                // Signal the 'eventProcessor' thread to exit:
                //
                Interlocked.Exchange(ref _threadExitSignal, 1L);
                //
                // Wait for the thread and clear the handle
                //
                eventProcessor = _eventProcessor;
                if (eventProcessor != null)
                {
                    // Blocks until the thread ends while _mutex is still held. spinWaitOnMutex
                    // gives up once the flag is 1, which lets a thread waiting for this lock
                    // return instead of blocking forever.
                    eventProcessor.Join();
                    _eventProcessor = null;
                }           
                //
                // Reset the exit signal for the next monitoring thread:
                //
                Interlocked.Exchange(ref _threadExitSignal, 0L);
                //
                // set flags & close the port:
                //
                pPort = _pPort;
                if (pPort != null)
                {
                    // Pending events are cleared before the monitor is detached and the handle is
                    // disposed.
                    Helpers.clearPendingComEvents(pPort);
                    //
                    // Disconnect the event-emitter and release the port handle: 
                    //
                    WinSerialPort port = _pPort;
                    if (port != null)
                    {
                        Helpers.removeCommMonitor(port);
                        port.Dispose();
                    }
                    _pPort = null;
                }
                _eventHandler = null;
                // Each pin tracker is disabled and reset, so the next session starts from the
                // policies given to configurePinTriggers, not from these.
                _ringIndicatorPin.disableAndResetPinTrigger();
                _dsrPin.disableAndResetPinTrigger();
                _ctsPin.disableAndResetPinTrigger();
            }
            finally
            {
                Monitor.Exit(_mutex);
            }
        }

        public bool isPortOpen()
        {
            Monitor.Enter(_mutex);
            try
            {
                return isPortOpenImpl();
            }
            finally
            {
                Monitor.Exit(_mutex);
            }
        }

        public bool isPortClosed()
        {
            return !isPortOpen();
        }

        public SerialEventTriggerPolicy getRingIndicatorPinTriggerPolicy()
        {
            Monitor.Enter(_mutex);
            try
            {
                return _ringIndicatorPin.getTriggerPolicy();
            }
            finally
            {
                Monitor.Exit(_mutex);
            }
        }

        public SerialEventTriggerPolicy getDsrPinTriggerPolicy()
        {
            Monitor.Enter(_mutex);
            try
            {
                return _dsrPin.getTriggerPolicy();
            }
            finally
            {
                Monitor.Exit(_mutex);
            }
        }

        public SerialEventTriggerPolicy getCtsPinTriggerPolicy()
        {
            Monitor.Enter(_mutex);
            try
            {
                return _ctsPin.getTriggerPolicy();
            }
            finally
            {
                Monitor.Exit(_mutex);
            }
        }

        /// <summary>
        /// All three policies are read under one lock, so they form a consistent snapshot, unlike
        /// three separate getter calls.
        /// </summary>
        public SerialPortTriggers getPinTriggerPolicies()
        {
            Monitor.Enter(_mutex);
            try
            {
                return new SerialPortTriggers(
                    _ringIndicatorPin.getTriggerPolicy(),
                    _dsrPin.getTriggerPolicy(),
                    _ctsPin.getTriggerPolicy()
                );

            }
            finally
            {
                Monitor.Exit(_mutex);
            }
        }

        /// <summary>
        /// False whenever the port is closed, whatever the configured policies; otherwise true if
        /// at least one pin's policy is not kDisabled.
        /// </summary>
        public bool isAnyPinTriggerEnabled()
        {
            Monitor.Enter(_mutex);
            try
            {
                return isPortOpenImpl()
                    && (_ringIndicatorPin.getTriggerPolicy() != SerialEventTriggerPolicy.kDisabled
                        || _dsrPin.getTriggerPolicy() != SerialEventTriggerPolicy.kDisabled
                        || _ctsPin.getTriggerPolicy() != SerialEventTriggerPolicy.kDisabled);
            }
            finally
            {
                Monitor.Exit(_mutex);
            }
        }

        /// <summary>
        /// Unlike isAnyPinTriggerEnabled and isCtsPinTriggerEnabled, this check and the other
        /// pin-enabled checks ignore whether the port is open.
        /// </summary>
        public bool isRingIndicatorPinEnabled()
        {
            Monitor.Enter(_mutex);
            try
            {
                return _ringIndicatorPin.getTriggerPolicy() != SerialEventTriggerPolicy.kDisabled;
            }
            finally
            {
                Monitor.Exit(_mutex);
            }
        }

        public bool isDsrPinEnabled()
        {
            Monitor.Enter(_mutex);
            try
            {
                return _dsrPin.getTriggerPolicy() != SerialEventTriggerPolicy.kDisabled;
            }
            finally
            {
                Monitor.Exit(_mutex);
            }
        }

        public bool isCtsPinEnabled()
        {
            Monitor.Enter(_mutex);
            try
            {
                return _ctsPin.getTriggerPolicy() != SerialEventTriggerPolicy.kDisabled;
            }
            finally
            {
                Monitor.Exit(_mutex);
            }
        }

        /// <summary>
        /// Uses the tracker's last synced level, not a fresh query of the port.
        /// </summary>
        public bool isRingIndicatorPinInActiveState()
        {
            Monitor.Enter(_mutex);
            try
            {
                return isPinCurrentlyInActiveState(_ringIndicatorPin);
            }
            finally
            {
                Monitor.Exit(_mutex);
            }
        }

        public bool isDsrPinInActiveState()
        {
            Monitor.Enter(_mutex);
            try
            {
                return isPinCurrentlyInActiveState(_dsrPin);
            }
            finally
            {
                Monitor.Exit(_mutex);
            }
        }

        public bool isCtsPinInActiveState()
        {
            Monitor.Enter(_mutex);
            try
            {
                return isPinCurrentlyInActiveState(_ctsPin);
            }
            finally
            {
                Monitor.Exit(_mutex);
            }
        }

        public bool isCtsPinTriggerEnabled()
        {
            Monitor.Enter(_mutex);
            try
            {
                return isPortOpenImpl() && _ctsPin.getTriggerPolicy() != SerialEventTriggerPolicy.kDisabled;
            }
            finally
            {
                Monitor.Exit(_mutex);
            }
        }

        /// <summary>
        /// Any exception from the enumeration yields null rather than an empty array, so callers
        /// must handle both.
        /// </summary>
        public static string[] getSupportedSerialPorts()
        {
            try
            {
                return SerialPort.GetPortNames();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool isSerialPortSupported(string portName)
        {
            if (string.IsNullOrWhiteSpace(portName))
            {
                return false;
            }
            // After trimming, the comparison is exact and case-sensitive: " COM3 " matches COM3,
            // but "com3" does not.
            portName = portName.Trim();
            int i;
            string[] supportedSerialPorts = getSupportedSerialPorts();
            if (supportedSerialPorts != null)
            {
                int num = supportedSerialPorts.Length;
                if (num != 0)
                {
                    for (i = 0; i < num; i++)
                    {
                        if (supportedSerialPorts[i].Equals(portName))
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Tries for the lock in 10 ms attempts and checks the exit flag after each one. Returns
        /// true only with the lock held, which the caller must then release. If the flag is 1, it
        /// releases any lock just taken and returns false, as it also does on any exception.
        /// </summary>
        private bool spinWaitOnMutex(string mutex)
        {
            bool lockTaken = false;
            try
            {
                while (!lockTaken)
                {
                    lockTaken = false;
                    Monitor.TryEnter(mutex, 10, ref lockTaken);
                    if (Interlocked.Read(ref _threadExitSignal) != 0L)
                    {
                        if (lockTaken)
                        {
                            lockTaken = false;
                            Monitor.Exit(mutex);
                        }
                        return false;
                    }
                }
                return lockTaken;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the three policies from the settings; it takes no lock itself.
        /// </summary>
        private void configurePinTriggers(SerialPortSettings settings)
        {
            _ringIndicatorPin.setTriggerPolicy(settings.getRingIndicatorPinTrigger());
            _dsrPin.setTriggerPolicy(settings.getDsrPinTrigger());
            _ctsPin.setTriggerPolicy(settings.getCtsPinTrigger());
        }

        /// <summary>
        /// A query result of -1 counts as a failure, but each result, -1 included, is still passed
        /// to its tracker. Returns true only if all three queries succeed, and false when no port
        /// is set. Example: RI 0, DSR -1 and CTS 1 give riErr 0 and dsrErr 1, so 0 + 1 == 0 is
        /// false. Takes no lock; beginMonitoringEvents calls it under _mutex.
        /// </summary>
        private unsafe bool syncPinStatesToComPortState()
        {
            if (_pPort != null)
            {
                int ctsState, riState, dsrState;

                riState = Helpers.queryRingIndicatorPinState(_pPort);
                _ringIndicatorPin.syncToActualPinState(riState);
                int riErr = riState == -1 ? 1 : 0;

                dsrState = Helpers.queryDsrPinState(_pPort);
                _dsrPin.syncToActualPinState(dsrState);
                int dsrErr = (dsrState == -1 ? 1 : 0) + riErr;

                ctsState = Helpers.queryCtsPinState(_pPort);
                _ctsPin.syncToActualPinState(ctsState);
                return (ctsState == -1 ? 1 : 0) + dsrErr == 0;
            }
            return false;
        }

        /// <summary>
        /// Maps the stored level to on or off by policy: under kSignalHighIsOn any level other than
        /// PIN_LOW is active, under kSignalLowIsOn only PIN_LOW is, and any other policy, kDisabled
        /// included, reports inactive.
        /// </summary>
        private bool isPinCurrentlyInActiveState(SerialPinTriggerState pin)
        {
            var policy = pin.getTriggerPolicy();
            if (policy == SerialEventTriggerPolicy.kSignalHighIsOn)
            {
                return pin.getCurrentPinState() != SerialPinTriggerState.PIN_LOW;
            }
            if (policy == SerialEventTriggerPolicy.kSignalLowIsOn)
            {
                return pin.getCurrentPinState() == SerialPinTriggerState.PIN_LOW;
            }
            return false;
        }

        /// <summary>
        /// Takes no lock; the public callers wrap it in _mutex.
        /// </summary>
        private unsafe bool isPortOpenImpl()
        {
            return _pPort != null && Helpers.isPortOpen(_pPort);
        }

        /// <summary>
        /// The disposing flag is ignored: both paths run the same closePort teardown.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            releaseResources();
        }

        /// <summary>
        /// Runs the full teardown and suppresses finalization of this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
