/*
 * Notification raised when the user clicks the video window's close button.
 */
namespace IXVAVIO
{
  public interface IVideoWindowFormEvents
	{
    void onUserClickedWindowClose();
  }
}
