/*
 * Holds the cloud upload options as plain fields with getters and setters. A new instance starts
 * disabled, with empty server, account and weld fields and with the default sensor id and common
 * secret. clone makes a shallow copy through MemberwiseClone, which is enough because every field
 * is a bool or a string. The weld id postfix tag has a setter but no getter and is read only
 * through getTaggedWeldIdentifier.
 */
namespace IXVAVIO
{
    // Account and request parameters of the cloud upload of exported WebM videos, persisted by AppConfig.
    // The server address comes from the settings; the names of the request parameters are fixed here and must be the
    // ones the server expects.
    public class CloudUploadSettings
    {
        /// <summary>
        /// These defaults are public static fields read by the constructor, so a new instance takes
        /// whatever value they hold at that moment.
        /// </summary>
        public static string kDefaultSensorId = "SENSOR001";
        public static string kDefaultCommonSecret = "capture-h-upload";
        public static string kHeaderSensorId = "sensorId";
        public static string kHeaderWeldId = "weldId";
        public static string kHeaderDateTakenTimestamp = "dateTaken";
        public static string kHeaderRequestTimestamp = "requestTimestamp";
        public static string kHeaderChecksum = "checksum";

        private bool _bEnabled;
        private string _serverUrl;
        private string _username;
        private string _password;
        private string _sensorId;
        private string _weldId;
        private string _weldIdPostfixTag;
        private string _commonSecret;

        public CloudUploadSettings()
        {
            _bEnabled = false;
            _serverUrl = "";
            _username = "";
            _password = "";
            _sensorId = kDefaultSensorId;
            _weldId = "";
            // The tag starts empty, so getTaggedWeldIdentifier returns the bare weld id until a
            // tag is set.
            _weldIdPostfixTag = "";
            _commonSecret = kDefaultCommonSecret;
        }

        public CloudUploadSettings clone()
        {
            return (CloudUploadSettings)MemberwiseClone();
        }

        public bool isEnabled()                             { return _bEnabled; }
        public void setEnabled(bool bEnabled)               { _bEnabled = bEnabled; }
        public string getServerUrl()                        { return _serverUrl; }
        public void setServerUrl(string url)                { _serverUrl = url; }
        public string getUsername()                         { return _username; }
        public void setUsername(string username)            { _username = username; }
        public string getPassword()                         { return _password; }
        public void setPassword(string password)            { _password = password; }
        public string getSensorIdentifier()                 { return _sensorId; }
        public void setSensorIdentifier(string sensorId)    { _sensorId = sensorId; }
        public string getWeldIdentifier()                   { return _weldId; }
        public void setWeldIdentifier(string weldId)        { _weldId = weldId; }
        public void setWeldIdentifierPostfixTag(string tag) { _weldIdPostfixTag = tag; }
        public string getCommonRequestSecret()              { return _commonSecret; }
        public void setCommonRequestSecret(string secret)   { _commonSecret = secret; }

        // The weld identifier with the postfix of the upload (its time)
        public string getTaggedWeldIdentifier()
        {
            // A plain concatenation: weld id "W12" with tag "_1" gives "W12_1", and an empty tag
            // leaves the weld id unchanged.
            return _weldId + _weldIdPostfixTag;
        }
    }
}
