using System;
using System.Windows.Forms;

namespace IXVAVIO
{
    // An error message prepared by the caller and shown by the code that finds the error
    public class MessageBoxMessage : IDisposable
    {
        private IWin32Window _owner;
        private string _text;
        private string _title;

        /// <summary>
        /// Holds the owner, text and title until the code that finds the error calls showErrorBox.
        /// </summary>
        public MessageBoxMessage(IWin32Window owner, string text, string title)
        {
            _owner = owner;
            _text = text;
            _title = title;
        }

        // Shows the message with the detail appended
        public void showErrorBox(string detail)
        {
            // The detail is joined with no separator, so any spacing must already end the prepared
            // text.
            MessageBox.Show(_owner, _text + detail, _title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Only drops the owner reference. A later showErrorBox still works, with no owner window.
        /// </summary>
        public void Dispose()
        {
            _owner = null;
        }
    }
}
