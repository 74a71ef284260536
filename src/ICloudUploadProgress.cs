/*
 * Receiver of cloud upload progress as current offset and total bytes to go.
 */
namespace IXVAVIO
{
	public interface ICloudUploadProgress
	{
		void onCloudUploadProgressEvent(long offset, long totalBytesToGo);
	}
}
