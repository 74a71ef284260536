/*
 * Maps CloudUploadSettings to and from single keys of the main configuration. Loading starts from
 * a new settings object, so absent keys keep its defaults. Loading gates the enabled flag by the
 * feature switch, while saving writes the flag as the object holds it.
 */
namespace IXVAVIO
{
    // Cloud upload of exported videos: CLOUD_UPLOAD_ENABLED (effective only where TOOLS_CTRL_ALLOW_CLOUD_UPLOAD allows it),
    // CLOUD_UPLOAD_SERVER_URL, CLOUD_UPLOAD_USERNAME, CLOUD_UPLOAD_PASSWORD, CLOUD_UPLOAD_SENSOR_ID, CLOUD_UPLOAD_WELD_ID
    // and CLOUD_UPLOAD_COMMON_SECRET.
    public partial class AppConfig
    {
        public CloudUploadSettings loadCloudUploadSettings()
        {
            CloudUploadSettings s = new CloudUploadSettings();
            // The feature switch defaults to false. With no TOOLS_CTRL_ALLOW_CLOUD_UPLOAD key, the
            // upload loads disabled even when CLOUD_UPLOAD_ENABLED is true.
            s.setEnabled(isCloudUploadEnabled() && isEnabled("CLOUD_UPLOAD_ENABLED", s.isEnabled()));
            s.setServerUrl(readString("CLOUD_UPLOAD_SERVER_URL", s.getServerUrl()));
            s.setUsername(readString("CLOUD_UPLOAD_USERNAME", s.getUsername()));
            s.setPassword(readString("CLOUD_UPLOAD_PASSWORD", s.getPassword()));
            s.setSensorIdentifier(readString("CLOUD_UPLOAD_SENSOR_ID", s.getSensorIdentifier()));
            s.setWeldIdentifier(readString("CLOUD_UPLOAD_WELD_ID", s.getWeldIdentifier()));
            s.setCommonRequestSecret(readString("CLOUD_UPLOAD_COMMON_SECRET", s.getCommonRequestSecret()));
            return s;
        }

        public void saveCloudUploadSettings(CloudUploadSettings s)
        {
            writeBool("CLOUD_UPLOAD_ENABLED", s.isEnabled());
            // Each call rewrites the file. Line breaks in a value are dropped or turned into
            // spaces, so every value stays on one line.
            WriteSetting("CLOUD_UPLOAD_SERVER_URL", s.getServerUrl(), null, true);
            WriteSetting("CLOUD_UPLOAD_USERNAME", s.getUsername(), null, true);
            WriteSetting("CLOUD_UPLOAD_PASSWORD", s.getPassword(), null, true);
            WriteSetting("CLOUD_UPLOAD_SENSOR_ID", s.getSensorIdentifier(), null, true);
            WriteSetting("CLOUD_UPLOAD_WELD_ID", s.getWeldIdentifier(), null, true);
            WriteSetting("CLOUD_UPLOAD_COMMON_SECRET", s.getCommonRequestSecret(), null, true);
        }
    }
}
