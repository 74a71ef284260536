/*
 * Notification that a grayscale bar, given by its id, changed value.
 */
namespace IXVAVIO
{
  public interface IHistogramUiEvents
  {
    void onGrayscaleBarValueChanged(int barId, int value);
  }
}
