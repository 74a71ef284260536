/*
 * Runs a capture loop on a dedicated STA thread that reads frames through a media source reader
 * and shows them in a VideoWindowForm. The UI side talks to the thread only through a concurrent
 * command queue. Starting creates the thread and queues an open command. Stopping queues a
 * shutdown and joins the thread. Each pass of the loop first drains every pending command, then
 * either reads one sample and passes it to the window's native render pointer, or sleeps 20 ms.
 * The object also handles the window's events and forwards a user's close to its own event
 * handler.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading;

namespace IXVAVIO
{
    public partial class WinMediaCapture : IVideoWindowFormEvents
    {
        public enum State : int
        {
            kIdle = 0,
            kTryingCameraConnection,
            kCapturing
        }

        public enum Command
        {
            kNoOperation = 0,
            kOpenAndStartVideoCapture,
            kStopVideoCapture,
            kShutdown
        }

        private VideoWindowForm _window;
        private MessageBundle _bundle;

        private Thread _captureThread;
        private IWinMediaCaptureEvents _eventHandler;
        private LogWindow _log;
        private ConcurrentQueue<Command> _commandQueue;
        /// <summary>
        /// Written by the capture thread while it runs; stopVideoCaptureEngineThread resets it to
        /// idle after the join.
        /// </summary>
        private State _state;
        /// <summary>
        /// Native pointer to the window's displayRawImage; it stays valid only as long as the
        /// window keeps its delegate field.
        /// </summary>
        private IntPtr _pFuncRender;

        public unsafe WinMediaCapture(System.Windows.Forms.Form pParent, MessageBundle msgs, IWinMediaCaptureEvents pEventHandler, LogWindow logger)
        {
            _window = new VideoWindowForm(pParent, msgs, this);
            _bundle = msgs;
            _eventHandler = pEventHandler;
            _log = logger;
            _captureThread = null;
            _commandQueue = new ConcurrentQueue<Command>();
            _state = State.kIdle;
            _pFuncRender = _window.getRenderRawImageFuncPtr();
        }

        public void startVideoCaptureEngineThread(WinCaptureDevice selectedCam)
        {
            // A second start while the thread exists is ignored.
            if (_captureThread == null)
            {
                _window.setAllowWindowClose(false);
                _window.showWindow();
                _captureThread = new Thread(new ParameterizedThreadStart(captureThreadImpl));
                _captureThread.Name = "Windows media capture engine";
                _captureThread.ApartmentState = ApartmentState.STA;
                // The thread gets its own clone of the device; the open command is queued after
                // Start, and the loop picks it up on its next pass.
                _captureThread.Start(selectedCam.clone());
                _commandQueue.Enqueue(Command.kOpenAndStartVideoCapture);
            }
        }

        // The capture engine: runs the commands of the queue (open and start capturing the device, stop, shut down) and hands
        // each captured frame to the video window's render function.
        private unsafe void captureThreadImpl(object selectedCam)
        {
            WinCaptureDevice device = (WinCaptureDevice)selectedCam;
            MediaSourceReader reader = null;
            MediaType lastType = new MediaType();
            MediaType type;
            RawImage frame = new RawImage();
            bool bShutdown = false;
            while (!bShutdown)
            {
                Command command;
                // Every queued command is applied before the next sample, so a shutdown queued
                // behind a start still ends the loop on that same pass.
                while (_commandQueue.TryDequeue(out command))
                {
                    if (command == Command.kOpenAndStartVideoCapture)
                    {
                        _state = State.kTryingCameraConnection;
                        reader = MediaFoundation.createSourceReader(device);
                        // If no reader could be created, the state falls back to idle and the loop
                        // keeps polling the queue.
                        _state = (reader != null) ? State.kCapturing : State.kIdle;
                    }
                    else if (command == Command.kStopVideoCapture)
                    {
                        reader = null;
                        _state = State.kIdle;
                    }
                    else if (command == Command.kShutdown)
                    {
                        bShutdown = true;
                    }
                }
                // Both a failed read and a state other than capturing fall through to the 20 ms
                // sleep; a frame that is read goes straight to the window's render pointer on this
                // thread.
                if (!bShutdown && _state == State.kCapturing && reader.readSample(&frame))
                {
                    reader.getCurrentMediaType(&type);
                    // Logs only when the media type differs from the last one seen, e.g. the first
                    // frame's type against the empty initial type.
                    if (Module1.AreMediaTypesDifferent(&type, &lastType))
                    {
                        logMsg("Web camera " + device.getFriendlyName() + ": " + type._width + " x " + type._height);
                        lastType = type;
                    }
                    ((delegate* unmanaged[Stdcall]<RawImage*, void>)_pFuncRender)(&frame);
                }
                else if (!bShutdown)
                {
                    Thread.Sleep(20);
                }
            }
            // The frame buffer is freed once, on the capture thread, after the loop ends.
            frame.free();
        }

        public void stopVideoCaptureEngineThread()
        {
            // The begin and complete events bracket the shutdown, and both fire even when no
            // thread is running.
            _eventHandler.mediaCaptureThreadCloseBegin();

            if (_captureThread != null)
            {
                _commandQueue.Enqueue(Command.kShutdown);
                // Join blocks the caller until the loop has seen kShutdown, which happens after
                // the current read or sleep finishes.
                _captureThread.Join();
                _captureThread = null;
            }
            _state = State.kIdle;
            _window.hideWindow();

            _eventHandler.mediaCaptureThreadCloseComplete();
        }

        public void closeVideoWindow()
        {
            // Closing must be allowed first, or the window's FormClosing handler would cancel it.
            _window.setAllowWindowClose(true);
            _window.Close();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isCaptureEngineRunning()
        {
            // True from start until stop has joined the thread, even when the camera could not be
            // opened.
            return _captureThread != null;
        }

        public void logMsg(string msg)
        {

        }

        public VideoWindowForm getVideoWindow()
        {
            return _window;
        }

        public virtual void onUserClickedWindowClose()
        {
            _eventHandler.mediaCaptureUserClosedWindow();
        }
    }
}
