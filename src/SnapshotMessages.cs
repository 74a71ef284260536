/*
 * Holds the three dialogs of the snapshot feature on top of UiMessages. One dialog asks whether to
 * create a missing folder and returns the answer; the other two report a saved or failed file
 * under its own caption.
 */
using System.Windows.Forms;

namespace IXVAVIO
{
    public class SnapshotMessages : UiMessages
    {
        public SnapshotMessages(MessageBundle pBundle)
            : base(pBundle)
        {
        }

        /// <summary>
        /// Yes and No only; the folder path is the format argument of the question.
        /// </summary>
        public DialogResult showCreateMissingFolderQuestion(IWin32Window pParent, string folderPath)
        {
            return showQuestion(pParent,
                new CaptionKey("SnapshotQuestionTitleCreateFolder"),
                new MessageKey("SnapshotQuestionCreateFolder"),
                MessageBoxButtons.YesNo,
                folderPath);
        }

        public void showSnapshotSaveSuccessInfo(IWin32Window pParent, string filename)
        {
            showInfo(pParent,
                new CaptionKey("SnapshotTitleFileSaveSuccess"),
                new MessageKey("SnapshotFileSaveSuccess"), filename);
            
        }

        public void showSnapshotSaveFailsError(IWin32Window pParent, string filename)
        {
            showError(pParent,
                new CaptionKey("SnapshotErrorTitleFileSaveFails"),
                new MessageKey("SnapshotErrorFileSaveFails"), filename);
        }
    }
}
