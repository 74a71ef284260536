/*
 * Main form services for other components: its form and image panel containers, the image player's
 * trackbar, analysis switch and input, and camera settings.
 */
using System.Windows.Forms;

namespace IXVAVIO
{
	public interface IMainFormUI 
	{
		Form MainForm { get; }
		Panel ImgPanelContainer { get; }
		Control ImgPreviewPanelContainer { get; }
		void imagePlayerTurnOffAnalysis();
		void imagePlayerSetTrackBarRange(int minValue, int maxValue);
		void imagePlayerSetTrackBarPos(int position);
		int imagePlayerGetTrackBarPos();
		bool isImagePlayerVisible();
		IVideoBuffer imagePlayerGetInput();
		string getUiVideoFolderTag();
		void showVideoRecSettings(object sender);
		CameraSettings getCameraSettings();

		/// <summary>
		/// Messages for the user, and a callback with the reason the export dialog closed.
		/// </summary>
		MessageBundle getMessageBundle();
		void onExportDialogClosed(CloseReason closeReason);
	}
}
