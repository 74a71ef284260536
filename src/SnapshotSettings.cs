/*
 * Holds snapshot options in public fields with constructor defaults: a preview flag, a target
 * folder, an image format name and a flag for reducing high-dynamic-range images to 8 bit. clone
 * and updateFrom copy every field. mergeSettingsFrom copies every field except the folder path, so
 * each holder keeps its own location.
 */
namespace IXVAVIO
{
    public class SnapshotSettings
    {
        public static string DEFAULT_SNAPSHOT_PATH = "C:\\DranoRio\\Snapshots";

        private const string kDefaultImageFormat = "jpg";

        public bool _showSnapshotPreview;
        public string _snapshotsPath;
        public string _imageFormat;
        public bool _bConvertHighDynamicRangeTo8Bit;

        public SnapshotSettings()
        {
            _showSnapshotPreview = false;
            _snapshotsPath = DEFAULT_SNAPSHOT_PATH;
            _imageFormat = kDefaultImageFormat;
            _bConvertHighDynamicRangeTo8Bit = false;
        }


        public SnapshotSettings clone()
        {
            SnapshotSettings newSettings = new SnapshotSettings();
            newSettings.updateFrom(this);
            return newSettings;
        }


        // Use explicit update. Handles dealing with chars/strings:
        public SnapshotSettings updateFrom(SnapshotSettings from)
        {
            // string.Copy throws ArgumentNullException on a null argument, so the source path and
            // format must be non-null here.
            _snapshotsPath = string.Copy(from._snapshotsPath);
            _imageFormat = string.Copy(from._imageFormat);
            _showSnapshotPreview = from._showSnapshotPreview;
            _bConvertHighDynamicRangeTo8Bit = from._bConvertHighDynamicRangeTo8Bit;
            return this;
        }


        public SnapshotSettings mergeSettingsFrom(SnapshotSettings other)
        {
            _showSnapshotPreview = other._showSnapshotPreview;
            // Unlike updateFrom, a null format is carried over as null instead of throwing.
            _imageFormat = other._imageFormat == null ? null : string.Copy(other._imageFormat);

            _bConvertHighDynamicRangeTo8Bit = other._bConvertHighDynamicRangeTo8Bit;

            return this;
        }


    }
}
