/*
 * Notifications that the ring indicator, DSR or CTS serial line event changed its triggered state.
 */
namespace IXVAVIO
{
	public interface ISerialPortEvents
	{
    void serialPortRingIndicatorEventTriggered(bool bEventTriggered);
    void serialPortDsrEventTriggered(bool bEventTriggered);
    void serialPortCtsEventTriggered(bool bEventTriggered);

  }
}
