/*
 * Precision of timestamps: milliseconds or microseconds, or left undefined.
 */
namespace IXVAVIO
{
  public enum TimestampResolution : int
  {
    kUndefined,
    kMilliseconds,
    kMicroSeconds
  }
}
