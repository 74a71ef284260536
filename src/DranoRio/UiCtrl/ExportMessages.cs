using System;
using System.Windows.Forms;

namespace IXVAVIO
{
    // Message boxes of the export dialog
    public class ExportMessages : UiMessages
    {
        public ExportMessages(MessageBundle pBundle)
            : base(pBundle)
        {
        }

        public DialogResult showCreateMissingFolderQuestion(IWin32Window pParent, string folderPath)
        {
            return showQuestion(pParent,
                new CaptionKey("SnapshotQuestionTitleCreateFolder"),
                new MessageKey("SnapshotQuestionCreateFolder"),
                MessageBoxButtons.YesNo,
                folderPath);
        }

        public void showInvalidVideoNameError(IWin32Window pParent, MessageKey msg)
        {
            showError(pParent, new CaptionKey("MainErrorTitleVideoExport"), msg);
        }

        public void showInvalidVideoNameError(IWin32Window pParent, Exception ex)
        {
            showError(pParent, new CaptionKey("MainErrorTitleVideoExport"), ex);
        }

        public void showExportRangeError(IWin32Window pParent)
        {
            showError(pParent, new CaptionKey("MainErrorTitleVideoExport"), new MessageKey("ExportErrorRangeInvalid"));
        }

        public DialogResult showOverwriteVideoQuestion(IWin32Window pParent, string videoFile)
        {
            return showQuestion(pParent,
                new CaptionKey("ExportQuestionTitleOverwrite"),
                new MessageKey("ExportQuestionOverwriteVideo"),
                MessageBoxButtons.YesNo,
                videoFile);
        }
    }
}
