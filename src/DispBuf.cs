using System;
using System.Collections;
using System.Drawing;
using System.Threading;


namespace IXVAVIO
{
    // Display buffer storage class
    // ============================
    // This class implements a display buffer for camera capture and rendering.
    // It holds a list of preallocated image (bitmap) objects which are assigned as To/From
    // source and target buffers and for rendering. All locked objects are guaranteed to remain in the
    // buffer until they are explicitly unlocked. This guarantees that the user cannot overwrite
    // the buffer while being locked for writing or before a read has finished.
    // Unlocked buffers can be recycled dynamically when the buffer is full.


    //---------------------------------------------------------------------
    public class DispBuf
    {
        //-------------------------
        // Private data
        //-------------------------
        private string _mutex;                              // Mutex for protecting access to buffer read/write indeces
        private ArrayList _dispList;                        // List for pre-allocated DispBufImg-buffers representing a fixed-size FIFO. Array is used to enable indexing
        private int _idxWriteLast;                          // Absolute buffer index of last frame that was completed to be stored in FIFO
        private int _idxWrite;                              // Absolute buffer index for current write operation
        private int _idxRead;                               // Absolute buffer index for current read operation
        /// <summary>
        /// Stays between 0 and _dispList.Count. It is only raised by unlockWrite and lowered by
        /// unlockRead.
        /// </summary>
        private volatile int _numOfImgsStored;              // Currently stored (valid) number of _DispBufImgs (valid for reading)
        private volatile bool _bWriting;                    // True indicates ongoing write operation, only one such operation is supported
        private volatile bool _bReading;                    // True indicates ongoing read operation, only one such operation is supported
        private volatile bool _bBlocked;                    // True indicates that entire buffer has been manually blocked

        //---------------------------------------------------------------------
        // Constructor
        public DispBuf(int maxNumOfImages)
        {
            // Set default vars
            _mutex = "DispBuf_Mutex";
            // maxNumOfImages must be at least 1; with an empty list, lockForWrite takes the full
            // branch and indexes slot 0, which throws.
            _dispList = new ArrayList(maxNumOfImages);
            _idxWriteLast = 0;
            _idxWrite = 0;
            _idxRead = 0;
            _numOfImgsStored = 0;
            _bWriting = false;
            _bReading = false;
            _bBlocked = false;

            // Instantiate DispBufImgs
            for (int k = 0; k < maxNumOfImages; k++)
            {
                DispBufImg img = new DispBufImg(k);
                // All slots are 640x480 whatever the camera delivers; pixel reads take their
                // bounds from the bitmap itself.
                img.Bmp = new Bitmap(640, 480);
                _dispList.Add(img);
            }
        }


        //---------------------------------------------------------------------
        // Lock write buffer. Blocking.
        public DispBufImg lockForWrite()
        {
            // If buffer has been manually blocked (=suspended), return immediate failure
            if (_bBlocked == true)
            {
                _bWriting = false;
                return null;
            }

            // Declare buffer return object
            DispBufImg wImg;

            // Lock access to index management
            Monitor.Enter(_mutex);
            try
            {
                // Make sure no other write operation is active and that internal read and write index are pointing to the same marker
                if (_bWriting == true)
                {
                    throw (new Exception("DispBuf::lockForWrite(): lock/unlock mismatch"));
                }

                // Check if storage is not yet full
                if (_numOfImgsStored < _dispList.Count)
                {
                    // Get next write buffer
                    wImg = (DispBufImg)_dispList[_idxWrite];
                    // A slot the reader still holds makes this throw rather than block the camera
                    // thread.
                    if (wImg.bLocked == true)
                    {
                        throw (new Exception("DispBuf::lockForWrite(1): Already locked for " + wImg.LockTypeString));
                    }
                    // Signal ongoing write process
                    _bWriting = true;
                    // Lock produced image for exclusive use until unlockWrite() method is called
                    wImg.bLocked = true;
                    wImg.LockState = DispBufImg.LockType.Write;
                    // A zero counter tells lockForRead that this frame has not been shown yet.
                    wImg.DisplayedCounter = 0;      // will be be incremented and read by the decoupled render engine in a thread
                    wImg.BitsPerChannel = 0;
                    wImg.invalidateAnalysisMarkers();
                    wImg.Source = IVideoBuffer.Src.Camera;
                }
                else
                {
                    // If storage became full, reuse the most recently written buffer
                    wImg = (DispBufImg)_dispList[_idxWriteLast];
                    // On this path the count and indexes do not change: a full FIFO keeps its
                    // oldest frames and only the newest is overwritten. If the reader holds that
                    // frame, this throws.
                    if (wImg.bLocked == true)
                    {
                        throw (new Exception("DispBuf::lockForWrite(2): Already locked for " + wImg.LockTypeString));
                    }
                    // Signal ongoing write process
                    _bWriting = true;
                    // Lock produced image for exclusive use until unlockWrite() method is called
                    wImg.bLocked = true;
                    wImg.LockState = DispBufImg.LockType.Write;
                    wImg.DisplayedCounter = 0;      // will be be incremented and read by the decoupled render engine in a thread
                    wImg.BitsPerChannel = 0;
                    wImg.invalidateAnalysisMarkers();
                    wImg.Source = IVideoBuffer.Src.Camera;
                }
            }
            finally
            {
                // Let go of mutex
                Monitor.Exit(_mutex);
            }

            // Return write buffer reference
            return wImg;
        }


        //---------------------------------------------------------------------
        // Unlock write buffer (no blocking)
        public void unlockWrite(DispBufImg img)
        {
            // Lock access to index management
            Monitor.Enter(_mutex);
            try
            {
                if (img != null)
                {
                    // A null image, after a failed lock, only ends the write.
                    img.bLocked = false;
                    img.LockState = DispBufImg.LockType.NotLocked;

                    // Check if FIFO storage is not yet full
                    if (_numOfImgsStored < _dispList.Count)
                    {
                        // Advance write index in FIFO
                        _numOfImgsStored++;
                        // Remembers the slot just stored; when the FIFO is full, lockForWrite
                        // overwrites this slot.
                        _idxWriteLast = _idxWrite;
                        _idxWrite++;
                        // Wraps around: with 4 slots the index runs 0, 1, 2, 3, 0.
                        if (_idxWrite >= _dispList.Count)
                        {
                            _idxWrite = 0;
                        }
                    }
                }
            }
            finally
            {
                // Signal end of ongoing write process
                _bWriting = false;

                // Let go of mutex
                Monitor.Exit(_mutex);
            }
        }


        //---------------------------------------------------------------------
        // Unlock write buffer essentially discarding it (no blocking)
        public void unlockWriteAndDiscard(DispBufImg img)
        {
            // Lock access to index management
            Monitor.Enter(_mutex);
            try
            {
                if (img != null)
                {
                    // The indexes and the count stay as they were, so the frame is not queued and
                    // the next lockForWrite hands out the same slot again.
                    img.bLocked = false;
                    img.LockState = DispBufImg.LockType.NotLocked;
                }
            }
            finally
            {
                // Signal end of ongoing write process
                _bWriting = false;

                // Let go of mutex
                Monitor.Exit(_mutex);
            }
        }


        //---------------------------------------------------------------------
        // Lock read buffer. Blocking.
        public DispBufImg lockForRead(bool bKeepAtLeastOne)
        {
            // If buffer has been manually blocked (=suspended), return immediate failure
            if (_bBlocked == true)
            {
                // Like lockForWrite, readers get null while clear() runs.
                _bReading = false;
                return null;
            }

            // Declare local vars
            DispBufImg rImg;
            int nIdxTarget;

            // Lock access to index maintenance
            Monitor.Enter(_mutex);
            try
            {
                // Only one read operation can be ongoing at a time
                if (_bReading == true)
                {
                    // Only one reader is supported; locking twice without unlockRead throws.
                    throw (new Exception("DispBuf::lockForRead(): lock/unlock mismatch!"));
                }

                // Check for any data to fetch
                if (_numOfImgsStored == 0)
                {
                    // Returns without setting _bReading; calling unlockRead(null) afterwards is
                    // harmless.
                    return null;
                }

                // Get next read buffer (in FIFO) to process
                rImg = (DispBufImg)_dispList[_idxRead];

                // Check if buffer is empty or already displayed (transient state between write-end and read) and next is waiting for read
                if ((_numOfImgsStored > 1) && (rImg.DisplayedCounter > 0))
                {
                    // Get next one - if exist
                    nIdxTarget = _idxRead + 1;
                    // Skips a head frame that was kept and already shown, without moving _idxRead;
                    // unlockRead then moves it by one. Example: 4 slots, _idxRead 1, 2 stored,
                    // slot 1 shown: slot 2 is read, and afterwards _idxRead is 2 with 1 stored.
                    nIdxTarget = (nIdxTarget < _dispList.Count) ? nIdxTarget : 0;
                    rImg = (DispBufImg)_dispList[nIdxTarget];
                }

                // Check that buffer is not locked for Write or already for Read before trying to lock it (can occur when buffer overflows and buffer is locked for read and write simultaneously)
                if (rImg.bLocked == true)
                {
                    if (rImg.LockState == DispBufImg.LockType.Write)
                    {
                        // A frame still being written is not an error: the reader gets null and
                        // tries again on its next call.
                        return null;
                    }
                    else
                    {
                        throw (new Exception("DispBuf::lockForRead(): Already locked for read!"));
                    }
                }

                // Signal ongoing read process
                _bReading = true;

                // Lock produced image for exclusive use until unlockRead() method is called
                rImg.bLocked = true;
                rImg.LockState = DispBufImg.LockType.Read;
            }
            finally
            {
                // Let go of mutex
                Monitor.Exit(_mutex);
            }

            // Return read buffer reference
            return rImg;
        }


        //---------------------------------------------------------------------
        // Unlock read buffer (no blocking)
        public void unlockRead(DispBufImg img)
        {
            unlockRead(img, false);
        }


        //---------------------------------------------------------------------
        // Overloaded method for unlockRead() for GDI-rendering since GDI indicates desire to re-display same bitmap (if we want smooth motion)
        public void unlockRead(DispBufImg img, bool bKeepAtLeastOne)
        {
            // Lock access to FIFO pointers
            Monitor.Enter(_mutex);
            try
            {
                if (img != null)
                {
                    img.bLocked = false;
                    img.LockState = DispBufImg.LockType.NotLocked;
                    // Any count above zero marks the frame as shown for lockForRead.
                    img.DisplayedCounter++;

                    // Don't advance FIFO while the buffer is blocked
                    if (_bBlocked == true)
                    {
                        // The return still runs the finally block, so the mutex is released and
                        // _bReading is cleared.
                        return;
                    }

                    // Check FIFO
                    if (_numOfImgsStored > 0)
                    {
                        // Advance read index in FIFO - if desired (GDI-renderer)
                        if (bKeepAtLeastOne)
                        {
                            // The GDI renderer keeps the last frame queued so it can draw it
                            // again; with only one frame stored, nothing moves.
                            if (_numOfImgsStored > 1)
                            {
                                _idxRead++;
                                _numOfImgsStored--;
                            }
                        }
                        else
                        {
                            _idxRead++;
                            _numOfImgsStored--;
                        }
                        // A single increment can pass the end only by one, so one wrap check is
                        // enough.
                        if (_idxRead >= _dispList.Count)
                        {
                            _idxRead = 0;
                        }
                    }
                }
            }
            finally
            {
                // Signal end of ongoing read process
                _bReading = false;

                // Let go of mutex
                Monitor.Exit(_mutex);
            }
        }


        //---------------------------------------------------------------------
        // Check if the argument bitmap is locked. Blocking.
        public bool isBitmapLocked(Bitmap bmp)
        {
            bool ok;

            // Check invalid arg
            if (bmp == null)
            {
                return false;
            }

            // Lock access to index management
            Monitor.Enter(_mutex);
            try
            {
                // Only one write operation can be ongoing at a time, check if writing or reading is active before doing anything
                if ((_bWriting == true) || (_bReading == true))
                {
                    // Check if buffer image contains requested bitmap
                    DispBufImg pImg;
                    // The search runs only while a read or write is in progress, because only then
                    // can a slot be locked. A bitmap that is not in the buffer gives false.
                    int numImgs = _dispList.Count;
                    for (int k = 0; k < numImgs; k++)
                    {
                        pImg = (DispBufImg)_dispList[k];
                        if (Object.ReferenceEquals(pImg.Bmp, bmp) == true)
                        {
                            // Return bool value
                            return pImg.bLocked;
                        }
                    }
                }
                ok = false;
            }
            finally
            {
                // Let go of mutex
                Monitor.Exit(_mutex);
            }

            // Return bool value
            return ok;
        }


        //---------------------------------------------------------------------
        // Get gray-level pixel value of a buffered bitmap that is not locked. -1 = error
        public int getGrayscalePixelAt(Bitmap bmp, int x, int y)
        {
            // Check invalid arg
            if (bmp == null)
            {
                return -1;                              // invalid
            }

            // Lock access to index management
            Monitor.Enter(_mutex);
            try
            {
                // Check invalid coordinates
                int wid, hei;
                DispBufImg img;

                // Check if buffer image contains requested bitmap
                int numImgs = _dispList.Count;
                for (int k = 0; k < numImgs; k++)
                {
                    img = (DispBufImg)_dispList[k];
                    if (Object.ReferenceEquals(img.Bmp, bmp) == true)
                    {
                        // Locked buffers cannot be sampled
                        if (img.bLocked == true)
                        {
                            // The same -1 is returned for a locked slot, a bitmap not in the
                            // buffer and coordinates outside it; callers cannot tell these cases
                            // apart.
                            return -1;                              // invalid
                        }

                        // Get corresponding bitmap
                        Bitmap imgBmp = img.Bmp;
                        wid = imgBmp.Width;
                        hei = imgBmp.Height;
                        if ((x >= 0) && (y >= 0) && (x < wid) && (y < hei))
                        {
                            // Get pixel rgb and convert to gray-level value
                            var rgb = img.Bmp.GetPixel(x, y);
                            double R = rgb.R, G = (uint)rgb.G, B = (uint)rgb.B;
                            // The weights add up to 1, so the result is 0 to 255, truncated.
                            // Example: R 200, G 100, B 50 gives 59 + 60 + 5.5 = 124.5, which
                            // becomes 124.
                            int gray = (int)((G * 0.59) + (R * 0.3) + (B * 0.11));
                            return gray;
                        }
                        else
                        {
                            return -1;                              // invalid
                        }
                    }
                }
                return -1;                              // invalid
            }
            finally
            {
                // Let go of mutex
                Monitor.Exit(_mutex);
            }

        }


        //---------------------------------------------------------------------
        // Clear buffer (restarts from initial state). 
        public void clear()
        {
            // Raise block flag to request readers/writers exit prior to indexing etc is performed
            if (_bBlocked == false)
            {
                // Blocking first makes new lock calls return null, so only operations already in
                // progress are waited for. If the buffer is already blocked, clear() does nothing.
                _bBlocked = true;

                // Make sure above write takes place before going on
                Thread.MemoryBarrier();

                // We want to to guarantee that we get lock access without blocking if some process got stuck, but we don't timeout till 10s has passed
                DateTime tAttempt = DateTime.Now;
                // The mutex is kept only once no read or write is active; otherwise it is released
                // so the pending unlock can run.
                while (true)
                {
                    // Try to get lock access for 5ms periods
                    bool bLockGranted = Monitor.TryEnter(_mutex, 5);

                    // Check if we have access and if buffer is finished with its reading and writing operations
                    if (bLockGranted == true)
                    {
                        if ((_bReading == false) && (_bWriting == false))
                        {
                            // Exit while() -loop since we got access and buffer is not being manipulated
                            break;
                        }
                        else
                        {
                            // Release lock since we cannot access buffer yet
                            Monitor.Exit(_mutex);
                        }
                    }

                    // Give other threads a chance to finish
                    Thread.Sleep(1);

                    // Apply watchdog and give up if we're stuck for a while
                    TimeSpan tDiff = (DateTime.Now - tAttempt);
                    // After 10 s the exception leaves _bBlocked true, so every later lock call
                    // returns null.
                    if (tDiff.TotalSeconds > 10)
                    {
                        throw (new Exception("WARNING: Possible deadlock in DispBuf::clear()!"));
                    }
                }

                // Reset indexes
                _idxWriteLast = 0;
                _idxWrite = 0;
                _idxRead = 0;
                _numOfImgsStored = 0;

                // Also check DispBufImgs and if locked then unlock
                DispBufImg img;
                int numImgs = _dispList.Count;
                for (int k = 0; k < numImgs; k++)
                {
                    img = (DispBufImg)_dispList[k];
                    img.bLocked = false;
                    img.LockState = DispBufImg.LockType.NotLocked;
                    img.DisplayedCounter = 0;
                    // Resets Id to the slot number, overwriting any id a writer stored.
                    img.Id = k;
                }

                // The mutex is released before unblocking, so no operation can see indexes that
                // are only half reset.
                Monitor.Exit(_mutex);

                // Free-up buffer again so that writers/readers can use it again
                _bBlocked = false;
            }
        }


        //---------------------------------------------------------------------
        // Unit test of requesting exclusive write and read access to buffer (instantiated in main by two threads)
        public void unitTestWriter(Object param)
        {
            // Set up handles to thread params
            DispBuf pBuf = (DispBuf)param;

            Console.WriteLine("-- Writer thread running");

            // Run test cycle
            for (uint n = 0; n < 100; n++)
            {
                // Get buffer to write to
                DispBufImg img = pBuf.lockForWrite();

                // Check that one exists
                if (img != null)
                {
                    // Tag image with the cycle number
                    img.Id = (int)n + 1;
                }

                // Release buffer again
                pBuf.unlockWrite(img);

                // Check if buffer needs complete clearing (every 50 cycles)
                if ((n % 50) == 49)
                {
                    // Clears at n = 49 and n = 99, exercising clear() while the reader is active.
                    pBuf.clear();
                }

                // Simulate slower camera working in background
                Thread.Sleep(20);
            }

            Console.WriteLine("-- Writer thread stopping");
        }


        //---------------------------------------------------------------------
        // Unit test for renderer
        public void unitTestReader(System.Object param)
        {
            Console.WriteLine("-- Reader thread running");
            // Set up handles to thread params
            DispBuf pBuf = (DispBuf)param;

            // The reader runs twice as fast as the writer (10 ms against 20 ms), so empty reads
            // and the keep-at-least-one path both occur.
            for (uint n = 100; n > 0; n--)
            {
                // Get read access to next image
                DispBufImg img = pBuf.lockForRead(true);
                // Null is expected when the buffer is empty, blocked or being written;
                // unlockRead(null) still ends the read.
                if (img != null)
                {
                    double fill = pBuf.Fullness;
                    Console.WriteLine("Got " + img.Id + " (" + fill.ToString("F2") + "%)");
                }
                else
                {
                    Console.WriteLine("Got nullptr");
                }

                // Release image again
                pBuf.unlockRead(img, true);

                // Simulate slower renderer working in foreground
                Thread.Sleep(10);
            }

            Console.WriteLine("-- Reader thread stopping");
        }


        // HELPERS ////////////////////////////////////////////////////////////////////////

        //---------------------------------------------------------------------
        // Get current state for buffer storage
        public double Fullness
        {
            get
            {
                // Current state = Fill level in percent (0 ... 100)

                // Make sure other one is not writing
                Monitor.Enter(_mutex);
                double capacity, numStored = 0.0;
                double fillLevel = 0.0;
                try
                {
                    capacity = _dispList.Count;
                    numStored = (double)_numOfImgsStored;
                }
                finally
                {
                    Monitor.Exit(_mutex);
                }
                // An empty list gives 0 rather than NaN. Example: 3 of 8 stored gives 37.5.
                if (capacity > 0)
                {
                    fillLevel = numStored / capacity * 100.0;
                }
                return fillLevel;
            }
        }


        // DIAGNOSTIC HELPERS /////////////////////////////////////////////////////////////

        public int NumOfImages
        {
            get
            {
                // Return value
                int n;

                // Lock access to index management
                Monitor.Enter(_mutex);
                try
                {
                    n = _numOfImgsStored;
                }
                finally
                {
                    // Let go of mutex
                    Monitor.Exit(_mutex);
                }

                return n;
            }
        }


        public bool IsFull
        {
            get
            {
                bool ok;

                // Lock access to index management
                Monitor.Enter(_mutex);
                try
                {
                    // When true, further frames overwrite only the newest slot until the reader
                    // frees one.
                    ok = (_numOfImgsStored == _dispList.Count);
                }
                finally
                {
                    // Let go of mutex
                    Monitor.Exit(_mutex);
                }

                return ok;
            }
        }

    }

}
