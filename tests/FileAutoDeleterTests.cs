/*
 * Checks that FileAutoDeleter removes recordings older than the age limit from the configured
 * folders. The file helper creates a small file whose creation and write times lie the given
 * number of days back. The test builds a temporary tree, starts the deleter with recursive
 * scanning and waits until the old sub-folder is gone. It then disposes the deleter and checks
 * which files remain, and the tree is removed even when an assertion fails.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace IXVAVIO.Tests
{
    // Auto-delete of old recordings: FileAutoDeleter with its FileDeleteThread, by AutoDeleteSettings
    public class FileAutoDeleterTests
    {
        private static readonly MessageBundle kMessages = new MessageBundle(new ActiveLocale(), new ActiveLocale().getLocalizedResources());

        /// <summary>
        /// Ignores every progress callback, because the test looks only at the files afterwards.
        /// </summary>
        private class NoEvents : IAutoDeleteEvents
        {
            public void autoDeleteUpdated() { }
            public void autoDeleteSetScanningFolders() { }
            public void autoDeleteSetDeletingFiles() { }
            public void autoDeleteScanBegins() { }
            public void autoDeleteScanEnds() { }
        }

        private static string file(string dir, string name, int ageDays)
        {
            string path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "x");
            File.SetCreationTime(path, DateTime.Now.AddDays(-ageDays));
            File.SetLastWriteTime(path, DateTime.Now.AddDays(-ageDays));       // Mono gives the write time as creation time
            return path;
        }

        // Recordings (media files and settings logs) older than the limit go, in sub-folders too, and so do the
        // emptied sub-folders; newer recordings, other files and the base folder stay
        [Fact]
        public void oldRecordingsAreDeleted()
        {
            string dir = Path.Combine(Path.GetTempPath(), "autodel" + Guid.NewGuid().ToString("N"));
            string oldVideo = file(dir, "old.webm", 3);
            string oldLog = file(dir, "capture_information.txt", 3);
            string oldImage = file(Path.Combine(dir, "sub"), "old.TIF", 3);
            string newVideo = file(dir, "new.webm", 0);
            string oldOther = file(dir, "notes.doc", 3);
            try
            {
                Configuration.getMainConfiguration(9304);      // the deleter thread asks for the instance's data folder
                AutoDeleteSettings settings = new AutoDeleteSettings();
                settings.setEnabled(true);
                settings.setRateFilesSecond(50);
                // With a one-day limit, the files aged 3 days qualify and the file aged 0 days
                // does not.
                settings.setAgeLimitDays(1);
                settings.setRecursive(true);
                settings.setBaseFolderPath(dir);
                // A folder that does not exist is listed too, and the scan of the other folders
                // must still end without a critical error.
                settings.setFolders(new string[] { dir, Path.Combine(dir, "missing") });
                using (FileAutoDeleter deleter = new FileAutoDeleter(VideoRecorder.getSupportedMediaFileTypes(), settings, new NoEvents(), null, kMessages))
                {
                    // The removal of the sub-folder marks the scan as done; after 100 polls of 100
                    // ms the wait gives up and the assertions below fail.
                    for (int i = 0; i < 100 && Directory.Exists(Path.Combine(dir, "sub")); i++)
                        Thread.Sleep(100);
                    Assert.False(deleter.wasCriticalErrorDetected());
                }

                Assert.False(File.Exists(oldVideo));
                Assert.False(File.Exists(oldLog));
                Assert.False(File.Exists(oldImage));
                Assert.False(Directory.Exists(Path.Combine(dir, "sub")));
                Assert.True(File.Exists(newVideo));
                Assert.True(File.Exists(oldOther));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
