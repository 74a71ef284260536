/*
 * Output video formats: VP8 in WebM or uncompressed AVI.
 */
namespace IXVAVIO
{
  public enum VideoFormat : int
  {
    kVp8VideoInWebM,
    kUncompressedAvi
  }
}
