namespace IXVAVIO
{
	public interface ICloudUploadProgress
	{
		void onCloudUploadProsessEvent(long offset, long totalBytesToGo);
	}
}
