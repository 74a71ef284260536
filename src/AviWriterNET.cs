/*
 * openAviFile starts a file, and the first writeBitmap fixes the frame size and writes placeholder
 * headers. Each frame then becomes a gray 8-bit '00db' chunk whose offset and size are remembered.
 * close, called from openAviFile and Dispose, appends the idx1 index and rewrites the headers with
 * the final frame count and sizes. Errors are returned as message texts rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace IXVAVIO
{
    // Writes an uncompressed AVI (RIFF AVI 1.0) of 8-bit gray frames (DIB with a gray palette).
    // Fixed frame rate: every bitmap is one frame. Variable frame rate: the frames are placed on the base rate by their
    // timestamps; a frame that falls on an already written slot is dropped, and empty chunks repeat the previous frame
    // over the slots that no frame reaches.
    public class AviWriterNET : IDisposable
    {
        public enum TimingMode { FixedFrameRate, VariableFrameRate }

        private const double kMaxAviFrameRate = 1000.0;             // 1 ms, the resolution of the frame intervals
        private const double kDefaultTimeGapThresholdSeconds = 10.0;    // as VideoStreamAnalyzer
        private const int kHeadersSize = 1248;                      // RIFF, hdrl list and the 'movi' list header below
        /// <summary>
        /// The 'movi' fourcc sits at 1244, and idx1 offsets and the 'movi' list size are counted
        /// from there. The 1248 bytes are 12 of RIFF header, 8 + 1216 of hdrl list and 12 of 'movi'
        /// list header.
        /// </summary>
        private const int kMoviFourCcPos = kHeadersSize - 4;

        private MessageBundle _messages;
        private FileStream _file;
        private string _filename;
        private int _fps;
        private TimingMode _timingMode;
        private int _width;
        private int _height;
        private byte[] _frameBuf;
        private Bitmap _convBuf;
        /// <summary>
        /// One entry per written chunk, empty ones included; their count is the frame count written
        /// to the headers and the index.
        /// </summary>
        private List<long> _chunkOffsets;
        private List<int> _chunkSizes;
        private DateTime _firstFrameTime;

        public AviWriterNET(MessageBundle pBundle)
        {
            _messages = pBundle;
            _file = null;
            _chunkOffsets = new List<long>();
            _chunkSizes = new List<int>();
        }

        public static double getMaximumAviFrameRate()
        {
            return kMaxAviFrameRate;
        }

        public static double getDefaultTimeGapThresholdSeconds()
        {
            return kDefaultTimeGapThresholdSeconds;
        }

        // Base rate of a variable frame rate video: one slot per shortest frame interval
        public int decideBaseFrameRate(int minFrameIntervalMs)
        {
            if (minFrameIntervalMs <= 0)
                return (int)kMaxAviFrameRate;
            // Gives one slot per shortest interval, rounded and kept within 1..1000: 40 ms gives
            // 25, 3000 ms rounds to 0 and becomes 1, and 0 or less gives 1000.
            return Math.Max(1, (int)Math.Min(kMaxAviFrameRate, Math.Round(1000.0 / minFrameIntervalMs)));
        }

        // Returns null, or the error text
        public string openAviFile(string filename, int fps, TimingMode timingMode)
        {
            try
            {
                // Finishes any file still open in this writer before the new one replaces it.
                close();
                _file = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite);
                _filename = filename;
                _fps = Math.Max(1, fps);
                _timingMode = timingMode;
                // A _width of 0 marks that no frame has been written yet, so writeBitmap takes the
                // size from the next bitmap.
                _width = 0;
                _chunkOffsets.Clear();
                _chunkSizes.Clear();
                return null;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        // Returns null, or the error text
        public string writeBitmap(Bitmap bmp, int bitsPerChannel, bool bDecRaw, DateTime timeStamp)
        {
            try
            {
                if (_width == 0)
                {
                    _width = bmp.Width;
                    _height = bmp.Height;
                    // Each row is padded to a multiple of 4 bytes as DIB rows are, so a 641-wide
                    // frame uses 644 bytes a row; this also keeps every chunk an even length.
                    _frameBuf = new byte[((_width + 3) & ~3) * _height];
                    _firstFrameTime = timeStamp;
                    // Placeholder headers with 0 frames make the chunks start at 1248; close
                    // writes them again with the final values.
                    writeHeaders(kHeadersSize);
                }

                if (_timingMode == TimingMode.VariableFrameRate)
                {
                    // For example, at 25 fps with 10 chunks written, a frame 0.52 s after the
                    // first falls on slot round(13.0) = 13. Three empty chunks then fill slots 10
                    // to 12 and the frame takes slot 13, while a frame on slot 9 would be dropped.
                    long slot = (long)Math.Round((timeStamp - _firstFrameTime).TotalSeconds * _fps);
                    if (slot < _chunkSizes.Count)
                        return null;                    // faster than the base rate
                    while (_chunkSizes.Count < slot)
                        writeChunk(0);                  // the previous frame goes on
                }

                // Bitmaps with 16 bits per channel are first reduced by bitsPerChannel into the
                // reused 32-bit buffer _convBuf.
                if (bmp.PixelFormat == PixelFormat.Format64bppArgb || bmp.PixelFormat == PixelFormat.Format48bppRgb)
                {
                    _convBuf = PixelFormatConverter.getOrReAllocateBmp(_convBuf, PixelFormat.Format32bppRgb, bmp.Width, bmp.Height);
                    PixelFormatConverter.highBitRgbToRgb32(bmp, bitsPerChannel, _convBuf);
                    bmp = _convBuf;
                }
                toGray8BottomUp(bmp);
                writeChunk(_frameBuf.Length);
                return null;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public string getFilename()
        {
            return _filename;
        }

        public long getFileSize()
        {
            return (_file != null) ? _file.Length : 0;
        }

        public int getFps()
        {
            return _fps;
        }

        public TimingMode getTimingMode()
        {
            return _timingMode;
        }

        public MessageBundle getMessageBundle()
        {
            return _messages;
        }

        public void Dispose()
        {
            close();
            if (_convBuf != null)
            {
                _convBuf.Dispose();
                _convBuf = null;
            }
        }


        // Writes the index and the final headers
        private void close()
        {
            if (_file == null)
                return;

            // A file that got no frame has no headers or index to finish and is only closed.
            if (_width > 0)
            {
                BinaryWriter w = new BinaryWriter(_file);
                long moviEnd = _file.Length;
                _file.Position = moviEnd;
                w.Write(fourCc("idx1"));
                // Each index entry is four ints, 16 bytes: id, flags, offset from the 'movi'
                // fourcc and size. Every entry is marked as a key frame, the empty ones as well.
                w.Write(_chunkSizes.Count * 16);
                for (int i = 0; i < _chunkSizes.Count; i++)
                {
                    w.Write(fourCc("00db"));
                    w.Write(0x10);                                  // AVIIF_KEYFRAME
                    w.Write((int)(_chunkOffsets[i] - kMoviFourCcPos));
                    w.Write(_chunkSizes[i]);
                }
                // Written after the index so that end, taken from the file length, includes idx1
                // in the RIFF size.
                writeHeaders(moviEnd);
            }
            _file.Dispose();
            _file = null;
        }

        private void writeChunk(int size)
        {
            BinaryWriter w = new BinaryWriter(_file);
            // The offset is that of the chunk's '00db' id; a size of 0 writes only the 8-byte
            // chunk header.
            _chunkOffsets.Add(_file.Position);
            _chunkSizes.Add(size);
            w.Write(fourCc("00db"));
            w.Write(size);
            w.Write(_frameBuf, 0, size);
        }

        // RIFF 'AVI ' with the hdrl list (avih, strl: strh, strf with the gray palette) and the 'movi' list header
        private void writeHeaders(long moviEnd)
        {
            // On the first call the file is empty, so end is 1248 and the 'movi' list covers only
            // its fourcc; on the final call end is the file end after idx1.
            long end = Math.Max(_file.Length, kHeadersSize);
            int frames = _chunkSizes.Count;
            int frameSize = _frameBuf.Length;
            BinaryWriter w = new BinaryWriter(_file);
            _file.Position = 0;

            w.Write(fourCc("RIFF")); w.Write((int)(end - 8)); w.Write(fourCc("AVI "));
            // The list sizes are fixed: hdrl holds 4 + 64 (avih) + 1148 (strl list), and strl
            // holds 4 + 64 (strh) + 1072 (strf with its 1024-byte palette).
            w.Write(fourCc("LIST")); w.Write(1216); w.Write(fourCc("hdrl"));

            w.Write(fourCc("avih")); w.Write(56);
            w.Write(1000000 / _fps);                    // dwMicroSecPerFrame
            w.Write(frameSize * _fps);                  // dwMaxBytesPerSec
            w.Write(0);                                 // dwPaddingGranularity
            w.Write(0x10);                              // dwFlags: AVIF_HASINDEX
            w.Write(frames);                            // dwTotalFrames
            w.Write(0);                                 // dwInitialFrames
            w.Write(1);                                 // dwStreams
            w.Write(frameSize);                         // dwSuggestedBufferSize
            w.Write(_width); w.Write(_height);
            w.Write(new byte[16]);                      // dwReserved

            w.Write(fourCc("LIST")); w.Write(1140); w.Write(fourCc("strl"));
            w.Write(fourCc("strh")); w.Write(56);
            w.Write(fourCc("vids")); w.Write(fourCc("DIB "));
            w.Write(0);                                 // dwFlags
            w.Write(0);                                 // wPriority, wLanguage
            w.Write(0);                                 // dwInitialFrames
            w.Write(1); w.Write(_fps);                  // dwScale, dwRate
            w.Write(0);                                 // dwStart
            w.Write(frames);                            // dwLength
            w.Write(frameSize);                         // dwSuggestedBufferSize
            w.Write(-1);                                // dwQuality
            w.Write(0);                                 // dwSampleSize
            w.Write((short)0); w.Write((short)0); w.Write((short)_width); w.Write((short)_height);

            w.Write(fourCc("strf")); w.Write(40 + 1024);
            w.Write(40);                                // BITMAPINFOHEADER
            w.Write(_width); w.Write(_height);          // positive height: rows bottom-up
            w.Write((short)1); w.Write((short)8);       // biPlanes, biBitCount
            w.Write(0);                                 // biCompression: BI_RGB
            w.Write(frameSize);
            w.Write(0); w.Write(0);                     // biXPelsPerMeter, biYPelsPerMeter
            w.Write(256); w.Write(0);                   // biClrUsed, biClrImportant
            // Palette entry i is gray i in B, G, R order, so each byte of a frame is its own
            // brightness.
            for (int i = 0; i < 256; i++)
                w.Write(new byte[] { (byte)i, (byte)i, (byte)i, 0 });

            w.Write(fourCc("LIST")); w.Write((int)(moviEnd - kMoviFourCcPos)); w.Write(fourCc("movi"));
            _file.Position = end;
        }

        private unsafe void toGray8BottomUp(Bitmap bmp)
        {
            // Only the area shared with the first frame's size is converted, so a larger bitmap is
            // cropped. With a smaller one, the rest of the buffer keeps the bytes of the previous
            // frame.
            int width = Math.Min(bmp.Width, _width);
            int height = Math.Min(bmp.Height, _height);
            int stride = (_width + 3) & ~3;
            // Locking as 32bppRgb gives four bytes per pixel, in the order B, G, R and one unused
            // byte.
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppRgb);
            try
            {
                for (int y = 0; y < height; y++)
                {
                    byte* pSrc = (byte*)data.Scan0 + y * data.Stride;
                    int dst = (_height - 1 - y) * stride;
                    for (int x = 0; x < width; x++, pSrc += 4)
                        _frameBuf[dst + x] = (byte)((29 * pSrc[0] + 150 * pSrc[1] + 77 * pSrc[2]) >> 8);
                }
            }
            finally
            {
                bmp.UnlockBits(data);
            }
        }

        private static byte[] fourCc(string code)
        {
            return Encoding.ASCII.GetBytes(code);
        }
    }
}
