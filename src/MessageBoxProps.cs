using System.Windows.Forms;

namespace IXVAVIO
{
    // Buttons, icon and default button of a message box
    public class MessageBoxProps
    {
        /// <summary>
        /// Defaults give a plain OK box with no icon and the first button as default.
        /// </summary>
        public MessageBoxButtons buttons = MessageBoxButtons.OK;
        public MessageBoxIcon icon = MessageBoxIcon.None;
        public MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1;
    }
}
