/*
 * Callback delegate and notifications for auto delete updates, scan stages and deleting files.
 */
namespace IXVAVIO
{
	internal delegate void AutoDeleteCallback();

	public interface IAutoDeleteEvents
	{
		void autoDeleteUpdated();
		void autoDeleteSetScanningFolders();
		void autoDeleteSetDeletingFiles();
		void autoDeleteScanBegins();
		void autoDeleteScanEnds();
	}
}
