/*
 * Reads and writes the auto-delete settings through the shared key store of AppConfig. Loading
 * starts from a new AutoDeleteSettings, so any missing or unreadable key keeps that object's
 * default. Saving is split into three calls that write separate groups of keys, so each caller
 * rewrites only the keys it owns.
 */
using System;

namespace IXVAVIO
{
    // Auto-delete of old recordings: AUTO_DELETE_ENABLED, AUTO_DELETE_RATE_FILES_SEC, AUTO_DELETE_RECURSIVE,
    // AUTO_DELETE_AGE_DAYS and AUTO_DELETE_FOLDERS (separated by '|'). The base folder is the recordings' folder,
    // which is also the folder scanned when none are saved.
    public partial class AppConfig
    {
        private static readonly char kFolderSeparator = '|';

        public AutoDeleteSettings loadAutoDeleteSettings()
        {
            AutoDeleteSettings s = new AutoDeleteSettings();
            // Getting the base path may load and cache the video recording settings on first use.
            string basePath = getVideoRecSettings().getBasePath();
            s.setEnabled(isEnabled("AUTO_DELETE_ENABLED", s.isEnabled()));
            s.setRateFilesSecond(readInt("AUTO_DELETE_RATE_FILES_SEC", s.getRateFilesSecond()));
            s.setRecursive(isEnabled("AUTO_DELETE_RECURSIVE", s.isRecursive()));
            s.setAgeLimitDays(readInt("AUTO_DELETE_AGE_DAYS", s.getAgeLimitDays()));
            s.setBaseFolderPath(basePath);
            // A missing key yields the base folder alone. RemoveEmptyEntries turns "a||b|" into a
            // and b, and an empty saved value yields no folders.
            s.setFolders(readString("AUTO_DELETE_FOLDERS", basePath).Split(new char[] { kFolderSeparator }, StringSplitOptions.RemoveEmptyEntries));
            return s;
        }

        public void saveAutoDeleteEnable(bool bEnabled)
        {
            writeBool("AUTO_DELETE_ENABLED", bEnabled);
        }

        public void saveAutoDeleteEnableAndRate(AutoDeleteSettings s)
        {
            writeBool("AUTO_DELETE_ENABLED", s.isEnabled());
            writeNumber("AUTO_DELETE_RATE_FILES_SEC", s.getRateFilesSecond());
        }

        public void saveAutoDeleteExtraOptions(AutoDeleteSettings s)
        {
            writeBool("AUTO_DELETE_RECURSIVE", s.isRecursive());
            writeNumber("AUTO_DELETE_AGE_DAYS", s.getAgeLimitDays());
            // The '|' join mirrors the split in loadAutoDeleteSettings.
            WriteSetting("AUTO_DELETE_FOLDERS", string.Join(kFolderSeparator.ToString(), s.getAllFolders()), null, true);
        }
    }
}
