using System.Security;
using System.Windows.Forms;

namespace IXVAVIO
{
    // Service tool: chooses a settings file to import into the program instance's settings
    public class SettingsImport
    {
        // The chosen file, or null; throws SecurityException when the file cannot be read
        public static string showSettingsFileBrowseDialog(IWin32Window owner)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                // The filter is display text and pattern joined by '|', so only .cfg files are
                // listed.
                dialog.Filter = Module1.ReplaceCaptureBrandName("Capture-H settings") + " (*.cfg)|*.cfg";
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                {
                    return null;
                }
                // The check runs only after a file is chosen, so a cancelled dialog returns null
                // and never throws.
                if (!FileAndFolderNameService.isUserAllowedToReadFrom(dialog.FileName))
                {
                    throw new SecurityException(dialog.FileName);
                }
                return dialog.FileName;
            }
        }
    }
}
