/*
 * Supplies an About window and shared data types for a video capture application. When the dialog
 * loads, it writes the running assembly's file version into the title label and passes captions
 * through Module1.ReplaceCaptureBrandName. AbstractAdjustableSource declares what a camera or
 * image-player source must implement for gain, hardware gamma, pixel format, lookup tables and
 * acquisition callbacks. RingBuffer keeps the latest fixed number of samples and overwrites the
 * oldest once it is full. ChartSample, ChartSampleVec and ChartColorTable hold timestamped values
 * and colors for plotting.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Drawing.Imaging;
using System.Collections;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
    /// <summary>
    /// Fixed-border About box with no minimize or maximize button; its texts and layout come from
    /// the resources applied in InitializeComponent.
    /// </summary>
    public class AboutDialog : Form
    {
        /// <summary>
        /// If its resource text holds a "{ver}" placeholder, AboutDialog_Load replaces it with the
        /// file version.
        /// </summary>
        private Label labelProgTitle;
        private Label label2;
        private Label label3;
        private LinkLabel linkLabel1;
        private Label labelCopyright;
        private System.ComponentModel.Container components;

        public AboutDialog()
        {
            // If InitializeComponent throws part way, the finally block disposes the partly built
            // form before the exception propagates, so controls already created are released.
            bool initialized = false;
            try
            {
                InitializeComponent();
                initialized = true;
            }
            finally
            {
                if (!initialized)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Called from Dispose(true); with an empty body, disposal comes down to the base Form
        /// cleanup.
        /// </summary>
        private void ReleaseResources()
        {
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutDialog));
            this.labelProgTitle = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.labelCopyright = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelProgTitle
            // 
            resources.ApplyResources(this.labelProgTitle, "labelProgTitle");
            this.labelProgTitle.Name = "labelProgTitle";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            this.label3.Click += new System.EventHandler(this.label3_Click);
            // 
            // linkLabel1
            // 
            resources.ApplyResources(this.linkLabel1, "linkLabel1");
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.TabStop = true;
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkValvilorClicked);
            // 
            // labelCopyright
            // 
            resources.ApplyResources(this.labelCopyright, "labelCopyright");
            this.labelCopyright.Name = "labelCopyright";
            // 
            // AboutDialog
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.labelCopyright);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.labelProgTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutDialog";
            this.Load += new System.EventHandler(this.AboutDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void AboutDialog_Load(object sender, EventArgs e)
        {
            // The caption goes through the brand replacement every time the form loads.
            this.Text = Module1.ReplaceCaptureBrandName(this.Text);
            // The version comes from the file version resource of the running assembly, not from
            // the assembly version attribute.
            var versionInfo = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string version = versionInfo.FileVersion;

            // FileVersion is null when the file has no version resource; the title label then
            // keeps its resource text unchanged, including any "{ver}" placeholder, and skips the
            // brand replacement.
            if (version != null)
            {
                labelProgTitle.Text = Module1.ReplaceCaptureBrandName( labelProgTitle.Text.Replace("{ver}", version) );
            }
        }

        /// <summary>
        /// Wired to label3.Click in InitializeComponent; because the body is empty, clicks on that
        /// label have no effect.
        /// </summary>
        private void label3_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs when the link label is clicked and opens the vendor web page in the default browser
        /// through the shell.
        /// </summary>
        private void linkValvilorClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {

            try
            {
                System.Diagnostics.Process.Start("http://www.camera-vendor.example");
            }
            catch (System.ComponentModel.Win32Exception noBrowser)
            {
                // Only this error code produces a message box; a Win32Exception with any other
                // code is caught and the click does nothing.
                if (noBrowser.ErrorCode == -2147467259) //E_FAIL
                    MessageBox.Show(noBrowser.Message);
            }
            catch (System.Exception other)
            {
                // Any other failure from Process.Start is shown as a message, so the exception
                // does not escape the event handler.
                MessageBox.Show(other.Message);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // disposing is true for an explicit Dispose call and false when called from the
            // finalizer, where only the base cleanup runs.
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    // Placed in finally so the base Form is disposed even if ReleaseResources
                    // throws.
                    base.Dispose(true);
                }
            }

            else
                base.Dispose(false);
        }
    }

    /// <summary>
    /// Contract for a video source; the Boolean members report capability or success and are
    /// marshalled as one-byte bools for interop.
    /// </summary>
    public abstract class AbstractAdjustableSource : IDisposable
    {

        public abstract string getSourceProviderName();
        public abstract VideoSource getVideoSourceType();
        public abstract string getLUTSettingsConfigTag();

        //gain control related
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool isGainSupported();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract unsafe bool getGainMinMaxRange(int* gainMin, int* gainMax);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool isGainControllable();
        public abstract int getGain();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool setGain(int gain);
        public abstract int decrementGainToNextValidValue(int tgtGain, int minGainLimit);
        public abstract int incrementGainToNextValidValue(int tgtGain, int maxGainLimit);

        //gamma control related
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool isHwGammaSupported();
        public abstract float getHwGamma();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool setHwGamma(float gamma);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract unsafe bool getHwGammaMinMaxRange(float* gammaMin, float* gammaMax);

        //pixel format related
        public abstract int getImageFormat();
        public abstract int getBitsPerPixelByImageFormat(int imageFormat);
        public abstract int getBitsPerPixelByCurrentImageFormat();

        //LUT related
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool setEffectiveLookupTable(UInt16[] pLut, LUTSettings pSettings, LookupTableProgress progressUpdate);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool setLookupTableEnabledState([MarshalAs(UnmanagedType.U1)] bool bLookupEnabled);
        public abstract Int32 getSourceDefaultLookUpTableBitDepth();

        //Callback and acquisition related
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool removeHandlerCallbacks();
        public abstract void setNewImageCapturedCallback(ImageUpdate imageUpdate);
        public abstract void setGetNextFreeImageCallback(ImageUpdateGetBitmap imageGetter);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool startImageAcquisition();
        public abstract void stopImageAcquisition();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool isImageAcquisitionStarted();

        public AbstractAdjustableSource()
        {
            
        }

        /// <summary>
        /// Convenience checks built on getVideoSourceType, so each one makes one call into the
        /// subclass.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isCameraVideoSource()
        {
            return getVideoSourceType() == VideoSource.kCamera;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isImagePlayerVideoSource()
        {
            return getVideoSourceType() == VideoSource.kImagePlayer;
        }

        /// <summary>
        /// Follows the standard dispose pattern: the public Dispose calls the virtual overload with
        /// true and then suppresses finalization. Subclasses release their resources by overriding
        /// Dispose(bool).
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The base implementation has nothing to release.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }
    };

    /// <summary>
    /// ringbuffer to keep track of fixed number of latest samples from event stream
    /// </summary>
    public class RingBuffer<T>
    {
        /// <summary>
        /// Backing array of fixed length; it is allocated once in the constructor and never
        /// resized.
        /// </summary>
        private T[] _buffer;
        private UInt32 _maxNumOfElements;
        /// <summary>
        /// Number of valid elements, from 0 up to _maxNumOfElements; it stops growing once the
        /// buffer is full.
        /// </summary>
        private UInt32 _numOfElements;
        /// <summary>
        /// Slot the next insert writes to; the newest element sits one slot before it, wrapping to
        /// the end of the array.
        /// </summary>
        private UInt32 _idx;
        /// <summary>
        /// Label used only by ToString; it stays "default" until setName changes it.
        /// </summary>
        private string _name;

        //constructor:
        public RingBuffer(UInt32 bufferSize)
        {
            // A bufferSize of zero gives an empty array, so the first insert then throws an index
            // exception.
            _buffer = new T[bufferSize];
            _maxNumOfElements = bufferSize;
            _numOfElements = 0;
            _idx = 0;
            _name = "default";
        }

        //utils:
        public UInt32 getNumOfElements()
        {
            return _numOfElements;
        }

        public UInt32 getCapacity()
        {
            return _maxNumOfElements;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isFull()
        {
            return (_numOfElements == _maxNumOfElements);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isEmpty()
        {
            return (_numOfElements == 0);
        }

        public void clear()
        {
            // Resets only the count. The write index and the array contents stay, so later inserts
            // continue from the same slot, and old values are merely hidden from the readers,
            // which all go by the count.
            _numOfElements = 0;
        }

        //functionality:
        public UInt32 insert(T value)
        {
            // Once the buffer is full, each insert overwrites the oldest value. Trace with
            // capacity 3, inserting a, b, c, d: _idx goes 0, 1, 2, 0, 1, d lands in slot 0 over a,
            // and the count stays at 3.
            _buffer[_idx] = value;

            if (_numOfElements < _maxNumOfElements)
                _numOfElements += 1;

            UInt32 numElements = _maxNumOfElements;
            UInt32 tmp_idx = _idx + 1;
            // One subtraction is enough to wrap, because the index advances by only one.
            if (tmp_idx >= numElements)
                tmp_idx = tmp_idx - numElements;
            _idx = tmp_idx;

            // Returns the count after the insert, which equals the capacity once the buffer is
            // full.
            return _numOfElements;
        }

        public T getOldest()
        {
            UInt32 numElements = _numOfElements;
            if (numElements > 0)
            {
                // The unsigned difference wraps to a large value, which the unchecked cast turns
                // negative. Continuing the trace with _idx 1 and count 3: 1 - 3 gives -2, plus 3
                // gives slot 1, which holds b, the oldest remaining value.
                int idx = (int)(_idx - numElements);
                if (idx < 0)
                    idx = idx + (int)_maxNumOfElements; //always positive idx because wraps around ring buffer

                return _buffer[idx];
            }
            else
            {
                // An empty buffer returns default(T), which looks the same as a stored default
                // value; check isEmpty when that matters.
                return default(T);
            }
        }

        public T getLatest()
        {
            if (_numOfElements > 0)
            {
                // The newest value is one slot behind the write index; with _idx 1 from the trace,
                // this is slot 0, which holds d.
                int idx = (int)_idx - 1;
                if (idx < 0)
                    idx = idx + (int)_maxNumOfElements;

                return _buffer[idx];
            }
            else
            {
                return default(T);
            }
        }

        /// <summary>
        /// Walks from newest to oldest. pos counts elements already read and starts at 0, so the
        /// first call returns the latest element and the call where pos reaches the count returns
        /// the oldest.
        /// </summary>
        public T getBackwards(ref UInt32 pos, ref bool bOk)
        {
            //Note: increments pos before use
            pos = pos + 1;
            UInt32 numElements = _numOfElements;
            // bOk is only ever set to false here, so callers must set it to true before the first
            // call.
            if (pos <= numElements)
            {
                int idx = (int)(_idx - pos);
                if (idx < 0)
                    idx = idx + (int)_maxNumOfElements; //always positive idx because wraps around ring buffer

                return _buffer[idx];
            }
            else
            {
                // pos stays incremented even when the read fails.
                bOk = false;
                return default(T);
            }
        }

        /// <summary>
        /// Walks from oldest to newest. pos is the 0-based offset from the oldest element and
        /// advances only on success; as in getBackwards, bOk is never set to true here.
        /// </summary>
        public T getForwards(ref UInt32 pos, ref bool bOk)
        {
            UInt32 numElements = _numOfElements; //get buffer element count
            UInt32 nextPos = pos + 1;  //up-count the position value given by caller
            if (nextPos <= numElements)
            {
                // With the trace values _idx 1 and count 3, the oldest element is in slot 1. For
                // pos 2 the index is 1 + 2 = 3, which wraps to slot 0 and returns d, the newest.
                int idx = (int)(_idx - numElements);            //calc the beginning of the data
                if (idx < 0) idx = idx + (int)_maxNumOfElements; //take care about a wrapped start
                UInt32 maxNumOfElements = _maxNumOfElements;         //cache ring buffer capacity
                UInt32 realIdx = pos + (UInt32)idx;                //step forward by [pos] times and look for the new position
                if (realIdx >= maxNumOfElements)               //in the case the ring buffer element is wrapped
                    realIdx = realIdx - maxNumOfElements;     //then calc the real position/index accordingly
                pos = nextPos; //store the new position to caller variable
                return _buffer[realIdx];        //return the given element by array index
            }
            else    //out of bounds condition detected
            {
                bOk = false;                    //return the invalid status value
                return default(T);
            }
        }

        /// <summary>
        /// Copies all elements, oldest first. Existing list entries are overwritten from index 0,
        /// and the list grows with Add only past its current Count; entries beyond the copied
        /// elements keep their old values.
        /// </summary>
        public UInt32 toArrayList(ArrayList list)
        {
            UInt32 counter;
            T item;
            bool bOk;

            //we are assuming that the list has already a prefilled size, 
            //that's why we are using the indexer here instead of add()
            UInt32 listCount = (UInt32)list.Count;
            UInt32 pos = 0;

            counter = 0;
            pos = 0;
            bOk = true;
            do
            { 
                item = getForwards(ref pos, ref bOk);
                if ( ! bOk)
                {
                    break;
                }
                else //bOK
                {
                    //store only elements, which were not added by expanding the list by one additional element
                    if (counter < listCount)
                        list[(int)counter] = item;
                    else
                        list.Add(item);
                    counter++;
                }

            } while (bOk);

            // Returns the number of elements copied, which equals the buffer's count.
            return counter; //return how many elements where stored
        }

        /// <summary>
        /// access direct to allocated memory for elements
        /// </summary>
        /// <returns></returns>
        public T[] getDataBuffer()
        {
            // Returns the live array, so slot order follows the write index rather than age, and
            // writing through it changes the buffer itself.
            return _buffer;
        }

        public void setName(string name)
        {
            _name = name;
        }

        public string getName()
        {
            return _name;
        }

        /// <summary>
        /// Lists the elements newest first, one per line, after a header with the name, count and
        /// capacity.
        /// </summary>
        public override string ToString()
        {
            UInt32 numElements = _numOfElements;
            UInt32 count;
            int pos;

            string text = "RingBuf '" + _name + "', elems=" + numElements + ", maxSize=" + _maxNumOfElements + ":\n";

            count = 0;
            pos = -1;
            if (count < _numOfElements)
            {
                do
                {
                    // pos runs -1, -2 and so on, so idx steps back from the slot before the write
                    // index and wraps to the end of the array when it goes negative.
                    int idx = (int)_idx + pos;
                    if (idx < 0)
                        idx = idx + (int)_maxNumOfElements;

                    text = text + _buffer[idx] + "\n";
                    ++count;
                    --pos;

                } while (count < _numOfElements);
            }

            return text;
        }

        //internal stuff:
        private UInt32 incIdx(UInt32 idx, UInt32 inc, UInt32 maxNumOfElements)
        {
            // Applies only one wrap, so the result is in range only while idx plus inc stays below
            // twice the capacity.
            idx = idx + inc;
            if (idx >= maxNumOfElements)
                idx = idx - maxNumOfElements;

            return idx;
        }

        private UInt32 decIdx(UInt32 idx, UInt32 dec, UInt32 maxNumOfElements)
        {
            // Same single-wrap rule: the result is valid only while dec does not exceed idx plus
            // the capacity.
            int result = (int)(idx - dec);
            if (result < 0)
                result = result + (int)maxNumOfElements;

            return (UInt32)result;
        }
    }

    /// <summary>
    /// One timestamped value. ToString prints the day, month and year, the time with milliseconds,
    /// then the value in general format.
    /// </summary>
    public class ChartSample
    {
        private DateTime _time;
        private Double _value;

        //constructor:
        public ChartSample(DateTime myTime, Double myValue)
        {
            _time = myTime;
            _value = myValue;
        }

        //public api:
        public void setValue(Double value)
        {
            _value = value;
        }

        public void setTimeStamp(DateTime ts)
        {
            _time = ts;
        }

        public Double getValue()
        {
            return _value;
        }

        public DateTime getTimeStamp()
        {
            return _time;
        }

        public override string ToString()
        {
            string str = _time.ToString("dd.MM.yyyy HH:mm:ss:fff") + ": " + _value.ToString("G");
            return str;
        }
    }

    /// <summary>
    /// takes the timestamp of the sequence and sample counts given in the capacity
    /// </summary>
    public class ChartSampleVec
    {
        /// <summary>
        /// One timestamp shared by every value in the vector.
        /// </summary>
        private DateTime _time;
        private Double[] _values;
        /// <summary>
        /// Number of values counted as set, at most _values.Length; getSample and ToString read
        /// only below this count.
        /// </summary>
        private UInt32 _numOfValues;

        public ChartSampleVec(DateTime timeStamp, UInt32 bufferSize, [MarshalAs(UnmanagedType.U1)] bool bSetAsFull)
        {
            _time = timeStamp;
            _values = new Double[bufferSize];
            _numOfValues = 0;

            // Counts every slot as a sample at once; these slots read as 0.0 until setSample fills
            // them.
            if (bSetAsFull)
            {
                _numOfValues = bufferSize;
            }
        }

        public ChartSampleVec(DateTime timeStamp, UInt32 bufferSize)
        {
            _time = timeStamp;
            _values = new Double[bufferSize];
            _numOfValues = 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool addSample(Double value)
        {
            // Appends at the current count. Once capacity is reached it returns false and leaves
            // the vector unchanged.
            Double[] val = _values;
            UInt32 idx = _numOfValues;
            //we cannot add samples if ar end
            if (idx < (UInt32)val.Length)
            {
                val[idx] = value;
                _numOfValues = _numOfValues + (UInt32)1;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Writes any slot within capacity without changing the count, so a value at or above
        /// getNumOfSamples stays invisible to getSample.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool setSample(Double value, UInt32 idx)
        {
            Double[] val = _values;
            if (idx < (UInt32)val.Length)
            {
                val[idx] = value;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// A read past the count returns 0.0 instead of throwing, so a real zero and a missing
        /// sample look the same.
        /// </summary>
        public Double getSample(UInt32 idx)
        {
            //no ACCESS CHECK Violation exception will be raised here
            if (idx < _numOfValues)
                return _values[idx];
            else
                return 0.0;
        }

        public UInt32 getNumOfSamples()
        {
            return _numOfValues;
        }

        public UInt32 getCapacity()
        {
            return (UInt32)_values.Length;
        }

        public DateTime getTimeStamp()
        {
            return _time;
        }

        public void setTimeStamp(DateTime ts)
        {
            _time = ts;
        }

        /// <summary>
        /// Takes the other vector's timestamp and count, but copies only as many values as the
        /// shorter of the two arrays holds.
        /// </summary>
        public void copy(ChartSampleVec other)
        {
            _time = other._time;

            int otherLen = other._values.Length;
            int thisLen = _values.Length;
            int num = ( (thisLen >= otherLen ) ? (otherLen) : (thisLen) );
            for (int j = 0; j < num; ++j)
            {
                _values[j] = other._values[j];
            }

            _numOfValues = other._numOfValues;
        }

        /// <summary>
        /// Reallocates only when the current array is shorter than capacity, which discards the old
        /// values. Either way the count becomes capacity, so every reserved slot counts as a
        /// sample; a capacity below the array length keeps the array and shrinks the count.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool reserve(UInt32 capacity)
        {
            Double[] val = _values;
            if ((val == null) || ((UInt32)val.Length < capacity))
            {
                _values = new Double[capacity];
            }
            _numOfValues = capacity;

            return (_values != null);
        }

        /// <summary>
        /// Prints the timestamp, then each counted value followed by a space.
        /// </summary>
        public override string ToString()
        {
            string str = _time.ToString("dd.MM.yyyy HH:mm:ss:fff: ");
            for (UInt32 i = 0; i < _numOfValues; ++i)
            {
                Double val = this._values[i];
                str += val.ToString() + " ";
            }
            return str;
        }
    }

    /// <summary>
    /// Holds the three colors a chart is drawn with; each can be replaced through its property.
    /// </summary>
    public class ChartColorTable
    {
        private Color _backColor, _plotBackColor, _foreColor;

        public ChartColorTable(Color backColor, Color plotBackColor, Color foreColor)
        {
            _backColor = backColor;
            _plotBackColor = plotBackColor;
            _foreColor = foreColor;
        }

        /// <summary>
        /// Defaults: light gray background, white plot area and black foreground.
        /// </summary>
        public ChartColorTable()
        {

            this._backColor = Color.LightGray;
            this._plotBackColor = Color.White;
            this._foreColor = Color.Black;
        }

        public Color BackColor
        {
            get { return _backColor; }
            set { _backColor = value; }
        }

        public Color ForeColor
        {
            get { return _foreColor; }
            set { _foreColor = value; }
        }

        public Color PlotBackColor
        {
            get { return _plotBackColor; }
            set { _plotBackColor = value; }
        }
    }
}
