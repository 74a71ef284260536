/*
 * Ways a serial line signal can trigger an event, plus the delegate that handles it.
 */
namespace IXVAVIO
{
  public enum SerialEventTriggerPolicy : int
  {
    kDisabled,
    kSignalHighIsOn,
    kSignalLowIsOn,
    kRisingEdge,
    kRisingEdgeToggles,
    kFallingEdge,
    kFallingEdgeToggles
  }

	public delegate void SerialPortEventTriggerHandler(bool bEventTriggered);
}
