namespace IXVAVIO
{
    // A video capture device of Windows (a webcam): the name shown to the user and the symbolic link that opens it.
    public class WinCaptureDevice
    {
        private string _friendlyName;
        private string _symbolicLink;

        public WinCaptureDevice(string friendlyName, string symbolicLink)
        {
            _friendlyName = friendlyName;
            _symbolicLink = symbolicLink;
        }

        public string getFriendlyName()
        {
            return _friendlyName;
        }

        public string getSymbolicLink()
        {
            return _symbolicLink;
        }

        public WinCaptureDevice clone()
        {
            return new WinCaptureDevice(_friendlyName, _symbolicLink);
        }

        public override string ToString()
        {
            return _friendlyName;
        }
    }
}
