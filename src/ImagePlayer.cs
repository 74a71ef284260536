/*
 * Plays frames from an IVideoBuffer on a dedicated background thread, driven by commands that the
 * public methods post into a queue. Each posted command is recorded in _execCommand, enqueued
 * under _lock and signalled through a semaphore. playbackThread wakes on that signal, collapses
 * all queued commands to the newest one and runs the matching impl method. Every frame fetch fills
 * a DispBufImg obtained from the _outImgBuffers delegate, copies metadata from the shared
 * ImageInfo and hands the result to the _imgUpdate delegate, while the parent's track bar follows
 * the frame index. Callers that need a result block in waitForCommandExec until the queue drains
 * or a timeout throws.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;

namespace IXVAVIO
{
    /// <summary>
    /// The playback thread is started by the constructor and is a foreground thread by default, so
    /// it keeps running until Dispose or stopThread posts EXIT.
    /// </summary>
    public class ImagePlayer : IDisposable
    {
        /// <summary>
        /// Both branches stop the thread, so disposing and non-disposing calls behave the same; a
        /// repeated call finds _thread null and does nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                stopThread();
            }
            else
            {
                stopThread();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Commands consumed by playbackThread. PAUSE and NO_ACTION have no handler there: PAUSE
        /// only interrupts implPlay by making the queue non-empty, and NO_ACTION is what
        /// getLastCommand returns when the queue was empty.
        /// </summary>
        public enum ImagePlayerCmd
        {
            EXIT,
            PAUSE,
            PLAY_FORWARD,
            PLAY_BACKWARD,
            STEP_FORWARD,
            STEP_BACKWARD,
            CONNECT_TO_BUFFER,
            SEEK_TO,
            REFRESH,
            NO_ACTION
        }

        /// <summary>
        /// The semaphore starts at zero and counts posted commands. _thread is assigned before
        /// Start because playbackThread's first step sets _thread.Priority. _fpsReq and _fps both
        /// start at -1, meaning no frame-rate limit.
        /// </summary>
        public ImagePlayer(IMainFormUI parent, ImageUpdate imgUpdate, ImageUpdateGetBitmap outImgBuffers)
        {
            _parent = parent;
            _lock = "ImagePlayer_Mutex";
            _eventSignal = new Semaphore(0, 256);
            _buffer = null;
            _thread = null;
            _imgUpdate = imgUpdate;
            _outImgBuffers = outImgBuffers;
            _commands = new Queue();
            _execCommand = ImagePlayerCmd.NO_ACTION;
            _bPauseRequest = false;
            _seekToPos = 0;
            _numOfFrames = 0;
            _idxFrame = 0;
            _info = new ImageInfo();
            _fpsMeasured = 0.0;
            _fpsReq = -1.0;
            _fps = -1.0;
            Thread thread = new Thread(playbackThread);
            _thread = thread;
            thread.Name = "Image Player Thread";
            _thread.Start(null);
        }

        /// <summary>
        /// Stops playback before swapping the buffer: requestPause posts PAUSE only if playing, and
        /// the loop then polls every 2 ms until the thread has dequeued it. The thread only
        /// dequeues after implPlay has returned, so no frame is being stepped from the old buffer
        /// when _buffer changes.
        /// </summary>
        public void connectTo(IVideoBuffer videoBuffer)
        {
            if (requestPause())
            {
                if (!isCommandBufEmpty())
                {
                    do
                    {
                        Thread.Sleep(2);
                    }
                    while (!isCommandBufEmpty());
                }
            }
            Monitor.Enter(_lock);
            try
            {
                // Passing null disconnects: the old buffer first gets disableSoftwareLookup, then
                // _buffer is cleared.
                if (videoBuffer != null)
                {
                    _buffer = videoBuffer;
                }
                else
                {
                    IVideoBuffer buffer = _buffer;
                    if (buffer != null)
                    {
                        buffer.disableSoftwareLookup();
                    }
                    _buffer = videoBuffer;
                }
            }
            finally
            {
                Monitor.Exit(_lock);
            }
            // implConnect on the playback thread then reads the frame count and shows the first
            // frame; waitForCommandExec throws if the queue is not drained within the timeout.
            setCommand(ImagePlayerCmd.CONNECT_TO_BUFFER);
            waitForCommandExec(Module1.kImagePlayerCommandTimeoutSec);
        }

        /// <summary>
        /// Only stores the requested rate; implPlay adopts it between frames, and a negative value
        /// turns pacing off.
        /// </summary>
        public void setPlaybackFrameRate(double fps)
        {
            _fpsReq = fps;
        }

        public double getPlaybackFrameRate()
        {
            return _fpsReq;
        }

        /// <summary>
        /// Clears any pending pause request before posting, so implPlay does not return at once on
        /// a stale flag.
        /// </summary>
        public void playForward()
        {
            _bPauseRequest = false;
            setCommand(ImagePlayerCmd.PLAY_FORWARD);
        }

        public void playBackward()
        {
            _bPauseRequest = false;
            setCommand(ImagePlayerCmd.PLAY_BACKWARD);
        }

        /// <summary>
        /// Unlike the play methods, steps neither clear _bPauseRequest nor wait for execution.
        /// </summary>
        public void stepForward()
        {
            setCommand(ImagePlayerCmd.STEP_FORWARD);
        }

        public void stepBackward()
        {
            setCommand(ImagePlayerCmd.STEP_BACKWARD);
        }

        /// <summary>
        /// Waits only when playback was running; when idle, requestPause just marks _execCommand as
        /// PAUSE without queuing anything.
        /// </summary>
        public void pause()
        {
            if (requestPause())
            {
                waitForCommandExec(Module1.kImagePlayerCommandTimeoutSec);
            }
        }

        /// <summary>
        /// The target index is stored before the command is posted so that implSeekTo reads the new
        /// value.
        /// </summary>
        public void seekTo(int position)
        {
            _seekToPos = position;
            setCommand(ImagePlayerCmd.SEEK_TO);
            waitForCommandExec(Module1.kImagePlayerCommandTimeoutSec);
        }

        /// <summary>
        /// Ignored while playing, since implPlay is already drawing frames; otherwise re-renders
        /// the current frame and waits. Reads the volatile _execCommand without the lock.
        /// </summary>
        public void refresh()
        {
            ImagePlayerCmd currentCommand = _execCommand;
            if ((currentCommand != ImagePlayerCmd.PLAY_FORWARD) && (currentCommand != ImagePlayerCmd.PLAY_BACKWARD))
            {
                setCommand(ImagePlayerCmd.REFRESH);
                waitForCommandExec(Module1.kImagePlayerCommandTimeoutSec);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool isPlaying(ImagePlayerCmd cmd)
        {
            switch (cmd)
            {
                case ImagePlayerCmd.PLAY_FORWARD:
                case ImagePlayerCmd.PLAY_BACKWARD:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Reflects the most recently posted command, not necessarily one the playback thread has
        /// started; a play request posted a moment ago already counts as playing.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isPlaying()
        {
            Monitor.Enter(_lock);
            bool bPlaying;
            try
            {
                ImagePlayerCmd currentCommand = _execCommand;
                bPlaying = (currentCommand == ImagePlayerCmd.PLAY_FORWARD) || (currentCommand == ImagePlayerCmd.PLAY_BACKWARD);
            }
            finally
            {
                Monitor.Exit(_lock);
            }
            return bPlaying;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isConnectedToInput()
        {
            Monitor.Enter(_lock);
            bool connected;
            try
            {
                if ((_buffer != null) && (_numOfFrames > 0))
                {
                    connected = true;
                }
                else
                {
                    connected = false;
                }
            }
            finally
            {
                Monitor.Exit(_lock);
            }
            return connected;
        }

        /// <summary>
        /// Returns Src.None while no buffer is connected.
        /// </summary>
        public IVideoBuffer.Src getSource()
        {
            Monitor.Enter(_lock);
            IVideoBuffer.Src videoSrc;
            try
            {
                IVideoBuffer buffer = _buffer;
                if (buffer != null)
                {
                    videoSrc = buffer.VideoSrc;
                }
                else
                {
                    videoSrc = IVideoBuffer.Src.None;
                }
            }
            finally
            {
                Monitor.Exit(_lock);
            }
            return videoSrc;
        }

        public IVideoBuffer getInput()
        {
            Monitor.Enter(_lock);
            IVideoBuffer buffer;
            try
            {
                buffer = _buffer;
            }
            finally
            {
                Monitor.Exit(_lock);
            }
            return buffer;
        }

        /// <summary>
        /// Returns false and posts nothing for any command other than the two play directions.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool play(ImagePlayerCmd cmd)
        {
            if (cmd == ImagePlayerCmd.PLAY_FORWARD)
            {
                playForward();
                return true;
            }
            if (cmd != ImagePlayerCmd.PLAY_BACKWARD)
            {
                return false;
            }
            playBackward();
            return true;
        }

        public ImagePlayerCmd getCurrentCommand()
        {
            Monitor.Enter(_lock);
            ImagePlayerCmd execCommand;
            try
            {
                execCommand = _execCommand;
            }
            finally
            {
                Monitor.Exit(_lock);
            }
            return execCommand;
        }

        /// <summary>
        /// Runs at below-normal priority, blocking on the semaphore until a command arrives. Only
        /// the newest queued command is executed, and EXIT ends the loop so stopThread's Join
        /// returns. While implPlay runs, new commands stay queued until its loop notices the
        /// non-empty queue.
        /// </summary>
        public void playbackThread(object param)
        {
            _thread.Priority = ThreadPriority.BelowNormal;
            while (true)
            {
                int cmdsRead = 0;
                _eventSignal.WaitOne();
                ImagePlayerCmd cmd = getLastCommand(ref cmdsRead);
                switch (cmd)
                {
                    case ImagePlayerCmd.EXIT:
                        return;
                    case ImagePlayerCmd.PLAY_FORWARD:
                    case ImagePlayerCmd.PLAY_BACKWARD:
                        implPlay(cmd);
                        break;
                    case ImagePlayerCmd.STEP_FORWARD:
                        implStepForward(false);
                        break;
                    case ImagePlayerCmd.STEP_BACKWARD:
                        implStepBackward(false);
                        break;
                    case ImagePlayerCmd.CONNECT_TO_BUFFER:
                        implConnect();
                        break;
                    case ImagePlayerCmd.SEEK_TO:
                        implSeekTo();
                        break;
                    case ImagePlayerCmd.REFRESH:
                        refreshImpl();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Join blocks the caller until the playback thread has taken EXIT; a running implPlay
        /// leaves its loop once it sees the non-empty queue. Clearing _thread makes later calls do
        /// nothing.
        /// </summary>
        public void stopThread()
        {
            if (_thread != null)
            {
                setCommand(ImagePlayerCmd.EXIT);
                _thread.Join();
                _thread = null;
            }
        }

        /// <summary>
        /// Both properties read without _lock and return the values last written by implConnect,
        /// the seek and the frame getters.
        /// </summary>
        public int NumOfFrames
        {
            get
            {
                return _numOfFrames;
            }
        }

        public int CurrentFrame
        {
            get
            {
                return _idxFrame;
            }
        }

        /// <summary>
        /// Drains the whole queue and returns its last entry, or NO_ACTION when empty, so a burst
        /// such as PLAY_FORWARD, STEP_FORWARD, SEEK_TO runs only SEEK_TO. The caller's WaitOne
        /// already consumed one signal, and each extra dequeued command consumes one more, keeping
        /// the semaphore count equal to the queue length. EXIT returns at once, ahead of anything
        /// queued after it.
        /// </summary>
        private ImagePlayerCmd getLastCommand(ref int cmdsRead)
        {
            cmdsRead = 0;
            Monitor.Enter(_lock);
            try
            {
                ImagePlayerCmd cmd = ImagePlayerCmd.NO_ACTION;
                while (_commands.Count > 0)
                {
                    cmd = (ImagePlayerCmd)_commands.Dequeue();
                    if (cmd == ImagePlayerCmd.EXIT)
                    {
                        return ImagePlayerCmd.EXIT;
                    }
                    if (cmdsRead > 0)
                    {
                        // setCommand releases its signal after leaving _lock, so the signal for a
                        // command just dequeued may arrive a moment later; holding the lock here
                        // does not block that Release.
                        _eventSignal.WaitOne();
                    }
                    cmdsRead++;
                }
                return cmd;
            }
            finally
            {
                Monitor.Exit(_lock);
            }
        }

        /// <summary>
        /// _execCommand is updated together with the enqueue so isPlaying and refresh see the
        /// request at once. Exactly one signal is released per enqueued command, after
        /// Monitor.Exit, which getLastCommand's counting relies on.
        /// </summary>
        private void setCommand(ImagePlayerCmd command)
        {
            Monitor.Enter(_lock);
            try
            {
                _execCommand = command;
                _commands.Enqueue(command);
            }
            finally
            {
                Monitor.Exit(_lock);
                _eventSignal.Release(1);
            }
        }

        /// <summary>
        /// Advances _idxFrame through the buffer's ref argument and moves the parent's track bar to
        /// the new index, all under _lock so connect and seek cannot swap the buffer mid-fetch.
        /// Returns null when there is no buffer or no frames, which clears outImg.Bmp in the
        /// callers.
        /// </summary>
        private Bitmap nextFrameSynchronized(Bitmap bmp, ImageInfo info)
        {
            Monitor.Enter(_lock);
            try
            {
                IVideoBuffer buffer = _buffer;
                if ((buffer != null) && (_numOfFrames > 0))
                {
                    bmp = buffer.getNextFrame(ref _idxFrame, bmp, info);
                    _parent.imagePlayerSetTrackBarPos(_idxFrame);
                    return bmp;
                }
            }
            finally
            {
                Monitor.Exit(_lock);
            }
            return null;
        }

        /// <summary>
        /// Mirror of nextFrameSynchronized using getPrevFrame; how _idxFrame moves is left to the
        /// buffer through the ref argument.
        /// </summary>
        private Bitmap prevFrameSynchronized(Bitmap bmp, ImageInfo info)
        {
            Monitor.Enter(_lock);
            try
            {
                IVideoBuffer buffer = _buffer;
                if ((buffer != null) && (_numOfFrames > 0))
                {
                    bmp = buffer.getPrevFrame(ref _idxFrame, bmp, info);
                    _parent.imagePlayerSetTrackBarPos(_idxFrame);
                    return bmp;
                }
            }
            finally
            {
                Monitor.Exit(_lock);
            }
            return null;
        }

        /// <summary>
        /// _bPauseRequest is set before taking the lock so a running implPlay sees it in its pacing
        /// loops. isPlaying re-enters _lock, which Monitor allows on the same thread. Returns true
        /// only when a PAUSE was actually queued, telling callers a wait is needed.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool requestPause()
        {
            _bPauseRequest = true;
            Monitor.Enter(_lock);
            try
            {
                if (!isPlaying())
                {
                    _execCommand = ImagePlayerCmd.PAUSE;
                    return false;
                }
                setCommand(ImagePlayerCmd.PAUSE);
                return true;
            }
            finally
            {
                Monitor.Exit(_lock);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool isCommandBufEmpty()
        {
            Monitor.Enter(_lock);
            try
            {
                return _commands.Count == 0;
            }
            finally
            {
                Monitor.Exit(_lock);
            }
        }

        /// <summary>
        /// Returns true once a fetch ran without an exception, even if the delegate supplied no
        /// output image; returns false when no buffer is set or the fetch threw, which makes
        /// implPlay stop. The finally block runs on both paths, so _imgUpdate is called even with a
        /// null image or after an error.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool implStepForward([MarshalAs(UnmanagedType.U1)] bool bDoNotLimitFps)
        {
            if (_buffer != null)
            {
                DispBufImg outImg = null;
                try
                {
                    outImg = _outImgBuffers(true);
                    if (outImg != null)
                    {
                        outImg.Bmp = nextFrameSynchronized(outImg.Bmp, _info);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    errorHandler(ex);
                }
                finally
                {
                    // Metadata is copied only when there is an output image; _info holds whatever
                    // the last fetch wrote into it.
                    if (outImg != null)
                    {
                        outImg.BitsPerChannel = _info.BitsPerChannel;
                        outImg.Source = _buffer.VideoSrc;
                        AnalysisMarkers markers = _info.getAnalysisMarkers();
                        if (markers != null)
                        {
                            outImg.setAnalysisMarkers(markers);
                        }
                    }
                    DateTime timeStamp = _info.TimeStamp;
                    _imgUpdate(outImg, timeStamp, _info.bGrayscale, VideoSource.kImagePlayer);
                }
            }
            return false;
        }

        /// <summary>
        /// Same flow as implStepForward, fetching through prevFrameSynchronized.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool implStepBackward([MarshalAs(UnmanagedType.U1)] bool bDoNotLimitFps)
        {
            if (_buffer != null)
            {
                DispBufImg outImg = null;
                try
                {
                    outImg = _outImgBuffers(true);
                    if (outImg != null)
                    {
                        outImg.Bmp = prevFrameSynchronized(outImg.Bmp, _info);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    errorHandler(ex);
                }
                finally
                {
                    if (outImg != null)
                    {
                        outImg.BitsPerChannel = _info.BitsPerChannel;
                        outImg.Source = _buffer.VideoSrc;
                        AnalysisMarkers markers = _info.getAnalysisMarkers();
                        if (markers != null)
                        {
                            outImg.setAnalysisMarkers(markers);
                        }
                    }
                    DateTime timeStamp = _info.TimeStamp;
                    _imgUpdate(outImg, timeStamp, _info.bGrayscale, VideoSource.kImagePlayer);
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps stepping frames in one direction until a pause request, a newly posted command or
        /// a failed step. Pacing is measured from _timeLastFrame, taken just before each step, so
        /// fetch and display time count toward the frame period.
        /// </summary>
        private void implPlay(ImagePlayerCmd command)
        {
            int frameCount = 0;
            DateTime measureStart = DateTime.Now;
            double overshootMs = 0.0;
            // A pause requested before the thread got here skips playback entirely.
            if (!_bPauseRequest)
            {
                while (isCommandBufEmpty())
                {
                    _timeLastFrame = DateTime.Now;
                    if (command == ImagePlayerCmd.PLAY_FORWARD)
                    {
                        // A false step result returns at once, leaving _bPauseRequest as it is.
                        if (!implStepForward(true))
                        {
                            return;
                        }
                    }
                    else if (!implStepBackward(true))
                    {
                        return;
                    }
                    frameCount++;
                    // The requested rate is picked up between frames. Example: 30 fps gives
                    // (int)(1000/30) = 33 ms per frame; a negative rate leaves _tgtFrameTime
                    // unchanged and disables the pacing below.
                    if (_fpsReq != _fps)
                    {
                        double fps = _fpsReq;
                        _fps = fps;
                        if (fps >= 0.0)
                        {
                            _tgtFrameTime = new TimeSpan(0, 0, 0, 0, (int)((1.0 / fps) * 1000.0));
                        }
                    }
                    DateTime frameDone = DateTime.Now;
                    if ((_fps >= 0.0) && !_bPauseRequest)
                    {
                        // overshootMs shortens this frame's budget after a late frame. Example:
                        // with a 33 ms period and a previous frame that ended at 36 ms, this frame
                        // aims for 23 ms.
                        double targetMs = _tgtFrameTime.TotalMilliseconds - overshootMs;
                        double elapsedMs = (frameDone - _timeLastFrame).TotalMilliseconds;
                        if (elapsedMs < targetMs)
                        {
                            double remainingMs = targetMs - elapsedMs;
                            // Coarse sleep only when at least 10 ms remain, stopping 5 ms early
                            // because Thread.Sleep can run longer than asked; for example 25 ms
                            // remaining sleeps 20 ms.
                            if (remainingMs >= 10.0)
                            {
                                Thread.Sleep((int)(remainingMs - 5.0));
                            }
                            elapsedMs = (DateTime.Now - _timeLastFrame).TotalMilliseconds;
                            if (elapsedMs < targetMs)
                            {
                                // Fine wait: 1 ms sleeps while 3 ms or more remain, then Sleep(0)
                                // yields until the target is reached; the loop also ends on a
                                // pause request or a queued command so the player stays
                                // responsive.
                                while (!_bPauseRequest && isCommandBufEmpty())
                                {
                                    double leftMs = targetMs - elapsedMs;
                                    if (leftMs >= 3.0)
                                    {
                                        Thread.Sleep(1);
                                    }
                                    else if (leftMs >= 0.0)
                                    {
                                        Thread.Sleep(0);
                                    }
                                    elapsedMs = (DateTime.Now - _timeLastFrame).TotalMilliseconds;
                                    if (!(elapsedMs < targetMs))
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        // Lateness is judged against the full period, not the shortened target;
                        // any late frame shortens the next one by a fixed 10 ms, and an on-time
                        // frame resets it.
                        if ((elapsedMs - _tgtFrameTime.TotalMilliseconds) > 0.0)
                        {
                            overshootMs = 10.0;
                        }
                        else
                        {
                            overshootMs = 0.0;
                        }
                    }
                    DateTime now = DateTime.Now;
                    TimeSpan measureSpan = now - measureStart;
                    // The measured rate is frames over a window of just over one second; for
                    // example 31 frames in 1.02 s gives about 30.4 fps.
                    if (measureSpan.TotalSeconds > 1.0)
                    {
                        _fpsMeasured = frameCount / measureSpan.TotalSeconds;
                        measureStart = now;
                        frameCount = 0;
                    }
                    if (_bPauseRequest)
                    {
                        break;
                    }
                }
            }
            // The pause flag is consumed here once the play loop has ended.
            if (_bPauseRequest)
            {
                _bPauseRequest = false;
            }
        }

        /// <summary>
        /// Runs entirely under _lock, so readers and frame fetches wait until the new frame count,
        /// index and first frame are in place. Index and seek position restart at 0 and the track
        /// bar range becomes 0..n-1, for example 0..119 for 120 frames, or 0..0 when empty. The
        /// first frame is requested even when the count is 0, and getFirstFrame may set _idxFrame
        /// through its ref argument.
        /// </summary>
        private void implConnect()
        {
            DispBufImg outImg;
            Monitor.Enter(_lock);
            try
            {
                IVideoBuffer buffer = _buffer;
                if (buffer != null)
                {
                    _numOfFrames = buffer.getNumOfFrames();
                    _idxFrame = 0;
                    _seekToPos = 0;
                    int numOfFrames = _numOfFrames;
                    if (numOfFrames > 0)
                    {
                        _parent.imagePlayerSetTrackBarRange(0, numOfFrames - 1);
                    }
                    else
                    {
                        _parent.imagePlayerSetTrackBarRange(0, 0);
                    }
                    _parent.imagePlayerSetTrackBarPos(_idxFrame);
                    outImg = null;
                    try
                    {
                        outImg = _outImgBuffers(true);
                        if (outImg != null)
                        {
                            outImg.Bmp = _buffer.getFirstFrame(ref _idxFrame, outImg.Bmp, _info);
                        }
                    }
                    catch (Exception ex)
                    {
                        errorHandler(ex);
                    }
                    finally
                    {
                        if (outImg != null)
                        {
                            outImg.BitsPerChannel = _info.BitsPerChannel;
                            outImg.Source = _buffer.VideoSrc;
                            AnalysisMarkers markers = _info.getAnalysisMarkers();
                            if (markers != null)
                            {
                                outImg.setAnalysisMarkers(markers);
                            }
                        }
                        DateTime timeStamp = _info.TimeStamp;
                        _imgUpdate(outImg, timeStamp, _info.bGrayscale, VideoSource.kImagePlayer);
                    }
                    return;
                }
                // No buffer: everything resets to zero and no image update is sent.
                _seekToPos = 0;
                _numOfFrames = 0;
                _idxFrame = 0;
                _parent.imagePlayerSetTrackBarRange(0, 0);
                _parent.imagePlayerSetTrackBarPos(0);
            }
            finally
            {
                Monitor.Exit(_lock);
            }
        }

        /// <summary>
        /// Loads _seekToPos with getFrame and only then makes it the current index, so a throwing
        /// fetch leaves _idxFrame unchanged, while a missing output image still moves it.
        /// </summary>
        private void implSeekTo()
        {
            Monitor.Enter(_lock);
            try
            {
                if ((_buffer != null) && (_numOfFrames > 0))
                {
                    DispBufImg outImg = null;
                    try
                    {
                        outImg = _outImgBuffers(true);
                        if (outImg != null)
                        {
                            outImg.Bmp = _buffer.getFrame(_seekToPos, outImg.Bmp, _info);
                        }
                        _idxFrame = _seekToPos;
                    }
                    catch (Exception ex)
                    {
                        errorHandler(ex);
                    }
                    finally
                    {
                        if (outImg != null)
                        {
                            outImg.BitsPerChannel = _info.BitsPerChannel;
                            outImg.Source = _buffer.VideoSrc;
                            AnalysisMarkers markers = _info.getAnalysisMarkers();
                            if (markers != null)
                            {
                                outImg.setAnalysisMarkers(markers);
                            }
                        }
                        DateTime timeStamp = _info.TimeStamp;
                        _imgUpdate(outImg, timeStamp, _info.bGrayscale, VideoSource.kImagePlayer);
                    }
                }
            }
            finally
            {
                Monitor.Exit(_lock);
            }
        }

        /// <summary>
        /// Re-fetches the frame at _idxFrame without moving it. The local idxFrame stays -1 when
        /// the fetch throws, which skips the track bar update; on success the track bar is set to
        /// the same index again.
        /// </summary>
        private void refreshImpl()
        {
            Monitor.Enter(_lock);
            try
            {
                if ((_buffer != null) && (_numOfFrames > 0))
                {
                    int idxFrame = -1;
                    DispBufImg outImg = null;
                    try
                    {
                        outImg = _outImgBuffers(true);
                        if (outImg != null)
                        {
                            outImg.Bmp = _buffer.getFrame(_idxFrame, outImg.Bmp, _info);
                        }
                        idxFrame = _idxFrame;
                    }
                    catch (Exception ex)
                    {
                        errorHandler(ex);
                    }
                    finally
                    {
                        if (outImg != null)
                        {
                            outImg.BitsPerChannel = _info.BitsPerChannel;
                            outImg.Source = _buffer.VideoSrc;
                            AnalysisMarkers markers = _info.getAnalysisMarkers();
                            if (markers != null)
                            {
                                outImg.setAnalysisMarkers(markers);
                            }
                        }
                        DateTime timeStamp = _info.TimeStamp;
                        _imgUpdate(outImg, timeStamp, _info.bGrayscale, VideoSource.kImagePlayer);
                    }
                    if ((_parent != null) && (idxFrame >= 0))
                    {
                        _parent.imagePlayerSetTrackBarPos(idxFrame);
                    }
                }
            }
            finally
            {
                Monitor.Exit(_lock);
            }
        }

        /// <summary>
        /// Runs on the playback thread: analysis is switched off on the parent first, then the
        /// modal MessageBox blocks that thread until it is closed, so queued commands wait
        /// meanwhile. The caption is localized when a parent exists, otherwise a fixed English
        /// caption is used.
        /// </summary>
        private void errorHandler(Exception ex)
        {
            if (_parent != null)
            {
                _parent.imagePlayerTurnOffAnalysis();
            }
            string caption = (_parent != null) 
                ? _parent.getMessageBundle().getLocalizedString("ImagePlayerTitleError") 
                : "Image Player Error";
            MessageBox.Show(ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Polls until the command queue is empty, which happens as soon as getLastCommand has
        /// dequeued the commands, not necessarily after the impl method has finished. Polling uses
        /// 1 ms sleeps for the first five tries, then 5 ms. If timeOutInSec passes first, the
        /// priority is restored and an exception with a localized message is thrown to the caller.
        /// </summary>
        private void waitForCommandExec(double timeOutInSec)
        {
            int retry = 0;

            // Temporarily raise the player thread priority while waiting for the queued commands.
            ThreadPriority threadPriority = _thread.Priority;
            _thread.Priority = ThreadPriority.Highest;

            retry = 0;
            DateTime before = DateTime.Now;
            if (!isCommandBufEmpty())
            {
                do
                {
                    if (retry < 5)
                    {
                        Thread.Sleep(1);
                    }
                    else
                    {
                        Thread.Sleep(5);
                    }
                    if ((DateTime.Now - before).TotalSeconds > timeOutInSec)
                    {
                        _thread.Priority = threadPriority;
                        throw new Exception(_parent.getMessageBundle()
                            .getLocalizedString("ImagePlayerErrorPlayerNotResponding"));
                    }
                    retry++;
                }
                while (!isCommandBufEmpty());
            }
            // Restores the priority on the normal path as well; otherwise the thread runs at the
            // BelowNormal set in playbackThread.
            _thread.Priority = threadPriority;
        }

        private IMainFormUI _parent;
        /// <summary>
        /// Lock object for every Monitor.Enter and Exit in this class, guarding the queue, buffer,
        /// frame counters and _execCommand.
        /// </summary>
        private string _lock;
        /// <summary>
        /// One signal per queued command; at most 256 may be pending at once.
        /// </summary>
        private Semaphore _eventSignal;
        private IVideoBuffer _buffer;
        private Thread _thread;
        private ImageUpdate _imgUpdate;
        private ImageUpdateGetBitmap _outImgBuffers;
        /// <summary>
        /// Non-generic queue of boxed ImagePlayerCmd values, accessed only under _lock.
        /// </summary>
        private Queue _commands;
        /// <summary>
        /// Last command posted by setCommand, or PAUSE set directly by requestPause; it is not
        /// cleared when the thread finishes a command.
        /// </summary>
        private volatile ImagePlayerCmd _execCommand;
        /// <summary>
        /// Set by requestPause, cleared by playForward, playBackward and the end of implPlay;
        /// volatile so implPlay's loops see changes without a lock.
        /// </summary>
        private volatile bool _bPauseRequest;
        /// <summary>
        /// Written by seekTo before posting SEEK_TO, read by implSeekTo, reset to 0 on connect.
        /// </summary>
        private volatile int _seekToPos;
        /// <summary>
        /// Frame count of the connected buffer, written only by implConnect.
        /// </summary>
        private int _numOfFrames;
        /// <summary>
        /// Current frame index, passed by ref to the buffer's frame getters, which move it.
        /// </summary>
        private int _idxFrame;
        /// <summary>
        /// Reused for every fetch; the buffer fills it, and bit depth, timestamp, grayscale flag
        /// and markers are copied from it afterwards.
        /// </summary>
        private ImageInfo _info;
        /// <summary>
        /// Achieved frames per second, recomputed by implPlay about once a second.
        /// </summary>
        private double _fpsMeasured;
        /// <summary>
        /// What callers asked for; _fps is the rate implPlay last adopted, and a negative value
        /// means unpaced.
        /// </summary>
        private double _fpsReq;
        private double _fps;
        /// <summary>
        /// Start time of the current frame step in implPlay.
        /// </summary>
        private DateTime _timeLastFrame;
        /// <summary>
        /// Frame period derived from _fps, truncated to whole milliseconds.
        /// </summary>
        private TimeSpan _tgtFrameTime;
    }
}
