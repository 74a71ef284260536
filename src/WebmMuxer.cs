using System;
using System.IO;
using System.Text;

namespace IXVAVIO
{
    // Writes the VP8 frames of VpxEncImpl into a WebM (Matroska) file: EBML header, Segment with Info, one video Track
    // and Clusters of SimpleBlocks. Timecodes are in milliseconds (TimestampResolution.kMilliseconds).
    // The sizes of the Segment and the Clusters and the Duration are written in when the file is closed.
    public class WebmMuxer : IDisposable
    {
        private const long kMaxClusterSpanMs = 30000;     // SimpleBlock timecodes are 16-bit offsets from the Cluster's

        private FileStream _file;
        private long _segmentSizePos;
        private long _durationPos;
        private long _clusterSizePos;
        private long _clusterTimecode;

        public WebmMuxer(string fileName, uint width, uint height)
        {
            _file = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite);
            _clusterSizePos = -1;

            writeMaster(0x1A45DFA3, concat(                 // EBML header
                element(0x4286, uintBytes(1)),              // EBMLVersion
                element(0x42F7, uintBytes(1)),              // EBMLReadVersion
                element(0x42F2, uintBytes(4)),              // EBMLMaxIDLength
                element(0x42F3, uintBytes(8)),              // EBMLMaxSizeLength
                element(0x4282, Encoding.ASCII.GetBytes("webm")),
                element(0x4287, uintBytes(2)),              // DocTypeVersion
                element(0x4285, uintBytes(2))));            // DocTypeReadVersion

            _segmentSizePos = beginMaster(0x18538067);      // Segment

            byte[] app = Encoding.ASCII.GetBytes("Capture-H");
            byte[] info = concat(
                element(0x2AD7B1, uintBytes(1000000)),      // TimecodeScale: 1 ms
                element(0x4D80, app),                       // MuxingApp
                element(0x5741, app));                      // WritingApp
            writeMaster(0x1549A966, concat(info, element(0x4489, new byte[8])));    // Info with the Duration (float) last
            _durationPos = _file.Position - 8;

            writeMaster(0x1654AE6B, element(0xAE, concat(  // Tracks, TrackEntry
                element(0xD7, uintBytes(1)),                // TrackNumber
                element(0x73C5, uintBytes(1)),              // TrackUID
                element(0x83, uintBytes(1)),                // TrackType: video
                element(0x9C, uintBytes(0)),                // FlagLacing
                element(0x86, Encoding.ASCII.GetBytes("V_VP8")),
                element(0xE0, concat(                       // Video
                    element(0xB0, uintBytes(width)),        // PixelWidth
                    element(0xBA, uintBytes(height)))))));  // PixelHeight
        }

        // Adds one compressed frame; a key frame or a long Cluster starts a new Cluster
        public void writeFrame(byte[] frame, int length, long timecodeMs, bool bKeyFrame)
        {
            if (_clusterSizePos < 0 || bKeyFrame || timecodeMs - _clusterTimecode > kMaxClusterSpanMs)
            {
                endCluster();
                _clusterSizePos = beginMaster(0x1F43B675);  // Cluster
                _clusterTimecode = timecodeMs;
                writeBytes(element(0xE7, uintBytes((ulong)timecodeMs)));     // Timecode
            }

            short relTimecode = (short)(timecodeMs - _clusterTimecode);
            writeBytes(id(0xA3));                           // SimpleBlock
            writeBytes(size(4 + length));
            writeBytes(new byte[] { 0x81, (byte)(relTimecode >> 8), (byte)relTimecode, (byte)(bKeyFrame ? 0x80 : 0x00) });
            _file.Write(frame, 0, length);
        }

        // Completes the sizes and the duration and closes the file
        public void close(long durationMs)
        {
            if (_file == null)
                return;

            endCluster();
            patchSize(_segmentSizePos);

            byte[] duration = BitConverter.GetBytes((double)durationMs);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(duration);
            _file.Position = _durationPos;
            writeBytes(duration);

            _file.Dispose();
            _file = null;
        }

        public void Dispose()
        {
            if (_file != null)
            {
                _file.Dispose();
                _file = null;
            }
        }


        private void endCluster()
        {
            if (_clusterSizePos >= 0)
                patchSize(_clusterSizePos);
        }

        // Writes an element ID with an 8-byte size to be filled in by patchSize(); returns the size's position
        private long beginMaster(uint elementId)
        {
            writeBytes(id(elementId));
            long sizePos = _file.Position;
            writeBytes(new byte[] { 0x01, 0, 0, 0, 0, 0, 0, 0 });
            return sizePos;
        }

        private void patchSize(long sizePos)
        {
            long end = _file.Length;
            long dataSize = end - sizePos - 8;
            _file.Position = sizePos + 1;
            for (int shift = 48; shift >= 0; shift -= 8)
                _file.WriteByte((byte)(dataSize >> shift));
            _file.Position = end;
        }

        private void writeMaster(uint elementId, byte[] payload)
        {
            writeBytes(element(elementId, payload));
        }

        private void writeBytes(byte[] bytes)
        {
            _file.Write(bytes, 0, bytes.Length);
        }

        private static byte[] element(uint elementId, byte[] payload)
        {
            return concat(id(elementId), size(payload.Length), payload);
        }

        // IDs carry their length marker in their leading bits: write their significant bytes
        private static byte[] id(uint elementId)
        {
            int length = elementId > 0xFFFFFF ? 4 : elementId > 0xFFFF ? 3 : elementId > 0xFF ? 2 : 1;
            byte[] bytes = new byte[length];
            for (int i = 0; i < length; i++)
                bytes[i] = (byte)(elementId >> (8 * (length - 1 - i)));
            return bytes;
        }

        // Sizes as an 8-byte EBML variable-length integer
        private static byte[] size(long dataSize)
        {
            byte[] bytes = new byte[8];
            bytes[0] = 0x01;
            for (int i = 1; i < 8; i++)
                bytes[i] = (byte)(dataSize >> (8 * (7 - i)));
            return bytes;
        }

        private static byte[] uintBytes(ulong value)
        {
            byte[] bytes = new byte[8];
            for (int i = 0; i < 8; i++)
                bytes[i] = (byte)(value >> (8 * (7 - i)));
            return bytes;
        }

        private static byte[] concat(params byte[][] parts)
        {
            MemoryStream all = new MemoryStream();
            foreach (byte[] part in parts)
                all.Write(part, 0, part.Length);
            return all.ToArray();
        }
    }
}
