/*
 * Delegates and a matching interface for video export: progress per frame with the image name, the
 * end of export with the number of frames saved, and errors with title and reason.
 */
namespace IXVAVIO
{
  public delegate void VideoExporterProgressUpdate(int frameIdx, int numOfFramesSaved, int totalNumberOfFrames, string imageName);
  public delegate void VideoExporterExportEnds(int totalNumberFramesSaved);
	public delegate void VideoExporterError(string title, string reason);

  public interface IVideoExporterEvents
	{
		void videoExporterProgressUpdate(int frameIdx, int numOfFramesSaved, int totalNumberOfFrames, string imageName);
    void videoExporterExportEnds(int totalNumberFramesSaved);
    void videoExporterError(string title, string reason);
  }
}
