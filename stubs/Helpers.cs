// Stands in for the serial port helper functions of the native helper library (SetCommMask,
// WaitCommEvent, PurgeComm and GetCommModemStatus on a WinSerialPort); they forward to the
// WinSerialPort stand-in and its simulated pins. Pin queries give -1 on error, 0 low, 1 high.
namespace IXVAVIO
{
    public static class Helpers
    {
        // Arms the port to report the pin events of the mask
        public static void setCommMonitor(WinSerialPort port, uint eventMask)
        {
            port.setCommMask(eventMask);
        }

        public static void removeCommMonitor(WinSerialPort port)
        {
            port.setCommMask(0);
        }

        // Waits for armed pin events; returns them, or 0 on timeout or cancel
        public static uint waitCommEvent(WinSerialPort port, int timeoutMs)
        {
            return port.waitCommEvent(timeoutMs);
        }

        // Wakes a thread blocked in waitCommEvent
        public static void cancelCommMonitor(WinSerialPort port)
        {
            port.cancelWait();
        }

        public static void clearPendingComEvents(WinSerialPort port)
        {
            port.purge();
        }

        public static int queryRingIndicatorPinState(WinSerialPort port)
        {
            return port.getPinLevel(WinSerialPort.EV_RING);
        }

        public static int queryDsrPinState(WinSerialPort port)
        {
            return port.getPinLevel(WinSerialPort.EV_DSR);
        }

        public static int queryCtsPinState(WinSerialPort port)
        {
            return port.getPinLevel(WinSerialPort.EV_CTS);
        }

        public static bool isPortOpen(WinSerialPort port)
        {
            return port.isOpen();
        }
    }
}
