/*
 * Drives libvpx's VP8 encoder through P/Invoke and hands each compressed frame with a millisecond
 * time stamp to a WebmMuxer. Calls go construct, then optionally enableFixedFpsMode or
 * setAvgFrameRateHint, then open, encode for each image, encode with IntPtr.Zero to drain the
 * encoder, and finally destruct. The native context is an unmanaged block owned by _ctx from a
 * successful open until destruct. _frameCount, _lastPts and _lastDuration are shared by
 * computeFrameTime and encode, and destruct uses them to give the muxer the stream's end time.
 */
using System;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
    // The VP8 encoder behind VpxEnc: libvpx (Debian libvpx7/libvpx-dev, "vpx") encodes, WebmMuxer writes the file.
    // Frame times are milliseconds from the first frame: the frame's own time span, or a fixed frame rate.
    public class VpxEncImpl
    {
        public enum Status
        {
            Ok,
            ErrorFrameRate,
            ErrorCodec,
            ErrorConfig,
            ErrorInit,
            ErrorImageAlloc,
            ErrorEncoding,
            ErrorFileOpen,
            ErrorDataWrite,
            ErrorTimestamps,
            ErrorNegativeTime,
            ErrorTimeRunsBackward,
            ErrorNegativeDuration,
            ErrorZeroDuration,
            INTERNAL_ERROR
        }

        /// <summary>
        /// Passed to vpx_codec_enc_init_ver, which refuses to initialize when it differs from the
        /// loaded library's ABI; open then returns ErrorInit.
        /// </summary>
        private const int kEncoderAbiVersion = 25;  // VPX_ENCODER_ABI_VERSION of libvpx 1.12 (vpx_encoder.h)
        private const int kCtxSize = 56;            // sizeof(vpx_codec_ctx_t)
        private const int kCfgSize = 504;           // sizeof(vpx_codec_enc_cfg_t)
        private const int kCfgWidth = 12;           // byte offsets of vpx_codec_enc_cfg_t fields
        private const int kCfgHeight = 16;
        private const int kCfgTimebaseNum = 28;
        private const int kCfgTimebaseDen = 32;
        private const int kCfgEndUsage = 72;
        private const int kRcModeQ = 3;             // VPX_Q: constant quality, whatever the frame durations
        private const int kFramePacket = 0;         // VPX_CODEC_CX_FRAME_PKT
        private const uint kDeadlineRealtime = 1;   // VPX_DL_REALTIME

        // The leading fields of vpx_codec_cx_pkt_t for a frame packet (vpx_encoder.h, 64-bit)
        [StructLayout(LayoutKind.Sequential)]
        private struct FramePacket
        {
            /// <summary>
            /// Read as a prefix of the native packet; on 64-bit, sequential layout puts kind at 0,
            /// buf at 8, sz at 16 and pts at 24 after padding.
            /// </summary>
            public int kind;
            public IntPtr buf;
            public UIntPtr sz;
            public long pts;
        }

        [DllImport("vpx")]
        private static extern IntPtr vpx_codec_vp8_cx();
        [DllImport("vpx")]
        private static extern int vpx_codec_enc_config_default(IntPtr iface, IntPtr cfg, uint usage);
        [DllImport("vpx")]
        private static extern int vpx_codec_enc_init_ver(IntPtr ctx, IntPtr iface, IntPtr cfg, IntPtr flags, int ver);
        [DllImport("vpx")]
        private static extern int vpx_codec_encode(IntPtr ctx, IntPtr img, long pts, UIntPtr duration, IntPtr flags, UIntPtr deadline);
        [DllImport("vpx")]
        private static extern IntPtr vpx_codec_get_cx_data(IntPtr ctx, ref IntPtr iter);
        [DllImport("vpx")]
        private static extern int vpx_codec_destroy(IntPtr ctx);

        private IntPtr _ctx;
        private WebmMuxer _muxer;
        /// <summary>
        /// Grows to the largest packet seen and is reused, so only its first length bytes belong to
        /// the current frame.
        /// </summary>
        private byte[] _frameBuf;
        private int _fixedFpsNum;
        private int _fixedFpsDen;
        private double _avgFps;
        /// <summary>
        /// Begin ticks of the first encoded frame; every pts outside fixed frame rate mode is
        /// measured from it.
        /// </summary>
        private long _firstTicks;
        private long _frameCount;
        private long _lastPts;
        private long _lastDuration;


        /// <summary>
        /// Returns this so it can follow new directly; the frame counters are set by open, not
        /// here.
        /// </summary>
        public VpxEncImpl construct()
        {
            _ctx = IntPtr.Zero;
            _muxer = null;
            _frameBuf = new byte[0];
            _fixedFpsNum = 0;
            _fixedFpsDen = 0;
            _avgFps = 0;
            return this;
        }

        public void destruct()
        {
            if (_ctx != IntPtr.Zero)
            {
                // The context is destroyed before its block is freed, because the block belongs to
                // this class, not to libvpx.
                vpx_codec_destroy(_ctx);
                Marshal.FreeHGlobal(_ctx);
                _ctx = IntPtr.Zero;
            }
            if (_muxer != null)
            {
                // The end time is the last frame's pts plus its duration, e.g. 960 + 40 = 1000 ms;
                // with no frame, -1 + 0 is raised to 0.
                _muxer.close(Math.Max(0, _lastPts + _lastDuration));
                _muxer = null;
            }
        }

        public bool isOpen()
        {
            return _ctx != IntPtr.Zero;
        }

        // Frame times follow numFps/denFps frames a second instead of the frames' time spans
        public Status enableFixedFpsMode(int numFps, int denFps)
        {
            if (numFps <= 0 || denFps <= 0)
                return Status.ErrorFrameRate;
            _fixedFpsNum = numFps;
            _fixedFpsDen = denFps;
            return Status.Ok;
        }

        // Duration of the frames whose end time is not known
        public Status setAvgFrameRateHint(double avgFps)
        {
            // Written as a negated comparison so that NaN is rejected too.
            if (!(avgFps > 0))
                return Status.ErrorFrameRate;
            _avgFps = avgFps;
            return Status.Ok;
        }

        public Status open(string fileName, uint width, uint height)
        {
            IntPtr iface = vpx_codec_vp8_cx();
            if (iface == IntPtr.Zero)
                return Status.ErrorCodec;

            IntPtr cfg = Marshal.AllocHGlobal(kCfgSize);
            IntPtr ctx = Marshal.AllocHGlobal(kCtxSize);
            // The finally block always frees cfg and frees ctx unless ownership has moved to _ctx;
            // ctx is then IntPtr.Zero, which FreeHGlobal ignores.
            try
            {
                // The defaults fill the whole config; only width, height, time base and rate
                // control mode are overridden below.
                if (vpx_codec_enc_config_default(iface, cfg, 0) != 0)
                    return Status.ErrorConfig;
                Marshal.WriteInt32(cfg, kCfgWidth, (int)width);
                Marshal.WriteInt32(cfg, kCfgHeight, (int)height);
                Marshal.WriteInt32(cfg, kCfgTimebaseNum, 1);
                // A time base of 1/1000 makes pts and durations count milliseconds.
                Marshal.WriteInt32(cfg, kCfgTimebaseDen, 1000);
                Marshal.WriteInt32(cfg, kCfgEndUsage, kRcModeQ);

                if (vpx_codec_enc_init_ver(ctx, iface, cfg, IntPtr.Zero, kEncoderAbiVersion) != 0)
                    return Status.ErrorInit;
                try
                {
                    _muxer = new WebmMuxer(fileName, width, height);
                }
                catch (Exception)
                {
                    // Init succeeded, so the encoder is destroyed here; its block is still freed
                    // in finally.
                    vpx_codec_destroy(ctx);
                    return Status.ErrorFileOpen;
                }
                _ctx = ctx;
                ctx = IntPtr.Zero;
            }
            finally
            {
                Marshal.FreeHGlobal(cfg);
                Marshal.FreeHGlobal(ctx);
            }

            // Counters restart on each open; _lastPts -1 marks that no frame was encoded yet.
            _frameCount = 0;
            _lastPts = -1;
            _lastDuration = 0;
            return Status.Ok;
        }

        // Encodes one image (IntPtr.Zero flushes the encoder) and writes the frames that come out
        public Status encode(IntPtr img, FrameTimeSpan frameTime)
        {
            if (!isOpen())
                return Status.INTERNAL_ERROR;

            // A flush keeps pts and duration at 0 and does not advance the counters below.
            long pts = 0;
            long duration = 0;
            if (img != IntPtr.Zero)
            {
                Status timeStatus = computeFrameTime(frameTime, ref pts, ref duration);
                if (timeStatus != Status.Ok)
                    return timeStatus;
            }

            if (vpx_codec_encode(_ctx, img, pts, (UIntPtr)(ulong)duration, IntPtr.Zero, (UIntPtr)kDeadlineRealtime) != 0)
                return Status.ErrorEncoding;

            if (img != IntPtr.Zero)
            {
                _frameCount++;
                _lastPts = pts;
                _lastDuration = duration;
            }

            // A zero iterator starts a new pass; the loop drains every packet ready after this
            // call, which may be none or belong to earlier images.
            IntPtr iter = IntPtr.Zero;
            IntPtr pPacket;
            while ((pPacket = vpx_codec_get_cx_data(_ctx, ref iter)) != IntPtr.Zero)
            {
                FramePacket packet = (FramePacket)Marshal.PtrToStructure(pPacket, typeof(FramePacket));
                if (packet.kind != kFramePacket)
                    continue;

                int length = (int)(ulong)packet.sz;
                if (_frameBuf.Length < length)
                    _frameBuf = new byte[length];
                Marshal.Copy(packet.buf, _frameBuf, 0, length);
                try
                {
                    // packet.pts is the millisecond pts given to vpx_codec_encode for that image.
                    _muxer.writeFrame(_frameBuf, length, packet.pts, (_frameBuf[0] & 1) == 0);     // VP8 frame tag: bit 0 clear on key frames
                }
                catch (Exception)
                {
                    // Stops at the first write failure and leaves any remaining packets of this
                    // call unread.
                    return Status.ErrorDataWrite;
                }
            }
            return Status.Ok;
        }


        private Status computeFrameTime(FrameTimeSpan frameTime, ref long pts, ref long duration)
        {
            if (_fixedFpsNum > 0)
            {
                // Both values come from the frame count, so rounding does not add up: at 30/1 fps,
                // duration is round(33.3) = 33 and frame 3 gets pts round(100.0) = 100.
                pts = (long)Math.Round(_frameCount * 1000.0 * _fixedFpsDen / _fixedFpsNum);
                duration = Math.Max(1, (long)Math.Round(1000.0 * _fixedFpsDen / _fixedFpsNum));
                return Status.Ok;
            }

            // A negative begin time means no time is known, so the frame cannot be placed.
            if (frameTime == null || frameTime.TimeBeginTicks < 0)
                return Status.ErrorTimestamps;
            if (_frameCount == 0)
                _firstTicks = frameTime.TimeBeginTicks;

            // Ticks are 100 ns and are truncated to whole milliseconds: 1,004,999 ticks after the
            // first frame give pts 100, so two frames less than 1 ms apart can share a pts and
            // fail the check below.
            pts = (frameTime.TimeBeginTicks - _firstTicks) / TimeSpan.TicksPerMillisecond;
            if (pts < 0)
                return Status.ErrorNegativeTime;
            if (_frameCount > 0 && pts <= _lastPts)
                return Status.ErrorTimeRunsBackward;

            if (frameTime.TimeEndTicks >= 0)
            {
                duration = (frameTime.TimeEndTicks - frameTime.TimeBeginTicks) / TimeSpan.TicksPerMillisecond;
                if (duration < 0)
                    return Status.ErrorNegativeDuration;
                if (duration == 0)
                    return Status.ErrorZeroDuration;
            }
            else if (_avgFps > 0)
                duration = Math.Max(1, (long)Math.Round(1000.0 / _avgFps));
            else
                duration = (_frameCount > 0) ? pts - _lastPts : 1;
            return Status.Ok;
        }
    }
}
