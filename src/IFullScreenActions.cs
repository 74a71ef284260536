/*
 * Actions a full screen view can request: zoom steps, fit, reset and exit, focusing the parent,
 * and scrolling in four directions.
 */
namespace IXVAVIO
{
  public interface IFullScreenActions
  {
    void actionZoomPlus();
    void actionZoomMinus();
    void actionZoomReset();
    void actionZoomFit();
    void actionZoomExit();
    void actionFocusParent();

    void actionScroll(ScrollDirection direction);

    public enum ScrollDirection : int
    {
      kUp,
      KDown,
      kLeft,
      kRight
    }
  }
}
