/*
 * Where an image came from: the camera or the image player.
 */
namespace IXVAVIO
{
  public enum VideoSource : int
  {
    kCamera,
    kImagePlayer
  }
}
