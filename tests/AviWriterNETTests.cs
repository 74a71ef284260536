/*
 * Checks AVI export two ways: through VideoExporterThread over an in-memory buffer of single-gray
 * frames, and directly through AviWriterNET with a variable frame rate. Both tests write a
 * uniquely named file in the temp folder and parse it back with a small RIFF reader into (fourcc,
 * data offset, size) chunks. They then check header fields, frame chunk sizes and first pixel
 * bytes, and delete the file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace IXVAVIO.Tests
{
    // AVI export: VideoExporterThread with AviWriterNET (8-bit gray frames, fixed or variable frame rate)
    public class AviWriterNETTests
    {
        private static readonly MessageBundle kMessages = new MessageBundle(new ActiveLocale(), new ActiveLocale().getLocalizedResources());

        // Frames of one gray each, 40 ms apart
        private class GrayFramesBuffer : IVideoBuffer
        {
            private int[] _grays;
            /// <summary>
            /// The iterator is the frame index; nothing checks it against the array, so an index
            /// outside 0..Length-1 throws.
            /// </summary>
            public GrayFramesBuffer(int[] grays) : base(Src.Ram) { _grays = grays; }
            public override int getNumOfFrames() { return _grays.Length; }
            public override int getFirstFrameIterator() { return 0; }
            public override int getLastFrameIterator() { return _grays.Length - 1; }
            public override int nextFrame(int iterator) { return iterator + 1; }
            public override int prevFrame(int iterator) { return iterator - 1; }
            public override Bitmap getFirstFrame(ref int iterator, Bitmap bmp, ImageInfo info) { return getFrame(iterator = 0, bmp, info); }
            public override Bitmap getLastFrame(ref int iterator, Bitmap bmp, ImageInfo info) { return getFrame(iterator = _grays.Length - 1, bmp, info); }
            /// <summary>
            /// The iterator is moved first, and the frame at its new value is returned.
            /// </summary>
            public override Bitmap getNextFrame(ref int iterator, Bitmap bmp, ImageInfo info) { return getFrame(++iterator, bmp, info); }
            public override Bitmap getPrevFrame(ref int iterator, Bitmap bmp, ImageInfo info) { return getFrame(--iterator, bmp, info); }
            public override Bitmap getOriginalUnadjustedFrame(int iterator, Bitmap bmp, ImageInfo info) { return getFrame(iterator, bmp, info); }
            public override bool isTimeStampsKnownForAllFiles() { return true; }
            public override string getBufferImagesUri() { return null; }
            public override bool getTimeStamp(int iterator, ref DateTime timestamp)
            {
                // Frame n is stamped 40·n ms after a fixed time, e.g. frame 3 at 120 ms, i.e. 25
                // frames per second.
                timestamp = new DateTime(2024, 1, 1).AddMilliseconds(40 * iterator);
                return true;
            }
            public override Bitmap getFrame(int iterator, Bitmap bmp, ImageInfo info)
            {
                // Each call makes a new 30 by 20 bitmap; the bmp argument is not used.
                Bitmap frame = new Bitmap(30, 20, PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(frame))
                    g.Clear(Color.FromArgb(_grays[iterator], _grays[iterator], _grays[iterator]));
                DateTime time = DateTime.Now;
                getTimeStamp(iterator, ref time);
                // info is written to, so callers must pass an ImageInfo.
                info.TimeStamp = time;
                return frame;
            }
        }

        private class ExportEndsSignal : IVideoExporterEvents
        {
            /// <summary>
            /// Set both at the end of an export and on an error, so a wait on it returns either
            /// way; error holds the reason only in the second case.
            /// </summary>
            public readonly ManualResetEvent ended = new ManualResetEvent(false);
            public string error;
            public void videoExporterProgressUpdate(int frameIdx, int numOfFramesSaved, int totalNumberOfFrames, string imageName) { }
            public void videoExporterExportEnds(int totalNumberFramesSaved) { ended.Set(); }
            public void videoExporterError(string title, string reason) { error = reason; ended.Set(); }
        }

        // The chunks of a RIFF range as (fourcc, data offset, size); lists are entered
        private static void readRiff(byte[] f, int pos, int end, List<Tuple<string, int, int>> chunks)
        {
            // Each chunk starts with an 8-byte header: a four-letter ASCII id and a 32-bit size,
            // read by BitConverter in the host's byte order, while RIFF sizes are little-endian.
            while (pos + 8 <= end)
            {
                string id = Encoding.ASCII.GetString(f, pos, 4);
                int size = BitConverter.ToInt32(f, pos + 4);
                chunks.Add(Tuple.Create(id, pos + 8, size));
                if (id == "RIFF" || id == "LIST")
                    readRiff(f, pos + 12, pos + 8 + size, chunks);
                // Odd sizes have one pad byte: a chunk of size 5 at offset 100 is followed by the
                // next one at 100 + 8 + 5 + 1 = 114.
                pos += 8 + size + (size & 1);
            }
        }

        private static List<Tuple<string, int, int>> readAvi(string file, out byte[] f)
        {
            f = File.ReadAllBytes(file);
            List<Tuple<string, int, int>> chunks = new List<Tuple<string, int, int>>();
            readRiff(f, 0, f.Length, chunks);
            return chunks;
        }

        [Fact]
        public void exportOfAFrameRangeToAviWritesItsGrayFramesAtTheForcedRate()
        {
            string avi = Path.Combine(Path.GetTempPath(), "export" + Guid.NewGuid().ToString("N") + ".avi");
            try
            {
                VideoExporterParams exportParams = new VideoExporterParams(kMessages);
                exportParams.setVideoRecSettings(new VideoRecSettings());
                exportParams.setAviFilename(avi);
                // 10 fps forced, instead of the 25 fps that the buffer's 40 ms stamps give.
                exportParams.setAviForcedFps(10);
                // Frames 1 to 3 of the grays 0, 50, 100, 150, 200 are exported, so 50, 100 and 150
                // are expected.
                exportParams.setFrameIndexRange(1, 3);
                ExportEndsSignal handler = new ExportEndsSignal();
                using (VideoExporterThread exporter = new VideoExporterThread(kMessages))
                {
                    // startExport returns null when the export starts; its end comes through the
                    // handler, which the test waits for up to 10 seconds.
                    Assert.Null(exporter.startExport(new GrayFramesBuffer(new int[] { 0, 50, 100, 150, 200 }), exportParams, handler));
                    Assert.True(handler.ended.WaitOne(10000));
                    Assert.Null(handler.error);
                }

                byte[] f;
                List<Tuple<string, int, int>> chunks = readAvi(avi, out f);
                Tuple<string, int, int> strh = chunks.Find(c => c.Item1 == "strh");
                // strh holds fccType, fccHandler, dwFlags, two 16-bit words, dwInitialFrames and
                // dwScale before dwRate, hence offset 24.
                Assert.Equal(10, BitConverter.ToInt32(f, strh.Item2 + 24));        // dwRate
                List<Tuple<string, int, int>> frames = chunks.FindAll(c => c.Item1 == "00db");
                Assert.Equal(3, frames.Count);
                // Each frame is one gray, so its first data byte is the gray level.
                Assert.Equal(new int[] { 50, 100, 150 }, frames.ConvertAll(c => (int)f[c.Item2]).ToArray());
                // 30 one-byte pixels per row round up to 32, times 20 rows = 640 bytes.
                Assert.Equal(32 * 20, frames[0].Item3);                             // rows padded to 4 bytes
                Assert.NotNull(chunks.Find(c => c.Item1 == "idx1"));
            }
            finally
            {
                File.Delete(avi);
            }
        }

        // Variable frame rate: a frame faster than the base rate is dropped, a pause is filled with empty (repeat) frames
        [Fact]
        public void variableFrameRatePlacesTheFramesByTheirTimes()
        {
            string avi = Path.Combine(Path.GetTempPath(), "export" + Guid.NewGuid().ToString("N") + ".avi");
            try
            {
                using (AviWriterNET writer = new AviWriterNET(kMessages))
                {
                    // 40 ms between frames gives 1000 / 40 = 25 frames per second.
                    int fps = writer.decideBaseFrameRate(40);
                    Assert.Equal(25, fps);
                    Assert.Null(writer.openAviFile(avi, fps, AviWriterNET.TimingMode.VariableFrameRate));
                    DateTime t0 = new DateTime(2024, 1, 1);
                    // Worked case with 40 ms slots: 0 ms fills slot 0, 10 ms falls in slot 0 as
                    // well and is dropped, 40 ms fills slot 1 and 200 ms fills slot 5, so slots 2
                    // to 4 are written as empty chunks.
                    foreach (int ms in new int[] { 0, 10, 40, 200 })
                        Assert.Null(writer.writeBitmap(new Bitmap(8, 2, PixelFormat.Format24bppRgb), 8, false, t0.AddMilliseconds(ms)));
                }

                // The file is read only after the using block has disposed the writer.
                byte[] f;
                List<Tuple<string, int, int>> chunks = readAvi(avi, out f);
                // Each kept frame is 8 one-byte pixels by 2 rows = 16 bytes; an empty repeat frame
                // has size 0.
                Assert.Equal(new int[] { 16, 16, 0, 0, 0, 16 }, chunks.FindAll(c => c.Item1 == "00db").ConvertAll(c => c.Item3).ToArray());
                Tuple<string, int, int> avih = chunks.Find(c => c.Item1 == "avih");
                // dwTotalFrames follows dwMicroSecPerFrame, dwMaxBytesPerSec, dwPaddingGranularity
                // and dwFlags, hence offset 16; all six chunks count, the empty ones included.
                Assert.Equal(6, BitConverter.ToInt32(f, avih.Item2 + 16));           // dwTotalFrames
            }
            finally
            {
                File.Delete(avi);
            }
        }
    }
}
