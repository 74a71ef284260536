using System;
using System.Threading;

namespace IXVAVIO
{
    public partial class SerialPortListener
    {
        // How long the listener thread blocks waiting for pin events before it checks its exit signal
        private int _responseBlockTimeMs;

        // Opens the COM -port of the settings, arms its pin events and sets the pin trigger policies.
        // Returns null on success, else the error text.
        public string openPort(ISerialPortEvents eventHandler, SerialPortSettings settings, MessageBundle messages)
        {
            Monitor.Enter(_mutex);
            try
            {
                closePort();
                string comPort = settings.getComPort();
                try
                {
                    _pPort = new WinSerialPort(comPort);
                    Helpers.setCommMonitor(_pPort, Module1.ApplySerialEventMask(settings, 0u));
                }
                catch (Exception ex)
                {
                    closePort();
                    return string.Format(messages.getLocalizedString("ExternalControlErrorComPortMsg"), comPort)
                           + "\r\n" + ex.Message;
                }
                configurePinTriggers(settings);
                _eventHandler = eventHandler;
                return null;
            }
            finally
            {
                Monitor.Exit(_mutex);
            }
        }

        // Listener thread: waits for pin events, runs the new pin levels through the pin trigger states
        // and reports the resulting signals (not "no action") to the event handler
        private void serialPortEventHandlerThreadFunc(object logWindow)
        {
            LogWindow logWin = logWindow as LogWindow;
            WinSerialPort port = _pPort;
            while (Interlocked.Read(ref _threadExitSignal) == 0L)
            {
                if (Helpers.waitCommEvent(port, _responseBlockTimeMs) == 0u)
                {
                    continue;
                }
                //
                // closePort() holds the mutex while it waits for this thread, so give up when it signals exit
                //
                if (!spinWaitOnMutex(_mutex))
                {
                    break;
                }
                SerialPinTriggerState.Signal ri, dsr, cts;
                ISerialPortEvents handler;
                try
                {
                    ri = _ringIndicatorPin.updateAndGenerateTrigger(Helpers.queryRingIndicatorPinState(port), logWin);
                    dsr = _dsrPin.updateAndGenerateTrigger(Helpers.queryDsrPinState(port), logWin);
                    cts = _ctsPin.updateAndGenerateTrigger(Helpers.queryCtsPinState(port), logWin);
                    handler = _eventHandler;
                }
                finally
                {
                    Monitor.Exit(_mutex);
                }
                if (handler == null)
                {
                    continue;
                }
                try
                {
                    if (ri != SerialPinTriggerState.Signal.kNoAction)
                    {
                        handler.serialPortRingIndicatorEventTriggered(SerialPinTriggerState.signalToBool(ri));
                    }
                    if (dsr != SerialPinTriggerState.Signal.kNoAction)
                    {
                        handler.serialPortDsrEventTriggered(SerialPinTriggerState.signalToBool(dsr));
                    }
                    if (cts != SerialPinTriggerState.Signal.kNoAction)
                    {
                        handler.serialPortCtsEventTriggered(SerialPinTriggerState.signalToBool(cts));
                    }
                }
                catch (Exception ex)
                {
                    // e.g. the main window is already gone
                    LogWindow.logMsg(logWin, "Serial Port: event handler failed: " + ex.Message);
                }
            }
        }
    }
}
