/*
 * Records incoming camera frames into two in-memory image buffers and presents them as one
 * playable video buffer. Each store call takes the lock on `_buffers`, advances the recording
 * state machine, and then appends the frame to the active buffer only while `_flagRecording` is
 * nonzero. `reConfigure` chooses either one buffer (single pass or ring) or twin buffers (a
 * pre-trigger ring buffer followed by a post-trigger single buffer). When pre/post-trigger
 * recording is requested with T1 or T2 at zero, a single buffer emulates it, and `_recordingMode`
 * then differs from `_origRequestedMode`; the trigger, restart and state-machine code all branch
 * on that difference. In twin states, reads use one global frame index running through buffer 0
 * and then buffer 1; in the single-buffer state, reads go straight to the active buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Drawing;
using System.Threading;


namespace IXVAVIO
{
    public class RamRecorder : IVideoBuffer
    {
        /// <summary>
        /// Receives the completion callback; when null, `updateRecordingStateMachine` neither calls
        /// it nor clears `_flagRecording`.
        /// </summary>
        private IRamRecorderEvents _eventHandler;
        /// <summary>
        /// Stored by `connectToGridItemsCache` and handed to the buffers only by `reConfigure` and
        /// `clearAndReStartRamRecord`.
        /// </summary>
        private GridDrawItemsCache _gridItemsCache;

        /// <summary>
        /// Mode actually configured on the buffers; it is set only when `reConfigure` succeeds.
        /// </summary>
        private RamRecordingMode _recordingMode;
        /// <summary>
        /// Mode the caller asked for. It differs from `_recordingMode` only when pre/post-trigger
        /// recording is emulated by a single buffer.
        /// </summary>
        private RamRecordingMode _origRequestedMode;

        /// <summary>
        /// `SingleBufferRecord` covers the single-pass, ring and emulated modes. The other three
        /// track the twin pre/post-trigger flow, although `TwinBufferRecordReady` is also set
        /// briefly during emulated ring recording.
        /// </summary>
        public enum State
        {
            SingleBufferRecord,
            TwinBufferPreTriggerRecord,
            TwinBufferPostTriggerRecord,
            TwinBufferRecordReady,
        }

        /// <summary>
        /// Index of the buffer receiving frames. It becomes 1 at the trigger in twin mode and stays
        /// 1 until a reconfigure or restart.
        /// </summary>
        private int _activeBufferIdx;
        /// <summary>
        /// Frame count of the active buffer only, written with `Interlocked` so that
        /// `NumOfFramesInActiveBuffer` can read it without taking the lock.
        /// </summary>
        private int _numOfFramesInActiveBuffer;
        private State _state;
        /// <summary>
        /// The array also serves as the lock object guarding the state, mode, index and buffer
        /// contents.
        /// </summary>
        private RamImageBuf[] _buffers = new RamImageBuf[2];
        private SettingsLog _settingsLog;

        /// <summary>
        /// A long used as a boolean through `Interlocked`: nonzero means store calls accept frames,
        /// and `getflagRecording` reads it without the lock.
        /// </summary>
        private long _flagRecording;

        /// <summary>
        /// Both branches run the same cleanup, and the `finally` blocks make sure `base.Dispose`
        /// still runs if releasing a buffer throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // dispose managed resources
                    cleanupManagedObjects();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else 
            {
                try
                {
                    cleanupManagedObjects();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        /// <summary>
        /// Clears and disposes each buffer and nulls its slot, so a repeated call skips it. Members
        /// that index `_buffers` without a null check must not be used after this runs.
        /// </summary>
        private void cleanupManagedObjects() 
        {
            for (int kk = 0; kk < _buffers.Length; ++kk)
            {
                RamImageBuf buf = _buffers[kk];
                if (buf != null)
                {
                    buf.clear();
                    _buffers[kk].Dispose();
                    _buffers[kk] = null;
                }
            }
        }

        /// <summary>
        /// Starts in single-pass, single-buffer state with `_flagRecording` at 0, so store calls
        /// return false until `reConfigure` or `clearAndReStartRamRecord` turns recording on.
        /// </summary>
        public RamRecorder(IRamRecorderEvents eventHandler)
            : base(null, Src.Ram)
        {
            _eventHandler = eventHandler;
            _gridItemsCache = null;
            _recordingMode = RamRecordingMode.SinglePassRecord;
            _activeBufferIdx = 0;
            _numOfFramesInActiveBuffer = 0;
            _state = State.SingleBufferRecord;

            _buffers[0] = new RamImageBuf();
            _buffers[1] = new RamImageBuf();
            _settingsLog = new SettingsLog();
            _flagRecording = 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool storeGray8(DateTime myTime, byte* pImg, int xRes, int yRes)
        {
            // The state machine runs before the store, so the frame that fills a buffer is still
            // stored, and the call after it detects fullness and stops recording before storing
            // anything.
            lock (_buffers)
            {
                updateRecordingStateMachine();
                if (Interlocked.Read(ref _flagRecording) == 0) { return false; }

                // The active buffer's nonzero result means success; this method turns that into a
                // bool.
                int store_res = _buffers[_activeBufferIdx].storeGray8(myTime, pImg, xRes, yRes);
                // Publishes the count of the active buffer alone, not the total across both
                // buffers.
                Interlocked.Exchange(ref _numOfFramesInActiveBuffer, _buffers[_activeBufferIdx].NumOfFrames);
                return (store_res != 0);
            }
        }

        /// <summary>
        /// Same lock, state-machine and flag flow as `storeGray8`, for 12-bit grayscale data.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool storeGray12(DateTime myTime, byte* pImg, int xRes, int yRes)
        {
            lock (_buffers)
            {
                updateRecordingStateMachine();
                if (Interlocked.Read(ref _flagRecording) == 0) { return false; }

                int store_res = _buffers[_activeBufferIdx].storeGray12(myTime, pImg, xRes, yRes);
                Interlocked.Exchange(ref _numOfFramesInActiveBuffer, _buffers[_activeBufferIdx].NumOfFrames);
                return (store_res != 0);
            }
        }

        /// <summary>
        /// Same flow as `storeGray8`; the bit depth and byte order are passed through to the active
        /// buffer unchanged.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool storeGray16(DateTime myTime, ushort* pImg, int xRes, int yRes, int bits,
                                [MarshalAs(UnmanagedType.U1)]bool bBigEndian)
        {
            lock (_buffers)
            {
                updateRecordingStateMachine();
                if (Interlocked.Read(ref _flagRecording) == 0) { return false; }

                int store_res = _buffers[_activeBufferIdx].storeGray16(myTime, pImg, xRes, yRes, bits, bBigEndian);
                Interlocked.Exchange(ref _numOfFramesInActiveBuffer, _buffers[_activeBufferIdx].NumOfFrames);
                return (store_res != 0);
            }
        }

        /// <summary>
        /// Same flow as the raw-pointer store methods, but the source is a `Bitmap`.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool storeBmp(DateTime myTime, Bitmap bmp, int bits)
        {
            lock (_buffers)
            {
                updateRecordingStateMachine();
                if (Interlocked.Read(ref _flagRecording) == 0) { return false; }

                int store_res = _buffers[_activeBufferIdx].storeBmp(myTime, bmp, bits);
                Interlocked.Exchange(ref _numOfFramesInActiveBuffer, _buffers[_activeBufferIdx].NumOfFrames);
                return (store_res != 0);
            }
        }

        /// <summary>
        /// Empties both buffers and resets the active count, but leaves the state, the mode and
        /// `_flagRecording` as they were.
        /// </summary>
        public void clear() 
        {
            lock (_buffers) 
            {
                for (int i = 0; i < _buffers.Length; ++i) 
                {
                    RamImageBuf buffer = _buffers[i];
                    if (buffer != null) 
                    {
                        buffer.clear();
                    }
                }
                Interlocked.Exchange(ref _numOfFramesInActiveBuffer, 0);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool reConfigure(RamRecordingMode mode, RamRecorderTimeLimits limits) 
        {
            lock (_buffers) 
            {
                // The count is reset first, so it reads 0 even when a later buffer reconfigure
                // fails and the method returns false.
                Interlocked.Exchange(ref _numOfFramesInActiveBuffer, 0);

                // Twin buffers cannot be used when one limit is zero, so the request is emulated.
                // With T1 defined, a ring buffer records right away and a trigger stops it.
                // Otherwise a single-pass buffer waits with recording off until
                // `changeRecordingBufferTriggerSignal` turns it on.
                if (mode == RamRecordingMode.PreAndPostTriggerBufferRecord 
                    && limits.isOneOfMaxBufferTimesT1orT2Zero())
                {
                    _origRequestedMode = RamRecordingMode.PreAndPostTriggerBufferRecord;
                    if (limits.isMaxBufferTimeT1Defined()) 
                    {
                        mode = RamRecordingMode.ContinuosRingBuffer;
                        Interlocked.Exchange(ref _flagRecording, 1);
                    }
                    else 
                    {
                        mode = RamRecordingMode.SinglePassRecord;
                        Interlocked.Exchange(ref _flagRecording, 0);
                    }
                    // Per requirement 583 - if one of the buffering times T1 or T2 is undefined, T1 shall take the time T1+T2 and T2 shall be disabled.
                    limits.MaxBufferTimeContinuous = limits.getMaxOfBufferingTimes();
                }
                else 
                {
                    // Every request that is not emulated records immediately.
                    _origRequestedMode = mode;
                    Interlocked.Exchange(ref _flagRecording, 1);
                }

                // Buffer 0 is a ring buffer limited by T1 that keeps the latest pre-trigger
                // frames; buffer 1 is a single buffer limited by T2 that fills after the trigger.
                // A failed buffer reconfigure returns false with `_state` and `_activeBufferIdx`
                // already changed but `_recordingMode` still holding the old mode.
                if (mode == RamRecordingMode.PreAndPostTriggerBufferRecord)
                {
                    // Configure circular buffer twin record
                    _activeBufferIdx = 0;
                    _state = State.TwinBufferPreTriggerRecord;

                    _buffers[0].clear();
                    if (!_buffers[0].reConfigure(RamImageBuf.BufferingMode.RingBuffer)) { return false; }
                    _buffers[0].BufferingTimeLimit = limits.MaxBufferTimeT1;
                    _buffers[0].connectToGridItemsCache(_gridItemsCache);

                    _buffers[1].clear();
                    if (!_buffers[1].reConfigure(RamImageBuf.BufferingMode.SingleBuffer)) { return false; }
                    _buffers[1].BufferingTimeLimit = limits.MaxBufferTimeT2;
                    _buffers[1].connectToGridItemsCache(_gridItemsCache);
                }
                else 
                {
                    _activeBufferIdx = 0;
                    _state = State.SingleBufferRecord;

                    // Re-enters the lock already held on this thread, which `Monitor` allows; this
                    // empties buffer 1, which single-buffer modes leave unused.
                    clear();
                    // The limit is boxed as a `ValueType`, and a null limit is passed to the
                    // buffer as null.
                    ValueType time_limit = limits.MaxBufferTimeContinuous;
                    if (time_limit != null)
                    {
                        _buffers[_activeBufferIdx].BufferingTimeLimit = time_limit;
                    }
                    else 
                    {
                        _buffers[_activeBufferIdx].BufferingTimeLimit = null;
                    }
                    _buffers[_activeBufferIdx].connectToGridItemsCache(_gridItemsCache);
                    // Any mode other than these two leaves the buffer's existing buffering mode in
                    // place.
                    if (mode == RamRecordingMode.SinglePassRecord)
                    {
                        if (!_buffers[_activeBufferIdx].reConfigure(RamImageBuf.BufferingMode.SingleBuffer)) { return false; }
                    }
                    else if (mode == RamRecordingMode.ContinuosRingBuffer)
                    {
                        if (!_buffers[_activeBufferIdx].reConfigure(RamImageBuf.BufferingMode.RingBuffer)) { return false; }
                    }
                }
                // Reached only after every buffer reconfigure has succeeded.
                _recordingMode = mode;
                return true;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isRamBufferFull()
        {
            lock (_buffers)
            {
                // In every twin state the recorder counts as full only once it reaches
                // `TwinBufferRecordReady`, so a pre-trigger ring buffer never reports full here.
                if (_state != State.SingleBufferRecord)
                {
                    return _state == State.TwinBufferRecordReady;
                }
                else
                {
                    return _buffers[_activeBufferIdx].isRamBufferFull();
                }
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool changeRecordingBufferTriggerSignal()
        {
            lock (_buffers)
            {
                // First trigger in real twin mode: frames now go to buffer 1, and
                // `_numOfFramesInActiveBuffer` restarts from 0 for it.
                if (_state == State.TwinBufferPreTriggerRecord)
                {
                    _activeBufferIdx = 1;
                    _state = State.TwinBufferPostTriggerRecord;
                    Interlocked.Exchange(ref _numOfFramesInActiveBuffer, 0);
                    return true;
                }
                // In every other twin state, including post-trigger and ready, a further trigger
                // is ignored and returns false.
                if (_state != State.SingleBufferRecord)
                {
                    return false;
                }
                if (_recordingMode == _origRequestedMode)
                {
                    // Ignore start-stop-start scenario that happens when there's a delay involved
                    return false;
                }

                // From this point on, waiting for start signal in order to resume recording
                // Buffer was stopped once end signal is arrived otherwise!
                if (_recordingMode == RamRecordingMode.ContinuosRingBuffer)
                {
                    _state = State.TwinBufferRecordReady;
                    Interlocked.Exchange(ref _flagRecording, 0);
                }
                else
                {
                    Interlocked.Exchange(ref _flagRecording, 1);
                }
                return true;
            }
        }

        /// <summary>
        /// Restarts recording with the current configuration without reconfiguring the buffers'
        /// modes or limits.
        /// </summary>
        public void clearAndReStartRamRecord() 
        {
            lock (_buffers) 
            {
                Interlocked.Exchange(ref _numOfFramesInActiveBuffer, 0);
                // Twin mode restarts from the pre-trigger phase with both buffers emptied and
                // recording on.
                if (_recordingMode == RamRecordingMode.PreAndPostTriggerBufferRecord)
                {
                    _activeBufferIdx = 0;

                    Interlocked.Exchange(ref _flagRecording, 1);
                    _state = State.TwinBufferPreTriggerRecord;

                    _buffers[0].clear();
                    _buffers[1].clear();
                }
                if (_recordingMode == RamRecordingMode.SinglePassRecord || _recordingMode == RamRecordingMode.ContinuosRingBuffer)
                {
                    _activeBufferIdx = 0;

                    Interlocked.Exchange(ref _flagRecording, 1);
                    _state = State.SingleBufferRecord;

                    _buffers[0].clear();
                    _buffers[1].clear();

                    // Emulated single-pass mode has `_recordingMode` different from
                    // `_origRequestedMode` and a single-buffer buffer 0, so recording stays off
                    // until the next trigger. Emulated ring mode keeps recording on.
                    if ((_recordingMode != _origRequestedMode) && (_buffers[0].Mode == RamImageBuf.BufferingMode.SingleBuffer))
                    {
                        Interlocked.Exchange(ref _flagRecording, 0);
                    }
                }
                // Reattaching here lets a cache set by `connectToGridItemsCache` since the last
                // configuration take effect.
                _buffers[0].connectToGridItemsCache(_gridItemsCache);
                _buffers[1].connectToGridItemsCache(_gridItemsCache);
            }
        }

        /// <summary>
        /// Only stores the cache; the buffers receive it on the next `reConfigure` or
        /// `clearAndReStartRamRecord`.
        /// </summary>
        public void connectToGridItemsCache(GridDrawItemsCache cache) 
        {
            lock (_buffers) 
            {
                _gridItemsCache = cache;
            }
        }

        /// <summary>
        /// Applied to both buffers, so frames render alike whichever buffer holds them.
        /// </summary>
        public override void setGridRenderStyles(DrawItemStyles styles)
        {
            lock (_buffers)
            {
                _buffers[0].setGridRenderStyles(styles);
                _buffers[1].setGridRenderStyles(styles);
            }
        }

        public override void setRenderGridAndGuideLines([MarshalAs(UnmanagedType.U1)]bool bDoRender)
        {
            lock (_buffers)
            {
                _buffers[0].setRenderGridAndGuideLines(bDoRender);
                _buffers[1].setRenderGridAndGuideLines(bDoRender);
            }
        }

        /// <summary>
        /// Copies parameters from the source into this recorder's own log, without taking the lock.
        /// </summary>
        public void updateSettingsLog(SettingsLog sourceLog)
        {
            sourceLog.copyParametersTo(_settingsLog);
        }

        public void clearCachedSettingsLog()
        {
            _settingsLog.clearCache();
        }

        public long getflagRecording()
        {
            return Interlocked.Read(ref _flagRecording);
        }

        /// <summary>
        /// Returns whatever `copyParametersTo` yields for a fresh log filled from this recorder's
        /// log.
        /// </summary>
        public override SettingsLog cloneCurrentSettingsLogOrNull()
        {
            SettingsLog cloned = new SettingsLog();
            return _settingsLog.copyParametersTo(cloned);
        }

        /// <summary>
        /// Sums both buffers; single-buffer modes keep buffer 1 cleared, so there the total equals
        /// buffer 0's count.
        /// </summary>
        public override int getNumOfFrames()
        {
            lock (_buffers)
            {
                return getNumOfFramesImpl();
            }
        }

        public override int getFirstFrameIterator()
        {
            return 0;
        }

        public override int getLastFrameIterator()
        {
            lock (_buffers)
            {
                // In single state the buffer's own iterator scheme is used; twin states use a
                // global index.
                if (_state == State.SingleBufferRecord)
                {
                    return _buffers[_activeBufferIdx].getLastFrameIterator();
                }

                // With 30 frames in buffer 0 and 20 in buffer 1 the last global index is 49; with
                // no frames it is clamped to 0.
                int numOfFrames = getNumOfFramesImpl() - 1;
                if (numOfFrames < 0)
                {
                    return 0;
                }
                return numOfFrames;
            }
        }

        /// <summary>
        /// Wraps past the end using the total count across both buffers: with 50 frames, 49 becomes
        /// 0.
        /// </summary>
        public override int nextFrame(int iterator)
        {
            lock (_buffers)
            {
                iterator++;
                int numOfFrames = getNumOfFramesImpl();
                if (iterator >= numOfFrames)
                {
                    iterator = getFirstFrameIterator();
                }
                return iterator;
            }
        }

        /// <summary>
        /// Wraps below 0 to `getLastFrameIterator`, which in single state comes from the active
        /// buffer.
        /// </summary>
        public override int prevFrame(int iterator)
        {
            lock (_buffers)
            {
                iterator--;
                if (iterator < getFirstFrameIterator())
                {
                    iterator = getLastFrameIterator();
                }
                return iterator;
            }
        }

        public override Bitmap getFirstFrame(ref int iterator, Bitmap bmp, ImageInfo info)
        {
            lock (_buffers)
            {
                // Single state passes the caller's iterator straight to the buffer, which updates
                // it by reference in that buffer's own scheme.
                if (_state == State.SingleBufferRecord)
                {
                    return _buffers[_activeBufferIdx].getFirstFrame(ref iterator, bmp, info);
                }

                // Twin states hand back the global index through `ref`, so the caller's next call
                // continues across the boundary between buffers.
                int global_iterator = getFirstFrameIterator();
                iterator = global_iterator;
                return getFrameByGlobalIterator(global_iterator, bmp, info);
            }
        }

        public override Bitmap getLastFrame(ref int iterator, Bitmap bmp, ImageInfo info)
        {
            lock (_buffers)
            {
                if (_state == State.SingleBufferRecord)
                {
                    return _buffers[_activeBufferIdx].getLastFrame(ref iterator, bmp, info);
                }

                int global_iterator = getLastFrameIterator();
                iterator = global_iterator;
                return getFrameByGlobalIterator(global_iterator, bmp, info);
            }
        }

        public override Bitmap getNextFrame(ref int iterator, Bitmap bmp, ImageInfo info)
        {
            lock (_buffers)
            {
                if (_state == State.SingleBufferRecord)
                {
                    return _buffers[_activeBufferIdx].getNextFrame(ref iterator, bmp, info);
                }

                // `nextFrame` re-enters the lock held on this thread and wraps at the combined
                // frame count.
                int global_iterator = nextFrame(iterator);
                iterator = global_iterator;
                return getFrameByGlobalIterator(global_iterator, bmp, info);
            }
        }

        public override Bitmap getPrevFrame(ref int iterator, Bitmap bmp, ImageInfo info)
        {
            lock (_buffers)
            {
                if (_state == State.SingleBufferRecord)
                {
                    return _buffers[_activeBufferIdx].getPrevFrame(ref iterator, bmp, info);
                }

                // `prevFrame` wraps below 0 to the last global index.
                int global_iterator = prevFrame(iterator);
                iterator = global_iterator;
                return getFrameByGlobalIterator(global_iterator, bmp, info);
            }
        }

        public override Bitmap getFrame(int iterator, Bitmap bmp, ImageInfo info)
        {
            lock (_buffers)
            {
                if (_state == State.SingleBufferRecord)
                {
                    return _buffers[_activeBufferIdx].getFrame(iterator, bmp, info);
                }

                // A global index outside the frame range resolves to frame 0 of buffer 0 through
                // `translateFrameIterator`.
                return getFrameByGlobalIterator(iterator, bmp, info);
            }
        }

        /// <summary>
        /// Returns original frame i.e. unprocessed frame, that contains timestamp,
        /// but has not been grid-processed. In the case when frame was recorded
        /// when DrawGridAndGuideLines was enabled, the grid and guiding line is
        /// lost. This function will return original frame, but it would not 
        /// contain the grid or guiding lines!
        /// Use this for analysis, because analysing grid and guiding lines, would
        /// mess the analysis calculations.
        /// </summary>
        /// <param name="iterator"></param>
        /// <param name="bmp"></param>
        /// <param name="info"></param>
        /// <returns>Null on failure</returns>
        public override Bitmap getOriginalUnadjustedFrame(int iterator, Bitmap bmp, ImageInfo info)
        {
            lock (_buffers)
            {
                if (_state == State.SingleBufferRecord)
                {
                    return _buffers[_activeBufferIdx].getOriginalUnadjustedFrame(iterator, bmp, info);
                }

                // Splits the global index into a buffer index and a position inside that buffer
                // before asking that buffer for the unadjusted frame.
                int local_iterator = 0;
                int buf_idx = translateFrameIterator(iterator, out local_iterator);
                return _buffers[buf_idx].getOriginalUnadjustedFrame(local_iterator, bmp, info);
            }
        }

        /// <summary>
        /// Every stored frame carries the `DateTime` passed to the store call, so this returns true
        /// unconditionally.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isTimeStampsKnownForAllFiles()
        {
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getTimeStamp(int iterator, ref DateTime timestamp)
        {
            lock (_buffers)
            {
                if (_state == State.SingleBufferRecord)
                {
                    return _buffers[_activeBufferIdx].getTimeStamp(iterator, ref timestamp);
                }

                // Uses the same global-to-local split as frame reads, so timestamps line up with
                // the frames returned for the same index.
                int local_iterator = 0;
                int buf_idx = translateFrameIterator(iterator, out local_iterator);
                return _buffers[buf_idx].getTimeStamp(local_iterator, ref timestamp);
            }
        }

        public override string getBufferImagesUri()
        {
            // A fixed identifier for the RAM source rather than a path to files on disk.
            return "RAM:\\";
        }

        public override void updateSoftwareLookupSettings(LUTSettings settings)
        {
            lock (_buffers)
            {
                // Updates the recorder's own lookup implementation and both buffers, so frames
                // read from either buffer use the same table.
                _swLookupImpl.updateSettings(settings);
                _buffers[0].updateSoftwareLookupSettings(settings);
                _buffers[1].updateSoftwareLookupSettings(settings);
            }
        }

        public override void disableSoftwareLookup()
        {
            lock (_buffers)
            {
                // Disables lookup at all three places that `updateSoftwareLookupSettings` updates.
                _swLookupImpl.disableLookUp();
                _buffers[0].disableSoftwareLookup();
                _buffers[1].disableSoftwareLookup();
            }
        }

        public override LUTSettings getCloneOfCurrentSoftwareLookupSettings()
        {
            lock (_buffers)
            {
                // Reads from buffer 0 only; the two methods above keep both buffers' settings
                // identical.
                return _buffers[0].getCloneOfCurrentSoftwareLookupSettings();
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isAllTimestampsUnique()
        {
            lock (_buffers)
            {
                // Each buffer is searched on its own, so a timestamp repeated across the two
                // buffers is not detected here.
                int firstFrameIdx, lastFrameIdx;
                for (int i = 0; i < _buffers.Length; ++i)
                {
                    RamImageBuf buf = _buffers[i];
                    firstFrameIdx = -1;
                    lastFrameIdx = -1;
                    if (buf.findFirstFramesWithDuplicateTimestamp(ref firstFrameIdx, ref lastFrameIdx))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public long MemLimit
        {
            get
            {
                lock (_buffers)
                {
                    // Twin states report the combined limit of both buffers.
                    if (_state == State.SingleBufferRecord)
                    {
                        return _buffers[_activeBufferIdx].MemLimit;
                    }
                    long sum = 0;
                    for (int i = 0; i < _buffers.Length; ++i)
                    {
                        sum += _buffers[i].MemLimit;
                    }
                    return sum;
                }
            }
            set
            {
                lock (_buffers)
                {
                    // Which branch runs depends on the state at the moment of the call. In single
                    // state only buffer 0 is set; in twin states the value is split evenly, so
                    // 1001 gives 500 to each buffer through integer division.
                    if (_state == State.SingleBufferRecord)
                    {
                        _buffers[_activeBufferIdx].MemLimit = value;
                    }
                    else
                    {
                        long memLimit = value / 2;
                        for (int i = 0; i < _buffers.Length; ++i)
                        {
                            _buffers[i].MemLimit = memLimit;
                        }
                    }
                }
            }
        }

        public long MemUsage
        {
            get
            {
                // Sums both buffers without taking the lock.
                long sum = 0;
                for (int i = 0; i < _buffers.Length; ++i)
                {
                    sum += _buffers[i].MemUsage;
                }
                return sum;

            }
        }

        public double BufferFullnessPercents
        {
            get
            {
                lock (_buffers)
                {
                    if (_state == State.SingleBufferRecord)
                    {
                        return _buffers[_activeBufferIdx].BufferFullness;
                    }
                    
                    // Adds both buffers' fullness values, divides by 200 and multiplies by 100,
                    // clamping at 100; for example, values of 100 and 50 give 75.
                    double sum = 0.0;
                    for (int i = 0; i < _buffers.Length; ++i)
                    {
                        sum += _buffers[i].BufferFullness;
                    }
                    double percents = (sum / 200.0) * 100.0;
                    if (percents > 100.00)
                    {
                        return 100.00;
                    }

                    return percents;
                }
            }
        }

        public long TotPhysicalMem
        {
            get
            {
                // Read from the active buffer without the lock.
                return _buffers[_activeBufferIdx].TotPhysicalMem;
            }
        }

        public long PhysicalMemAvail
        {
            get
            {
                return _buffers[_activeBufferIdx].PhysicalMemAvail;
            }
        }

        public DateTime StartTime
        {
            get
            {
                lock (_buffers)
                {
                    // Buffer 0 holds the earliest frames in every mode, including the pre-trigger
                    // part of twin recording.
                    RamImageBuf buf = _buffers[0];
                    return buf.StartTime;
                }
            }

        }
        public DateTime EndTime
        {
            get
            {
                lock (_buffers)
                {
                    // After the trigger in twin mode the active buffer is buffer 1, so this is the
                    // time of the latest post-trigger frame.
                    return _buffers[_activeBufferIdx].EndTime;
                }
            }
        }

        public TimeSpan BufferedTimeSpan
        {
            get
            {
                lock (_buffers)
                {
                    RamImageBuf buf = _buffers[0];
                    DateTime startTime = buf.StartTime;
                    // The `EndTime` property re-enters the lock, and the span runs from buffer 0's
                    // start to the active buffer's end.
                    return EndTime - startTime;
                }
            }
        }

        public ValueType BufferingTimeLimit
        {
            get
            {
                lock (_buffers)
                {
                    // Reads the active buffer's limit, which in twin mode is T1 before the trigger
                    // and T2 after it.
                    return _buffers[_activeBufferIdx].BufferingTimeLimit;
                }
            }
            set
            {
                lock (_buffers)
                {
                    // Assigns one value to both buffers, replacing the separate T1 and T2 limits
                    // set by `reConfigure`.
                    for (int i = 0; i < _buffers.Length; ++i)
                    {
                        _buffers[i].BufferingTimeLimit = value;
                    }
                }
            }
        }

        public RamRecordingMode RecordingMode
        {
            get
            {
                lock (_buffers)
                {
                    return _recordingMode;
                }
            }
        }

        public RamRecordingMode OrigRequestedMode
        {
            get
            {
                lock (_buffers)
                {
                    return _origRequestedMode;
                }
            }
        }

        public int NumOfFramesInActiveBuffer 
        {
            get 
            {
                // Adding 0 with `Interlocked` gives an atomic read of the int field without the
                // lock.
                return Interlocked.Add(ref _numOfFramesInActiveBuffer, 0);
            }
        }

        public override string ToString()
        {
            string str = "";
            lock (_buffers)
            {
                for (int i = 0; i < _buffers.Length; ++i)
                {
                    // Concatenates both buffers' text in index order.
                    str += _buffers[i].ToString();
                }
            }
            return str;
        }

        /// <summary>
        /// Updates buffering recording state machine. 
        /// After pre-trigger buffering is complete, post-trigger starts.
        /// After (pre+post)-trigger buffering is complete RAM recording task is complete.
        /// </summary>
        private void updateRecordingStateMachine()
        {
            // In single state, only emulated modes can finish a recording; plain single-pass and
            // ring recording end through the buffer itself.
            if (_state == State.SingleBufferRecord)
            {
                if (_recordingMode != _origRequestedMode)
                {
                    // Circular/Twin buffers are emulated through single-buffer
                    // It is these cases where single buffer completes the recording 
                    if ((Interlocked.Read(ref _flagRecording) != 0) 
                        && _buffers[_activeBufferIdx].isRamBufferFull())
                    {
                        // Recording stops and the event fires only when a handler exists; with
                        // none, store calls keep writing into the full buffer.
                        if (_eventHandler != null)
                        {
                            Interlocked.Exchange(ref _flagRecording, 0);
                            DateTime now = System.DateTime.Now;
                            _eventHandler.ramRecorderPrePostTriggerRecordComplete(now);
                        }
                    }
                }
            }
            else if (_state == State.TwinBufferPostTriggerRecord)
            {
                // Post-trigger recording completes when buffer 1 reports full; the state changes
                // even without a handler.
                if (_buffers[1].isRamBufferFull())
                {
                    _state = State.TwinBufferRecordReady;
                    if (_eventHandler != null)
                    {
                        Interlocked.Exchange(ref _flagRecording, 0);
                        DateTime now = System.DateTime.Now;
                        _eventHandler.ramRecorderPrePostTriggerRecordComplete(now);
                    }
                }
            }
            else if (_recordingMode != _origRequestedMode)
            {
                // Reached in `TwinBufferPreTriggerRecord` and `TwinBufferRecordReady`, but acts
                // only for the ready state that emulated ring mode enters on a trigger, returning
                // to single state and reporting completion.
                if (_state == State.TwinBufferRecordReady)
                {
                    _state = State.SingleBufferRecord;

                    if (_eventHandler != null)
                    {
                        Interlocked.Exchange(ref _flagRecording, 0);
                        DateTime now = DateTime.Now;
                        _eventHandler.ramRecorderPrePostTriggerRecordComplete(now);
                    }
                }
            }
        }

        /// <summary>
        /// Callers must already hold the lock on `_buffers`.
        /// </summary>
        private int getNumOfFramesImpl()
        {
            int nTotalFrames = 0;
            for (int i = 0; i < _buffers.Length; ++i)
            {
                nTotalFrames += _buffers[i].getNumOfFrames();
            }
            return nTotalFrames;
        }

        /// <summary>
        /// Walks the buffers in order, accumulating counts. With 30 frames in buffer 0 and 20 in
        /// buffer 1, global index 35 gives buffer 1 and local index 5. Empty buffers are skipped,
        /// and a negative or too-large index yields buffer 0 with local index 0.
        /// </summary>
        int translateFrameIterator(int iterator, out int localIterator)
        {
            int nFrames = 0;
            int prevAreaStart = 0;
            for (int bufIdx = 0; bufIdx < _buffers.Length; ++bufIdx)
            {
                RamImageBuf buf = _buffers[bufIdx];
                int nFramesInBuffer = buf.getNumOfFrames();
                nFrames += nFramesInBuffer;
                if ((nFramesInBuffer > 0) && 
                    (iterator >= prevAreaStart) && 
                    (iterator < nFrames))
                {
                    localIterator = (iterator - prevAreaStart);
                    return bufIdx;
                }
                prevAreaStart = nFrames;
            }
            localIterator = 0;
            return 0;
        }

        /// <summary>
        /// Callers must hold the lock, because the translation and the read must see the same frame
        /// counts.
        /// </summary>
        private Bitmap getFrameByGlobalIterator(int iterator, Bitmap bmp, ImageInfo info) 
        {
            int localIterator;
            int buf_idx = translateFrameIterator(iterator, out localIterator);
            return _buffers[buf_idx].getFrame(localIterator, bmp, info);
        }
    }
}
