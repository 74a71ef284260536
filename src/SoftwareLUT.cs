using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;

namespace IXVAVIO
{
    //Provides software look-up operation through application of the LUT tables
    public partial class SoftwareLUT
    {
        public static int kDefaultBitsPerChannel    = 8;
        public static int kAssumedMaxBitsPerChannel = 12;

        //lock - because the cache may be accessed from multiple threads and modified as well
        private string										_cacheMutex; 
        private Dictionary<int, ushort[]>					_tables;
        private LUTSettings									_lutSettings;
        /// <summary>
        /// An int so Interlocked can write it; map reads it without taking the lock.
        /// </summary>
        private int											_lookupEnabled;//0 or 1

        public SoftwareLUT(LUTSettings lutSettings)
        {
			_cacheMutex = "-- Software LUT mutex id=" + System.Threading.Interlocked.Increment(ref Module1.softwareLutLockCounter);
			_tables = new Dictionary<int, ushort[]>();
			// A deep copy, so later changes to the caller's settings never reach the cached
			// tables.
			_lutSettings = (lutSettings != null) ? lutSettings.clone() : null;//important: makes a deep copy 
			_lookupEnabled = 0;//false

			//prevent caching of linear map (because it does not modify original image data)
			if (_lutSettings != null && _lutSettings.isDefaultLinearMappedTableSettings() == false)
				System.Threading.Interlocked.Exchange(ref _lookupEnabled, 1);
        }

        public SoftwareLUT()
        {
			_cacheMutex = "-- Software LUT mutex id=" + System.Threading.Interlocked.Increment(ref Module1.softwareLutLockCounter);
			_tables = new Dictionary<int, ushort[]>();
			_lutSettings = null;
			_lookupEnabled = 0;//false
        }

        public void updateSettings(LUTSettings lutSettings)
        {
			// The clone is made before locking, so the lock is held only for the swap.
			LUTSettings settings = (lutSettings!=null) ? lutSettings.clone() : null ;//important: makes deep copy 
			lock (_cacheMutex)
			{
				_lutSettings = settings;
				// Tables are keyed by bit depth only, so tables built from the old settings would
				// otherwise be reused.
				_tables.Clear();

				//prevent caching of linear map (because it doesn't modify original image data)
				if (_lutSettings != null && _lutSettings.isDefaultLinearMappedTableSettings() == false)
					System.Threading.Interlocked.Exchange(ref _lookupEnabled, 1);
				else
					System.Threading.Interlocked.Exchange(ref _lookupEnabled, 0);
			}
        }
        public void disableLookUp()
        {
			updateSettings(null);
        }
        public LUTSettings getSettings()
        {
			LUTSettings clone;
			lock (_cacheMutex)
			{
				clone = (_lutSettings != null) ?  _lutSettings.clone() : null; //important: makes deep copy   
			}
			return clone;
        }
        public bool isLookUpEnabledLocking()//lock-dependant
        {
			bool isEnabled;
			lock (_cacheMutex)
			{
				// Computed from the settings under the lock rather than from _lookupEnabled, so it
				// always agrees with _lutSettings.
				isEnabled = (_lutSettings != null && _lutSettings.isDefaultLinearMappedTableSettings() == false);
				
			}
			return isEnabled;
        }
        public bool isLookUpEnabledNonBlocking()//non-blocking but might be unreliable if state is being updated from a separate thread
        {
			return _lookupEnabled != 0;  //both read and write are atomic but _tables my not be current
        }

		//applies LUT to 32-bit or 64-bit images; returns the given bmp when no mapping applies
        public Bitmap map(Bitmap bmp, ImageInfo bmpInfo)
        {
            // An unlocked read. If look-up is disabled meanwhile, getOrCreateLookUpTable returns
            // null under the lock and the image is left as it is.
            if (0 == _lookupEnabled)
                return bmp;

            int bitsPerChannel = PixelFormatConverter.resolveBitsPerColorChannel(bmpInfo, bmp);
            PixelFormat pf = bmp.PixelFormat;
            // 32-bit images of up to 8 bits a channel share one table for 8 bits, indexed by byte
            // values.
            if (bitsPerChannel <= SoftwareLUT.kDefaultBitsPerChannel && (pf == PixelFormat.Format32bppRgb || pf == PixelFormat.Format32bppArgb))
                return mapRgb32(getOrCreateLookUpTable(SoftwareLUT.kDefaultBitsPerChannel), bmp);
            // Deeper images get one table per bit depth, so 10-bit and 12-bit images each build
            // and cache their own.
            if (bitsPerChannel > SoftwareLUT.kDefaultBitsPerChannel && (pf == PixelFormat.Format64bppArgb || pf == PixelFormat.Format64bppPArgb))
            {
                ushort[] usLutBuff = getOrCreateLookUpTable(bitsPerChannel);
                return mapRgb64(usLutBuff, bmp, bitsPerChannel);
            }
            return bmp;//no operation was performed
        }
        //Copies settings; the clone gets its own mutex and an empty cache
        public SoftwareLUT clone()
        {
            SoftwareLUT ptr;
			lock (_cacheMutex)
			{
				// The constructor deep-copies the settings again, and the new instance starts with
				// an empty cache.
				ptr = new SoftwareLUT(_lutSettings);
			}
            return ptr;
        }

        // ------------------------------------------------------------------------------------
        //                 private methods
        // ------------------------------------------------------------------------------------
        private ushort[] getOrCreateLookUpTable(int bitsPerPixel)
        {
			lock (_cacheMutex)
			{
				//stop here
				if (0 == _lookupEnabled)
				{
					return null;
				}

				//lookup table for given resolution has been cached already
				ushort[] ptr;
				if (true == _tables.TryGetValue(bitsPerPixel, out ptr)) 
					return ptr;

				//create new LUT and cache the memory buffer under a given resolution
				if (_lutSettings != null)
				{
					// The ranges are converted on a copy, so the stored settings keep their own
					// depth. The original is passed as the source.
					LUTSettings tmp = _lutSettings.clone();
					tmp.convertRangesToDifferentBitDepth(bitsPerPixel, _lutSettings);
					ptr = Module1.BuildLookupTable(tmp, _lutSettings.getGainFunction());
					// The lookup above runs under the same lock, so the key is never added twice.
					_tables.Add(bitsPerPixel, ptr);
					return ptr;
				}
			}
            return null;
        }
        //maps B, G and R of a 32-bit image in place; no table (look-up disabled meanwhile) leaves it as it is
        private unsafe Bitmap mapRgb32(ushort[] lut, Bitmap bmp)
        {
            if (lut == null)
                return bmp;
            using (BitmapReadWriteLock bmpLock = new BitmapReadWriteLock(bmp))
            {
                BitmapData data = bmpLock.getLockProperties();
                for (int y = 0; y < bmp.Height; y++)
                {
                    // Rows start at Scan0 + y * Stride, because the stride can exceed Width * 4.
                    byte* p = (byte*)data.Scan0 + y * data.Stride;
                    for (int x = 0; x < bmp.Width; x++, p += 4)
                    {
                        // The bytes are B, G, R, A. Alpha is kept, and the cast keeps only the low
                        // byte of a table entry.
                        p[0] = (byte)lut[p[0]];
                        p[1] = (byte)lut[p[1]];
                        p[2] = (byte)lut[p[2]];
                    }
                }
            }
            return bmp;
        }
        //maps B, G and R (raw values of bitsPerChannel bits) of a 64-bit image in place
        private unsafe Bitmap mapRgb64(ushort[] lut, Bitmap bmp, int bitsPerChannel)
        {
            if (lut == null)
                return bmp;
            using (BitmapReadWriteLock bmpLock = new BitmapReadWriteLock(bmp))
            {
                BitmapData data = bmpLock.getLockProperties();
                for (int y = 0; y < bmp.Height; y++)
                {
                    // Stride is in bytes, so the row offset is added to a byte pointer before the
                    // cast.
                    ushort* p = (ushort*)((byte*)data.Scan0 + y * data.Stride);
                    for (int x = 0; x < bmp.Width; x++, p += 4)
                    {
                        // Raw values index the table directly. A value past its end throws
                        // IndexOutOfRangeException partway through the image.
                        p[0] = lut[p[0]];
                        p[1] = lut[p[1]];
                        p[2] = lut[p[2]];
                    }
                }
            }
            return bmp;
        }
        private bool updateLookupEnabledState()
        {
			lock (_cacheMutex)
			{
				System.Threading.Interlocked.Exchange(ref _lookupEnabled, (_lutSettings != null && _lutSettings.isDefaultLinearMappedTableSettings() == false) ? 1 : 0);
				return _lookupEnabled != 0;
			}
        }

        //does not lock
        private int isLookupTableDefinedImpl(LUTSettings settings)
        {
            return (settings != null && settings.isDefaultLinearMappedTableSettings() == false) ? 1 : 0;
        }
    }
} //end namespace
