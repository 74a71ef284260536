using System;
using System.Windows.Forms;

namespace IXVAVIO
{
    // Message boxes of the export dialog; it asks to create a missing folder as the snapshot does
    public class ExportMessages : SnapshotMessages
    {
        public ExportMessages(MessageBundle pBundle)
            : base(pBundle)
        {
        }

        /// <summary>
        /// Both overloads use the video export caption; one shows a message key, the other an
        /// exception.
        /// </summary>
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

        /// <summary>
        /// Returns the button chosen from Yes/No, and passes videoFile along with the overwrite
        /// message.
        /// </summary>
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
