/*
 * Records frames through VideoRecorder and checks what comes out. For a WebM file, a small EBML
 * reader lists its elements and libvpx decodes the frames, so the test can check the doc type,
 * codec, frame times and a decoded pixel value. For PNG recordings it checks the guide lines, and
 * for RAM recordings the buffer mode chosen from the pre and post trigger times. Further tests
 * cover the folder write check and a frame that goes back in time. Each disc test writes into its
 * own new temporary folder and deletes it in finally.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace IXVAVIO.Tests
{
    // WebM recording: VideoRecorder, VpxEnc over libvpx (Debian libvpx7) and WebmMuxer
    public class VideoRecorderTests
    {
        private static readonly MessageBundle kMessages = new MessageBundle(new ActiveLocale(), new ActiveLocale().getLocalizedResources());

        // The main window creates the draw styles that a recorder uses
        public VideoRecorderTests()
        {
            GridDrawItemsCache.createDefaultStyles();
        }

        /// <summary>
        /// Just enough of the libvpx VP8 decoder to check the recording: initialise with the VP8
        /// interface, decode each frame, fetch the decoded image, then destroy the context.
        /// </summary>
        [DllImport("vpx")] private static extern IntPtr vpx_codec_vp8_dx();
        [DllImport("vpx")] private static extern int vpx_codec_dec_init_ver(IntPtr ctx, IntPtr iface, IntPtr cfg, IntPtr flags, int ver);
        [DllImport("vpx")] private static extern int vpx_codec_decode(IntPtr ctx, byte[] data, uint size, IntPtr userPriv, IntPtr deadline);
        [DllImport("vpx")] private static extern IntPtr vpx_codec_get_frame(IntPtr ctx, ref IntPtr iter);
        [DllImport("vpx")] private static extern int vpx_codec_destroy(IntPtr ctx);

        /// <summary>
        /// All 256 palette entries get the same gray, so the frame shows that gray whatever indexes
        /// its pixels hold; the palette is assigned back because the Palette property returns a
        /// copy.
        /// </summary>
        private static Bitmap grayFrame(int gray)
        {
            Bitmap bmp = new Bitmap(64, 48, PixelFormat.Format8bppIndexed);
            ColorPalette palette = bmp.Palette;
            for (int i = 0; i < 256; i++)
                palette.Entries[i] = Color.FromArgb(gray, gray, gray);
            bmp.Palette = palette;
            return bmp;
        }

        /// <summary>
        /// Sets up a WebM recording into dir with subfolder creation turned off; start must succeed
        /// or the test fails here.
        /// </summary>
        private static VideoRecorder startWebmRecording(string dir)
        {
            VideoRecSettings settings = new VideoRecSettings();
            settings.setBasePath(dir);
            settings.setMediaFormat("webm");
            settings.setCreateSubDirs(false);
            VideoRecorder recorder = new VideoRecorder(null, kMessages);
            Assert.True(recorder.start(settings, null));
            return recorder;
        }

        // The elements of an EBML range: (id, data offset, size); the masters that hold the video are entered
        private static void readEbml(byte[] f, long pos, long end, List<long[]> elements)
        {
            // Each element is an id vint, kept with its length marker, then a size vint without
            // it; pos is then at the data and pos + size at the next sibling. Only the listed ids
            // are read into, depth first, so the list holds elements in file order with children
            // after their parent.
            while (pos < end)
            {
                long id = readVint(f, ref pos, false);
                long size = readVint(f, ref pos, true);
                elements.Add(new long[] { id, pos, size });
                if (id == 0x1A45DFA3 || id == 0x18538067 || id == 0x1654AE6B || id == 0xAE || id == 0xE0 || id == 0x1F43B675)
                    readEbml(f, pos, pos + size, elements);
                pos += size;
            }
        }

        /// <summary>
        /// The count of leading zero bits in the first byte, plus one, is the length in bytes. For
        /// example, 0x1A = 00011010 gives length 4, so 1A 45 DF A3 reads as 0x1A45DFA3 with the
        /// marker kept. A size byte 0x85 gives length 1 and, with the marker dropped by mask 0xFF
        /// &gt;&gt; 1, a size of 5.
        /// </summary>
        private static long readVint(byte[] f, ref long pos, bool bDropMarker)
        {
            int length = 1;
            while ((f[pos] & (0x80 >> (length - 1))) == 0)
                length++;
            long value = bDropMarker ? (f[pos] & (0xFF >> length)) : f[pos];
            for (int i = 1; i < length; i++)
                value = (value << 8) | f[pos + i];
            pos += length;
            return value;
        }

        [Fact]
        public void webmRecordingGivesAVp8VideoOfTheFramesAtTheirTimes()
        {
            // A unique folder for each run, with a trailing separator, used as the base path.
            string dir = Path.Combine(Path.GetTempPath(), "webm" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            try
            {
                VideoRecorder recorder = startWebmRecording(dir);
                // Ten frames 40 ms apart with grays 0, 20, ..., 180; the fixed start time keeps
                // the expected times exact.
                DateTime t0 = new DateTime(2024, 5, 6, 7, 8, 9);
                for (int i = 0; i < 10; i++)
                    Assert.True(recorder.storeFrameToDisc(grayFrame(20 * i), t0.AddMilliseconds(40 * i), true, null, 8));
                recorder.stop();

                byte[] f = File.ReadAllBytes(recorder.getCurrentVideoFilename());
                List<long[]> elements = new List<long[]>();
                readEbml(f, 0, f.Length, elements);
                List<long> times = new List<long>();
                long clusterTime = 0;
                // The decoder context is a block of unmanaged memory that libvpx fills in; it is
                // freed after vpx_codec_destroy at the end.
                IntPtr ctx = Marshal.AllocHGlobal(64);
                Assert.Equal(0, vpx_codec_dec_init_ver(ctx, vpx_codec_vp8_dx(), IntPtr.Zero, IntPtr.Zero, 12));
                foreach (long[] e in elements)
                {
                    if (e[0] == 0x4282)
                        Assert.Equal("webm", Encoding.ASCII.GetString(f, (int)e[1], (int)e[2]));
                    if (e[0] == 0x86)
                        Assert.Equal("V_VP8", Encoding.ASCII.GetString(f, (int)e[1], (int)e[2]));
                    // Only the last two bytes of the element's data are taken, as a big-endian
                    // cluster time.
                    if (e[0] == 0xE7)
                        clusterTime = f[e[1] + e[2] - 2] << 8 | f[e[1] + e[2] - 1];
                    if (e[0] == 0xA3)
                    {
                        // The block's first and fourth bytes are skipped. Bytes 1 and 2 are a
                        // big-endian time relative to the cluster, and the cast to short keeps
                        // negative offsets negative. The frame itself starts 4 bytes in.
                        times.Add(clusterTime + (short)(f[e[1] + 1] << 8 | f[e[1] + 2]));
                        byte[] frame = new byte[e[2] - 4];
                        Array.Copy(f, e[1] + 4, frame, 0, frame.Length);
                        // Frames are decoded in file order, so after the loop the decoder holds
                        // the last one, gray 180.
                        Assert.Equal(0, vpx_codec_decode(ctx, frame, (uint)frame.Length, IntPtr.Zero, IntPtr.Zero));
                    }
                }
                // Times run from 0 at the first frame in 40 ms steps, matching the stored
                // timestamps relative to t0.
                Assert.Equal(new long[] { 0, 40, 80, 120, 160, 200, 240, 280, 320, 360 }, times);

                // The last frame (gray 180) decodes to its luma in video range: 16 + 180 * 219 / 255 = 171
                IntPtr iter = IntPtr.Zero;
                // Reads the Y plane pointer and its stride from the returned image. The sample at
                // row 24, column 32 is the middle of the 64 x 48 frame, and the range 168 to 174
                // allows for lossy coding around the expected 171.
                IntPtr img = vpx_codec_get_frame(ctx, ref iter);
                IntPtr planeY = Marshal.ReadIntPtr(img, 48);
                int strideY = Marshal.ReadInt32(img, 48 + 4 * IntPtr.Size);
                Assert.InRange(Marshal.ReadByte(planeY, 24 * strideY + 32), 168, 174);
                vpx_codec_destroy(ctx);
                Marshal.FreeHGlobal(ctx);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // Disc recording writes the guide lines into the images only when the recording settings ask for it
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void discRecordingWritesTheGuideLinesIntoTheImagesOnlyWhenAsked(bool bGuideLines)
        {
            string dir = Path.Combine(Path.GetTempPath(), "png" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            try
            {
                VideoRecSettings settings = new VideoRecSettings();
                settings.setBasePath(dir);
                settings.setMediaFormat("png");
                settings.setCreateSubDirs(false);
                settings.setSaveGuideLinesWithImages(bGuideLines);
                DisplayList items = new DisplayList(new Size(63, 47));      // the largest pixel coordinates of a 64 x 48 frame
                // One horizontal line across row 24 of the frame, from its left edge to its right.
                items.addLine(new Line2D(new PointF(0, 24), new PointF(63, 24)));
                GridDrawItemsCache cache = new GridDrawItemsCache();
                cache.update(items);
                VideoRecorder recorder = new VideoRecorder(null, kMessages);
                recorder.connectToGridDrawItemsCache(cache);                // as the main window does
                Assert.True(recorder.start(settings, null));
                // The test relies on the blank frame having blue 0 at (40, 24), so a blue of 255
                // there can only come from the line drawn across row 24.
                Assert.True(recorder.storeFrameToDisc(new Bitmap(64, 48, PixelFormat.Format32bppRgb), DateTime.Now, true, null, 8));
                recorder.stop();

                string[] files = Directory.GetFiles(dir, "*.png", SearchOption.AllDirectories);
                // With subfolders off, exactly one PNG is expected for the one stored frame,
                // searched in all directories.
                Assert.Single(files);
                using (Bitmap saved = new Bitmap(files[0]))
                {
                    Assert.Equal(bGuideLines ? 255 : 0, (int)saved.GetPixel(40, 24).B);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // Requirement 583: a pre/post trigger RAM recording with T1 or T2 set to 0 (undefined) records one buffer of the other time:
        // a ring of T1 that the trigger stops (and that records anew, emptied, when restarted after its export), or a single
        // pass of T2 that the trigger starts
        [Fact]
        public unsafe void prePostTriggerRamRecordingWithOneTimeUndefinedUsesTheOther()
        {
            // T1 is 5 s and T2 is 0, so the recorder falls back to a continuous ring of 5 s.
            VideoRecSettings settings = new VideoRecSettings();
            settings.setCaptureToRAM(true);
            settings.setRamRecordingMode(RamRecordingMode.PreAndPostTriggerBufferRecord);
            settings.setRamBufferTimeLimitSeconds(5);
            settings.setRamBufferPostBufferTimeLimitSeconds(0);
            VideoRecorder recorder = new VideoRecorder(null, kMessages);
            Assert.True(recorder.start(settings, null));
            Assert.Equal(RamRecordingMode.ContinuosRingBuffer, recorder.getRamRecorder().RecordingMode);
            // Compared as object, so the limit must be a boxed uint 5; an int 5 would not be
            // equal.
            Assert.Equal<object>(5u, recorder.getRamRecorder().BufferingTimeLimit);
            // Six bytes hold one 3 x 2 gray frame; fixed pins the array so its pointer stays valid
            // during the calls.
            byte[] gray8 = new byte[6];
            fixed (byte* p8 = gray8)
            {
                recorder.storeRamGray8(DateTime.Now, p8, 3, 2);
                // The trigger change returns true and stops the ring; the restart then empties it,
                // so only the two frames stored after it are counted.
                Assert.True(recorder.getRamRecorder().changeRecordingBufferTriggerSignal());
                recorder.clearAndReStartRamRecord();
                recorder.storeRamGray8(DateTime.Now, p8, 3, 2);
                recorder.storeRamGray8(DateTime.Now.AddMilliseconds(40), p8, 3, 2);
            }
            Assert.Equal(2, recorder.getRamRecorder().getNumOfFrames());
            recorder.stop();

            // The same recorder is started again with T1 0 and T2 7 and gets a single pass of 7 s.
            settings.setRamBufferTimeLimitSeconds(0);
            settings.setRamBufferPostBufferTimeLimitSeconds(7);
            Assert.True(recorder.start(settings, null));
            Assert.Equal(RamRecordingMode.SinglePassRecord, recorder.getRamRecorder().RecordingMode);
            Assert.Equal<object>(7u, recorder.getRamRecorder().BufferingTimeLimit);
            recorder.stop();
        }

        // Choosing a recording folder checks that files can be written there, with a file readme.txt that it removes again;
        // a readme.txt of the user's own stays as it is
        [Fact]
        public void theRecordingFolderWriteCheckKeepsTheUsersOwnReadme()
        {
            string dir = Path.Combine(Path.GetTempPath(), "rec" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // Null means writing is allowed; the folder is empty again afterwards, so the
                // check file has been removed.
                Assert.Null(FileAndFolderNameService.isUserAllowedToWriteFileToFolder(dir));
                Assert.Empty(Directory.GetFiles(dir));
                File.WriteAllText(Path.Combine(dir, "readme.txt"), "mine");
                // With a readme.txt already there, the check still succeeds and the file keeps its
                // content.
                Assert.Null(FileAndFolderNameService.isUserAllowedToWriteFileToFolder(dir));
                Assert.Equal("mine", File.ReadAllText(Path.Combine(dir, "readme.txt")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // The VP8 frame times must run forward: a frame from the past stops the recording with an error
        [Fact]
        public void webmFrameFromThePastIsAnError()
        {
            string dir = Path.Combine(Path.GetTempPath(), "webm" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            try
            {
                VideoRecorder recorder = startWebmRecording(dir);
                DateTime t0 = new DateTime(2024, 5, 6, 7, 8, 9);
                recorder.storeFrameToDisc(grayFrame(100), t0, true, null, 8);
                // The second frame is 40 ms before the first: storing it throws and the recorder
                // reports errors, and stop is still called after that.
                Assert.ThrowsAny<Exception>(() => recorder.storeFrameToDisc(grayFrame(100), t0.AddMilliseconds(-40), true, null, 8));
                Assert.True(recorder.hasErrors());
                recorder.stop();
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
