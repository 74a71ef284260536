// Stand-in for a Baumer VCXU-15M camera (USB 3, 1440 x 1080 monochrome sensor) and the Baumer SDK under the program's
// Baumer wrapper (Module1.BaumerGrabber_*), neither of which is available here. The simulated camera keeps the state
// that the wrapper sets and, while started, delivers a moving test pattern at the set frame rate through the image
// callback given at creation: in the set pixel format (8, 10 or 12 bits), ROI, 2x2 average binning, reverse X/Y
// (mirror/flip, done in the camera), gain, gamma and look-up table. Its frame rate is limited by the sensor readout
// (rows of the ROI) and the exposure time. With the frame trigger on it waits for pulses on its trigger input, which
// nothing sends here, so it delivers no frames then.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace IXVAVIO
{
    /// <summary>
    /// Simulates the camera on a background thread that copies the frame rate, ROI and format under
    /// lock(this) before rendering each frame into a reused buffer and passing it to the image
    /// callback. settingsChanged() has to run after any setting change, because it limits the frame
    /// rate and clears the cached level table; until then, changes to gain, gamma, the LUT or the
    /// format do not reach new frames. The native strings, lines, timer settings and vectors belong
    /// to this object, and destroy() stops the thread before freeing them.
    /// </summary>
    internal unsafe class BaumerSimulatedCamera
    {
        internal const string kVendor = "Baumer";
        internal const string kModel = "VCXU-15M";
        internal const string kSerialNumber = "700001";
        internal const int kSensorWidth = 1440;
        internal const int kSensorHeight = 1080;
        internal const int kRoiIncX = 4;
        internal const int kRoiIncY = 2;
        internal const double kSensorRowsPerSecond = 237600.0; // full frame 220 fps, 2x2 binned 440 fps
        internal const double kMinFps = 1.0;
        internal static readonly string[] kFormatNames = { "Mono8", "Mono10", "Mono12" }; // ids 1, 2, 3
        internal static readonly int[] kFormatBits = { 8, 10, 12 };
        internal static readonly string[] kBinningModes = { "Off", "Average 2x2" };
        internal static readonly string[] kLineNames = { "Line0", "Line1", "Line2", "Line3" };
        internal static readonly string[] kLineFixedModes = { "Input", "Output", "Output", null }; // Line3 is the GPIO
        internal static readonly string[] kInputSources = { "Off", "RisingEdge", "FallingEdge" };
        internal static readonly string[] kOutputSources = { "Off", "ExposureActive", "FrameTriggerWait", "Timer1Active", "UserOutput1" };

        internal BaumerCameraControl.LogMessageCallback _logCallback;
        internal BaumerCameraControl.ImageCapturedCallback _imageCallback;
        internal bool _bFound;
        internal bool _bOpen;
        internal bool _bRegistered;
        internal int _format = 1;
        internal int _binning = 1;
        internal int _roiX, _roiY, _roiWidth = kSensorWidth, _roiHeight = kSensorHeight;
        internal bool _bReverseX, _bReverseY;
        internal int _exposureUs = 1000;
        internal int _gain;
        internal float _gamma = 1.0f;
        internal double _fps = 30.0;
        internal bool _bTriggerOn;
        internal Baumer.TriggerActivation _triggerActivation;
        internal string _triggerSource = "Line0";
        internal double _triggerDelayUs;
        internal ushort[] _lut = new ushort[4096];
        internal bool _bLutEnabled;
        internal int _userOutputPulseDecimation;
        internal BaumerIoLine* _lines;
        internal BaumerTimerSettings* _timerDefaults;
        internal BaumerTimerSettings* _timerCache;
        private Dictionary<string, IntPtr> _vectors = new Dictionary<string, IntPtr>();
        private int[] _levels;
        private Thread _thread;
        private volatile bool _bRunning;
        private Stopwatch _clock = new Stopwatch();
        private double _temperature = 30.0;
        private long _temperatureTicks;

        internal BaumerSimulatedCamera(IntPtr logCallback, IntPtr imageCallback)
        {
            _logCallback = Marshal.GetDelegateForFunctionPointer<BaumerCameraControl.LogMessageCallback>(logCallback);
            _imageCallback = Marshal.GetDelegateForFunctionPointer<BaumerCameraControl.ImageCapturedCallback>(imageCallback);
            _lines = (BaumerIoLine*)Marshal.AllocHGlobal(sizeof(BaumerIoLine) * kLineNames.Length);
            for (int i = 0; i < kLineNames.Length; i++)
            {
                _lines[i] = new BaumerIoLine();
                Module1.setNativeString(&_lines[i]._name, kLineNames[i]);
                Module1.setNativeString(&_lines[i]._mode, kLineFixedModes[i] ?? "Input");
                Module1.setNativeString(&_lines[i]._source, "Off");
            }
            _timerDefaults = newTimerSettings("Timer1", "RisingEdge", "ExposureStart", 0.0, 1000.0);
            _timerCache = newTimerSettings("Timer1", "RisingEdge", "ExposureStart", 0.0, 1000.0);
            for (int i = 0; i < _lut.Length; i++)
            {
                _lut[i] = (ushort)i;
            }
            _clock.Start();
        }

        internal static BaumerTimerSettings* newTimerSettings(string name, string activation, string source, double delayUs, double durationUs)
        {
            BaumerTimerSettings* t = (BaumerTimerSettings*)Marshal.AllocHGlobal(sizeof(BaumerTimerSettings));
            *t = new BaumerTimerSettings();
            Module1.setNativeString(&t->_name, name);
            Module1.setNativeString(&t->_triggerActivation, activation);
            Module1.setNativeString(&t->_triggerSource, source);
            t->_delayUs = delayUs;
            t->_durationUs = durationUs;
            t->_bActivated = true;
            return t;
        }

        internal void destroy()
        {
            stop();
            foreach (IntPtr vec in _vectors.Values)
            {
                freeVector((NativeStd.NamedValueVector*)vec);
            }
            for (int i = 0; i < kLineNames.Length; i++)
            {
                Marshal.FreeHGlobal((IntPtr)_lines[i]._name);
                Marshal.FreeHGlobal((IntPtr)_lines[i]._mode);
                Marshal.FreeHGlobal((IntPtr)_lines[i]._source);
            }
            Marshal.FreeHGlobal((IntPtr)_lines);
            freeTimerSettings(_timerDefaults);
            freeTimerSettings(_timerCache);
        }

        private static void freeTimerSettings(BaumerTimerSettings* t)
        {
            Marshal.FreeHGlobal((IntPtr)t->_name);
            Marshal.FreeHGlobal((IntPtr)t->_triggerActivation);
            Marshal.FreeHGlobal((IntPtr)t->_triggerSource);
            Marshal.FreeHGlobal((IntPtr)t);
        }

        internal void log(string msg)
        {
            IntPtr str = Marshal.StringToHGlobalAnsi(msg);
            _logCallback((sbyte*)str);
            Marshal.FreeHGlobal(str);
        }

        // A vector of names with values that stays valid until the next vector of the same key is made.
        internal NativeStd.NamedValueVector* vector(string key, string[] names, int[] values)
        {
            IntPtr old;
            if (_vectors.TryGetValue(key, out old))
            {
                freeVector((NativeStd.NamedValueVector*)old);
            }
            NativeStd.NamedValueVector* vec = (NativeStd.NamedValueVector*)Marshal.AllocHGlobal(sizeof(NativeStd.NamedValueVector));
            vec->_count = (ulong)names.Length;
            vec->_items = (NativeStd.NamedValue*)Marshal.AllocHGlobal(sizeof(NativeStd.NamedValue) * Math.Max(1, names.Length));
            for (int i = 0; i < names.Length; i++)
            {
                vec->_items[i]._name = (sbyte*)Marshal.StringToHGlobalAnsi(names[i]);
                vec->_items[i]._value = (values != null) ? values[i] : i;
            }
            _vectors[key] = (IntPtr)vec;
            return vec;
        }

        private static void freeVector(NativeStd.NamedValueVector* vec)
        {
            for (ulong i = 0; i < vec->_count; i++)
            {
                Marshal.FreeHGlobal((IntPtr)vec->_items[i]._name);
            }
            Marshal.FreeHGlobal((IntPtr)vec->_items);
            Marshal.FreeHGlobal((IntPtr)vec);
        }

        internal int findLine(sbyte* name)
        {
            return Array.IndexOf(kLineNames, new string(name));
        }

        internal int getBits()
        {
            return kFormatBits[_format - 1];
        }

        internal int getFullWidth()
        {
            return kSensorWidth / _binning;
        }

        internal int getFullHeight()
        {
            return kSensorHeight / _binning;
        }

        // The sensor reads the rows of the ROI; the exposure of a frame must fit in the frame time.
        internal double getMaxFps()
        {
            return Math.Min(kSensorRowsPerSecond / _roiHeight, 1000000.0 / _exposureUs);
        }

        // After a change of the ROI, binning or exposure the camera lowers its frame rate to the new maximum.
        internal void settingsChanged()
        {
            _fps = Math.Max(kMinFps, Math.Min(_fps, getMaxFps()));
            _levels = null;
        }

        // Sensor temperature: approaches 38 C when open and 52 C while capturing (time constant 5 minutes).
        internal double getTemperature()
        {
            long now = _clock.ElapsedTicks;
            double dt = (double)(now - _temperatureTicks) / Stopwatch.Frequency;
            _temperatureTicks = now;
            double target = _bRunning ? 52.0 : 38.0;
            _temperature += (target - _temperature) * (1.0 - Math.Exp(-dt / 300.0));
            return _temperature;
        }

        internal bool isRunning()
        {
            return _bRunning;
        }

        internal void start()
        {
            if (!_bRunning)
            {
                _bRunning = true;
                _thread = new Thread(captureLoop);
                _thread.Name = "Simulated Baumer camera";
                _thread.IsBackground = true;
                _thread.Start();
            }
        }

        internal void stop()
        {
            _bRunning = false;
            if (_thread != null && _thread != Thread.CurrentThread)
            {
                _thread.Join();
            }
            _thread = null;
        }

        private void captureLoop()
        {
            byte[] buffer = new byte[0];
            long frameNumber = 0;
            double nextFrameSecs = _clock.Elapsed.TotalSeconds;
            while (_bRunning)
            {
                double fps;
                lock (this)
                {
                    fps = _fps;
                }
                nextFrameSecs = Math.Max(nextFrameSecs + 1.0 / fps, _clock.Elapsed.TotalSeconds - 1.0 / fps);
                int waitMs = (int)((nextFrameSecs - _clock.Elapsed.TotalSeconds) * 1000.0);
                if (waitMs > 0)
                {
                    Thread.Sleep(waitMs);
                }
                if (_bTriggerOn)
                {
                    continue; // no trigger pulse arrives on the simulated input line
                }
                int width, height, bits;
                bool bDeliver;
                lock (this)
                {
                    width = _roiWidth;
                    height = _roiHeight;
                    bits = getBits();
                    int size = width * height * ((bits > 8) ? 2 : 1);
                    if (buffer.Length != size)
                    {
                        buffer = new byte[size];
                    }
                    renderFrame(buffer, frameNumber++);
                    bDeliver = _bRegistered;
                }
                if (bDeliver && _bRunning)
                {
                    fixed (byte* pImg = buffer)
                    {
                        _imageCallback(pImg, (ulong)(_clock.Elapsed.TotalSeconds * 1e9), width, height, bits, 3);
                    }
                }
            }
        }

        // Output value of each 12-bit sensor level: gain (dB), gamma, the 12-bit look-up table, then the pixel format's bit depth.
        private int[] getLevels()
        {
            if (_levels == null)
            {
                int bits = getBits();
                _levels = new int[4096];
                double gainFactor = Math.Pow(10.0, _gain / 20.0);
                for (int level = 0; level < 4096; level++)
                {
                    double value = Math.Min(1.0, level * gainFactor / 4095.0);
                    int output = (int)Math.Round(Math.Pow(value, 1.0 / _gamma) * 4095.0);
                    _levels[level] = (_bLutEnabled ? Math.Min((int)_lut[output], 4095) : output) >> (12 - bits);
                }
            }
            return _levels;
        }

        // Moving test pattern: diagonal stripes moving by 8 sensor pixels per frame, averaged over the binning blocks.
        private void renderFrame(byte[] buffer, long frameNumber)
        {
            int[] levels = getLevels();
            int offset = (int)((frameNumber * 8) & 1023);
            int fullWidth = getFullWidth(), fullHeight = getFullHeight();
            bool bTwoBytes = getBits() > 8;
            fixed (byte* pBuffer = buffer)
            {
                for (int y = 0; y < _roiHeight; y++)
                {
                    int row = _bReverseY ? (fullHeight - 1 - (_roiY + y)) : (_roiY + y);
                    for (int x = 0; x < _roiWidth; x++)
                    {
                        int col = _bReverseX ? (fullWidth - 1 - (_roiX + x)) : (_roiX + x);
                        int sum = 0;
                        for (int j = 0; j < _binning; j++)
                        {
                            for (int i = 0; i < _binning; i++)
                            {
                                sum += ((col * _binning + i + row * _binning + j + offset) & 1023) << 2;
                            }
                        }
                        int value = levels[sum / (_binning * _binning)];
                        if (bTwoBytes)
                        {
                            ((ushort*)pBuffer)[y * _roiWidth + x] = (ushort)value;
                        }
                        else
                        {
                            pBuffer[y * _roiWidth + x] = (byte)value;
                        }
                    }
                }
            }
        }
    }
}
