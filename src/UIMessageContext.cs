/*
 * Pairs a UiMessages API with the parent window that dialogs should use, so both travel together
 * as one object; it only stores and returns them as given.
 */
using System.Windows.Forms;

/// <summary>
///ixvavio.commons.utilities.messages.UIMessageContext namespace
/// </summary>
namespace IXVAVIO
{
    public class UIMessageContext
    {
        private UiMessages _uiMessageApi;
        private IWin32Window _pParentWindow;


        public UIMessageContext(UiMessages msgApi, IWin32Window pWnd)
        {
            this._uiMessageApi = msgApi;
            this._pParentWindow = pWnd;
        }


        public UiMessages getMessageApi()
        {
            return this._uiMessageApi;
        }

        public IWin32Window getParentWindow()
        {
            return this._pParentWindow;
        }

    }
}
