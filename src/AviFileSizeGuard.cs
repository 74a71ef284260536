using System;
using System.Drawing;
using System.IO;

namespace IXVAVIO
{
    // Continues an AVI export in a new file (name_001.avi, name_002.avi, ...) before the file grows past the size
    // that AVI 1.0 readers accept; the same frame rate and timing mode go on.
    public class AviFileSizeGuard
    {
        private const long kMaxAviFileSize = 1L << 30;      // 1 GB

        private string _firstFilename;
        private int _partNumber;
        private Exception _exception;

        public AviFileSizeGuard()
        {
            _firstFilename = null;
            _partNumber = 0;
            _exception = null;
        }

        // The next frame (of the size of lastFrame) and its index entry must still fit into the file
        public void createNewAviWhenFileSizeLimitExceeded(AviWriterGuard aviGuard, Bitmap lastFrame)
        {
            AviWriterNET avi = aviGuard.get();
            // Rows are padded to 4 bytes, plus 24 bytes for the chunk header (8) and the idx1
            // entry (16). For example, 641x480 gives 644*480+24 = 309144.
            long frameBytes = (long)((lastFrame.Width + 3) & ~3) * lastFrame.Height + 24;
            if (avi == null || avi.getFileSize() + 2 * frameBytes < kMaxAviFileSize)
                return;

            try
            {
                // Parts are always named from the first file, so they come out as name_001,
                // name_002 rather than name_001_001.
                if (_firstFilename == null)
                    _firstFilename = avi.getFilename();
                string name = _firstFilename;
                _partNumber++;
                string nextName = Path.Combine(Path.GetDirectoryName(name),
                    Path.GetFileNameWithoutExtension(name) + "_" + _partNumber.ToString("000") + Path.GetExtension(name));

                // Read before aviGuard.set, which disposes avi.
                int fps = avi.getFps();
                AviWriterNET.TimingMode timing = avi.getTimingMode();
                AviWriterNET next = new AviWriterNET(avi.getMessageBundle());
                aviGuard.set(next);                         // closes the full file
                string error = next.openAviFile(nextName, fps, timing);
                if (error != null)
                    throw new Exception(error);
            }
            catch (Exception ex)
            {
                // Stored rather than thrown, so the export loop gets it through throwIfExceptions.
                _exception = ex;
            }
        }

        public void throwIfExceptions()
        {
            // Cleared before throwing, so each failure is reported once.
            Exception ex = _exception;
            if (ex != null)
            {
                _exception = null;
                throw ex;
            }
        }
    }
}
