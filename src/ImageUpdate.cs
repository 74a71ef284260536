/*
 * Delegates that deliver a display image with timestamp and source, fetch a bitmap, or decide
 * whether to skip a frame.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Imaging;
using IXVAVIO;

namespace IXVAVIO
{
  public delegate void ImageUpdate(DispBufImg img, DateTime timestamp, bool bGrayscale, VideoSource source);
  public delegate DispBufImg ImageUpdateGetBitmap(bool bIsTheImagePlayer);
  public delegate bool ImageUpdateShouldSkipFrame(bool bIsTheImagePlayer);
}
