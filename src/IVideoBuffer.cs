using System;
using System.Drawing;

namespace IXVAVIO
{
    /// <summary>
    /// Begin and end are DateTime ticks; either is -1 when the source has no timestamp for that
    /// frame.
    /// </summary>
    public class FrameTimeSpan
    {
        public long TimeBeginTicks;
        public long TimeEndTicks;
        public FrameTimeSpan(FrameTimeSpan other)
        {
            TimeBeginTicks = other.TimeBeginTicks;
            TimeEndTicks = other.TimeEndTicks;
        }
        public FrameTimeSpan(long timeBegin, long timeEnd)
        {
            TimeBeginTicks = timeBegin;
            TimeEndTicks = timeEnd;
        }
    }

    // attached camera, file on the disk or backbuffer in the RAM, or any other video source
    public abstract class IVideoBuffer : IDisposable
    {
        public enum Src { Ram, Disc, Camera, None };

        protected SoftwareLUT _swLookupImpl;
        protected AnalysisManager _aManager;

        protected Src _src;

        // ITERATION METHODS - some me be unsupported
        ////////////////////////////////////////////////////
        public abstract int getNumOfFrames();
        public abstract int getFirstFrameIterator();
        public abstract int getLastFrameIterator();
        public abstract int nextFrame(int iterator);//for example, iterator as index
        public abstract int prevFrame(int iterator);//^

        // Get particular frame.
        // Buffer object may draw guide and measurement grid onto the rendered bitmap, according to decision made in setRenderGridAndGuideLines
        public abstract Bitmap getFirstFrame(ref int iterator, Bitmap bmp, ImageInfo info);
        public abstract Bitmap getLastFrame(ref int iterator, Bitmap bmp, ImageInfo info);
        public abstract Bitmap getNextFrame(ref int iterator, Bitmap bmp, ImageInfo info);
        public abstract Bitmap getPrevFrame(ref int iterator, Bitmap bmp, ImageInfo info);
        public abstract Bitmap getFrame(int iterator, Bitmap bmp, ImageInfo info);
        public abstract Bitmap getOriginalUnadjustedFrame(int iterator, Bitmap bmp, ImageInfo info);

        //TIMESTAMP METHODS
        ////////////////////////////////////////////////////

        public abstract bool isTimeStampsKnownForAllFiles();
        public abstract bool getTimeStamp(int iterator, ref DateTime timestamp);

        public abstract string getBufferImagesUri();

        //multi-front-end support code
        public long getTimeStampAsTicks(int iterator)
        {
            DateTime timestamp = new DateTime();
            // DateTime ticks are never negative, so -1 unambiguously marks a frame whose timestamp
            // is unavailable.
            return getTimeStamp(iterator, ref timestamp) ? timestamp.Ticks : -1;
        }
        /// <summary>
        /// Fills the given span in place, so it must not be null; the overload below replaces the
        /// reference instead.
        /// </summary>
        public void getFrameTimeSpan(int iterator, FrameTimeSpan span)
        {
            span.TimeBeginTicks = getTimeStampAsTicks(iterator);
            // A frame ends where the next one starts; when frame iterator + 1 has no timestamp,
            // the end is -1.
            span.TimeEndTicks = getTimeStampAsTicks(iterator + 1);
        }
        public void getFrameTimeSpan(ref FrameTimeSpan span, int iterator)
        {
            long timeBegin = getTimeStampAsTicks(iterator);
            long timeEnd = getTimeStampAsTicks(iterator + 1);
            // A new object replaces whatever span referenced, so other holders of the old object
            // keep their previous values.
            span = new FrameTimeSpan(timeBegin, timeEnd);
        }
        public bool getTimeSpanBetweenFrames(int iteratorBegin, int iteratorEnd, ValueRange timeSpan)
        {
            // Equal iterators are allowed and give a zero-length span, for example 5 to 5; a
            // negative begin or a reversed order fails.
            if (iteratorEnd >= iteratorBegin && iteratorBegin >= 0)
            {
                long ticksBegin = getTimeStampAsTicks(iteratorBegin);
                long ticksEnd = getTimeStampAsTicks(iteratorEnd);
                if (ticksBegin >= 0 && ticksEnd >= 0)
                {
					timeSpan.set(ticksBegin, ticksEnd);
                    return true;
                }
                else
                {
                    // timeSpan is reset on every failure path so callers never read a stale range
                    // after false is returned.
                    timeSpan.reset();
                    return false;
                }
            }
            else
            {
                timeSpan.reset();
                return false;
            }
        }

        // OTHER UTILITY METHODS
        //////////////////////////////////////////////////////

		// this buffer may understand "mappings" defined in the DrawItemStyles class [so that it may render them]
        public virtual void setGridRenderStyles(DrawItemStyles styles)
        {
            //empty for end-point devices like file, memory buffer, etc.
        }
        public virtual void setRenderGridAndGuideLines(bool bRender)
        {
			//empty for end-point devices like file, memory buffer, etc.
		}

        /// <summary>
        /// The base class has no settings log, so callers must handle null.
        /// </summary>
        public virtual SettingsLog cloneCurrentSettingsLogOrNull()
        {
            return null;
        }

        public IVideoBuffer(AnalysisManager myManager, Src mySrc)
        {
            _swLookupImpl = new SoftwareLUT();
            _aManager = myManager;
            _src = mySrc;
        }

        /// <summary>
        /// The manager stays null until connectToAnalysisManager is called.
        /// </summary>
        public IVideoBuffer(Src mySrc)
        {
            _swLookupImpl = new SoftwareLUT();
            _aManager = null;
            _src = mySrc;
        }

        public void connectToAnalysisManager(AnalysisManager am)
        {
            _aManager = am;
        }

        //The LUT will be applied to an image by RAM buffer (this object) prior rendering.
        //Calling this method again, soon after previous call, enforces to redraw the image in the client area.
        //Use NULL as an argument if you just want to disable this software lookup table.
        //This is thread-safe method for changing the state of softLUT.
        public virtual void updateSoftwareLookupSettings(LUTSettings settings)
        {
            _swLookupImpl.updateSettings(settings);
        }
        public virtual void disableSoftwareLookup()
        {
            _swLookupImpl.disableLookUp();
        }
        // Give me the copy of the current software look-up table settings...
        // This method is thread-safe
        public virtual LUTSettings getCloneOfCurrentSoftwareLookupSettings()
        {
            return _swLookupImpl.getSettings();
        }

        public int getBitsPerChannelOfFirstFrame()
        {
            ImageInfo info = new ImageInfo();
            // The unadjusted frame is used so the software lookup table cannot change the detected
            // bit depth; index 0 is taken as the first frame.
            Bitmap bmp = getOriginalUnadjustedFrame(0, null, info);
            if (bmp != null)
                return PixelFormatConverter.resolveBitsPerColorChannel(info, bmp);
            // Reached when the source yields no frame at index 0.
            return SoftwareLUT.kDefaultBitsPerChannel;//default typical for camera
        }

        public Src VideoSrc
        {
            get { return _src; }
        }

        /// <summary>
        /// The default branch covers values cast into Src outside its declared members.
        /// </summary>
        public static string videoSrcToString(Src src)
        {
            switch (src)
            {
                case Src.Ram:    return "RAM";
                case Src.Disc:   return "Disc";
                case Src.Camera: return "Camera";
                case Src.None:   return "No connection";
                default:         return "Unknown";
            }
        }

        /// <summary>
        /// messages must not be null; each source maps to one resource key, and undefined values
        /// map to VideoSrcUnknown.
        /// </summary>
        public static string videoSrcToLocalizedString(Src src, MessageBundle messages)
        {
            switch (src)
            {
                case Src.Ram:    return messages.getLocalizedString("VideoSrcRam");
                case Src.Disc:   return messages.getLocalizedString("VideoSrcDisc");
                case Src.Camera: return messages.getLocalizedString("VideoSrcCamera");
                case Src.None:   return messages.getLocalizedString("VideoSrcNoConnection");
                default:         return messages.getLocalizedString("VideoSrcUnknown");
            }
        }
		protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
		}
		public void Dispose()
		{
			Dispose(true);
			// Finalization is suppressed so that a finalizer declared by a derived class is
			// skipped once Dispose(true) has run.
			GC.SuppressFinalize(this);
		}
	}
} //end namespace
