using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;

namespace IXVAVIO
{
    /// <summary>
    /// Bilinear zoom split over NumScalingThreads worker threads plus the calling thread, each
    /// writing its own band of target lines.
    /// </summary>
    public class ZoomRenderer : IDisposable
    {
        private const uint NumScalingThreads = 2;

        public ZoomRenderer()
        {
            _buffer = null;

            _timeScaling = new ProfilerSample("Time scaling: " + ImgScalingMethod.BilinearFloat);
            _timeZoom = new ProfilerSample("Time zoom total: " + ImgScalingMethod.BilinearFloat);
            _bTimeScalingWritten = false;
            _bTimeZoomWritten = false;

            // Profiling ignores the first 50 zooms and times the next 100.
            _timeScaling.setSkipNumOfFirstRuns(50);
            _timeScaling.setMaxNumOfRuns(100);
            _timeZoom.setSkipNumOfFirstRuns(50);
            _timeZoom.setMaxNumOfRuns(100);

            // One slot per worker plus one for the calling thread, which always takes the last
            // slot.
            _numLinesPerThread = new uint[NumScalingThreads + 1];
            _scaleCommands = new ScaleCommand[NumScalingThreads + 1];
            for (uint i = 0; i < NumScalingThreads + 1; ++i)
            {
                _scaleCommands[i] = new ScaleCommand();
                _scaleCommands[i].setImageScalingMethod(ImgScalingMethod.BilinearFloat);
            }

            // create the scaling threads
            _scalerThreads = new ScalerThread[NumScalingThreads];
            for (uint i = 0; i < NumScalingThreads; ++i)
            {
                uint threadNumber = i + 1;
                _scalerThreads[i] = new ScalerThread("" + threadNumber); // for logging: names them thread 1..n
            }
        }


        private void dispose_()
        {
            if (_scalerThreads != null)
            {
                for (uint i = 0; i < NumScalingThreads; ++i)
                {
                    if (_scalerThreads[i] != null)
                    {
                        _scalerThreads[i].Dispose();
                    }
                    _scalerThreads[i] = null;
                }
                _scalerThreads = null;
            }

            if (_scaleCommands != null)
            {
                for (uint i = 0; i < NumScalingThreads + 1; ++i)
                {
                    _scaleCommands[i] = null;
                }
                _scaleCommands = null;
            }

            _numLinesPerThread = null;
        }

        // Zooms the part srcRect of src (32 bits per pixel) to the size of dstRect: the target lines are shared out between
        // the scaling threads and this thread. Returns the buffer with the result at its top left corner.
        public unsafe Bitmap zoom(Bitmap src, Rectangle srcRect, Rectangle dstRect)
        {
            _timeZoom.startTiming();
            // The returned bitmap is the internal buffer. It can be larger than dstRect, and the
            // next zoom reuses it or disposes it when it has to grow.
            Bitmap dst = getOrResizeBuffer(ref dstRect);
            BitmapData srcData = src.LockBits(new Rectangle(0, 0, src.Width, src.Height), ImageLockMode.ReadOnly, src.PixelFormat);
            BitmapData dstData = dst.LockBits(new Rectangle(0, 0, dst.Width, dst.Height), ImageLockMode.WriteOnly, dst.PixelFormat);
            try
            {
                ImgRect srcRegion = new ImgRect();
                // 4 bytes per pixel, so src must be 32 bits per pixel and srcRect must lie inside
                // src.
                srcRegion.data = srcData.Scan0 + srcRect.Y * srcData.Stride + srcRect.X * 4;
                srcRegion.stride = srcData.Stride;
                srcRegion.bufferSize = srcData.Stride * srcRect.Height;
                srcRegion.width = srcRect.Width;
                srcRegion.height = srcRect.Height;
                srcRegion.numLines = srcRect.Height;

                ImgRect dstRegion = new ImgRect();
                dstRegion.data = dstData.Scan0;
                dstRegion.stride = dstData.Stride;
                dstRegion.bufferSize = dstData.Stride * dstData.Height;
                dstRegion.width = dstRect.Width;
                dstRegion.height = dstRect.Height;

                uint numJobs = NumScalingThreads + 1;
                for (uint i = 0; i < numJobs; ++i)
                {
                    // Lines are split as evenly as possible, the first jobs taking the remainder.
                    // Example: 100 lines over 3 jobs give 34, 33, 33, each band starting where the
                    // previous one ended (offsets 0, 34, 67).
                    _numLinesPerThread[i] = (uint)dstRect.Height / numJobs + ((i < (uint)dstRect.Height % numJobs) ? 1u : 0u);
                    dstRegion.numLines = (int)_numLinesPerThread[i];
                    _scaleCommands[i].setSourceRegion(srcRegion);
                    _scaleCommands[i].setTargetRegion(dstRegion);
                    dstRegion.firstLine += dstRegion.numLines;
                }

                // Workers get their bands first so the calling thread's band runs alongside them.
                // The bitmaps are unlocked only after every worker reports done.
                for (uint i = 0; i < NumScalingThreads; ++i)
                {
                    _scalerThreads[i].submitWork(_scaleCommands[i]);
                }
                // This times only the calling thread's band, not the workers.
                _timeScaling.startTiming();
                callScalingMethod(_scaleCommands[NumScalingThreads].getSourceRegion(), _scaleCommands[NumScalingThreads].getTargetRegion());
                _timeScaling.stopTiming();
                for (uint i = 0; i < NumScalingThreads; ++i)
                {
                    _scalerThreads[i].waitForWorkDone();
                }
            }
            finally
            {
                // Unlocked in finally so both bitmaps are released even when scaling throws.
                src.UnlockBits(srcData);
                dst.UnlockBits(dstData);
            }
            _timeZoom.stopTiming();
            return dst;
        }

        // this is called every time a new vid frame has been fetched from cam AND the image is zoomed. -> AVOID HEAP ALLOCATIONS!
        private Bitmap getOrResizeBuffer(ref Rectangle dstRect)
        {
            // 64 additional pixels width to store overhang when copying multiple pixels at a time (uint64)
            // !!!!!!!!!!!!! THIS means we must always pass a buffer larger than actual required dest img size to zoom renderer
            Bitmap buffer = _buffer;

            // The buffer is reused while it is at least 64 px wider and as tall as the request; a
            // smaller request never shrinks it. The 64 extra columns take the overhang of
            // multi-pixel writes.
            if (buffer != null && buffer.Width >= dstRect.Width + 64 && buffer.Height >= dstRect.Height)
            {
                // the buffer is good as it is, no resizing required, requested dimensions LESS than current buffer
                return _buffer;
            }

            buffer = _buffer;
            if (buffer != null)
            {
                // Disposed here, so a bitmap returned by an earlier zoom must not be used after a
                // larger request.
                buffer.Dispose(); // we don't need it anymore
            }
            _buffer = new Bitmap(dstRect.Width + 64, dstRect.Height, Constants.PixelFormatArgb); // dispose buffer on exit

            return _buffer;
        }

        // -------------------------- apx. 90% of call time in this func ----------------------- //
        // src and dst must have the items:
        // IntPtr data;
        // int stride;
        // int bufferSize;
        // int width, height;
        unsafe private void callScalingMethod(ImgRect* src, ImgRect* dst)
        {
            ImageScaler.scaleByAlgoBilinear_NoBounds(src, dst);
        }


        void writeProfilerStats()
        {
        }

        // ............................................ //
        // private members:
        // ............................................ //
        private Bitmap _buffer;  // 2010-07-10 i dropped arrays - they take same time like Zoom after Resize - but idle CPU time is 30% higher


        // each thread must process approx. same amount of image area. number of lines per thread are stored here
        private uint[] _numLinesPerThread;

        // each thread has its own ScaleCommand instance 
        private ScaleCommand[] _scaleCommands;

        private ScalerThread[] _scalerThreads;  // for now keep it a simple array, not List<> ..

        // profiling
        private ProfilerSample _timeScaling;
        private ProfilerSample _timeZoom;
        private bool _bTimeScalingWritten;
        private bool _bTimeZoomWritten;

        #region IDisposable Members
        protected virtual void Dispose(bool disposing)
        {
            // This nulls the threads and commands, so zoom cannot be called afterwards.
            dispose_();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
