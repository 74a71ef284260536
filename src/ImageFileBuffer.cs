/*
 * Presents the image files found directly in one folder as a sequence of frames, indexed by
 * position in a name-sorted list and wrapping around at both ends. Each frame request reads its
 * file from disk again. Grayscale TIFFs go through the TIFF reader; other files go through
 * System.Drawing with conversion to 32 bpp. The bitmap getters then pass the result through the
 * base class's lookup mapping, except getOriginalUnadjustedFrame. Building the list also tries to
 * read a timestamp from every file name, and these are used only when every file yields one.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;

using System.IO;
// --

namespace IXVAVIO
{
	/// <summary>
	/// Buffer that contains a number of image files as its frames
	/// </summary>
	public class ImageFileBuffer :	IVideoBuffer
	{
		public ImageFileBuffer( string myImageFolder, string [] fileExtFilter ) :
			base( null, IVideoBuffer.Src.Disc )
		{
			// Any failure releases the base resources before rethrowing, so no half-built buffer
			// escapes.
			try
			{
				_folder = (string)myImageFolder.Clone();
				buildImageList( myImageFolder, fileExtFilter );
			}
			catch( Exception )
			{
				base.Dispose( true );
				throw;
			}
		}
		public ImageFileBuffer( string myImageFolder, AnalysisManager myManager )
			: base( myManager, IVideoBuffer.Src.Disc )
		{
			try
			{
				scanFolder( myImageFolder );
			}
			catch( Exception )
			{
				base.Dispose( true );
				throw;
			}
		}
		public ImageFileBuffer( string myImageFolder ) :
			base( null, IVideoBuffer.Src.Disc )
		{
			try
			{
				scanFolder( myImageFolder );
			}
			catch( Exception )
			{
				base.Dispose( true );
				throw;
			}
		}
		/// <summary>
		/// Holds no files until scanFolder is called; frame counts are 0 until then.
		/// </summary>
		public ImageFileBuffer() :
			base( null, IVideoBuffer.Src.Disc )
		{

		}
		public int scanFolder( string folder, string [] fileExtFilter )
		{
			_folder = (string)folder.Clone();

			return buildImageList( folder, fileExtFilter );
		}
		/// <summary>
		/// Uses the image types VideoRecorder reports as supported as the extension filter.
		/// </summary>
		public int scanFolder( string folder )
		{
			string [] imageFileTypes = VideoRecorder.getSupportedImageFileTypes();
			_folder = (string)folder.Clone();

			return buildImageList( folder, imageFileTypes );
		}
		public override int getNumOfFrames()
		{
			return _imageFiles.Count;
		}
		public override int getFirstFrameIterator()
		{
			return 0;
		}
		public override int getLastFrameIterator()
		{
			// An empty list reports 0 here, the same as a one-file list.
			int i = _imageFiles.Count-1;
			i = ( i >= 0 ? i : 0 );
			return i;
		}
		public override int nextFrame( int iterator )
		{
			iterator = iterator + 1;
			// Wraps to the start: with 5 files, 4 goes to 0.
			iterator = ( iterator < _imageFiles.Count ? iterator : 0 );
			return iterator;
		}
		public override int prevFrame( int iterator )
		{
			iterator = iterator - 1;
			if( iterator < 0 )
			{
				// Stepping back from 0 goes to the last file, or stays 0 when the list is empty.
				iterator = _imageFiles.Count - 1;
				iterator = ( iterator >= 0 ? iterator : 0 );
			}
			return iterator;
		}
		public override Bitmap getFirstFrame( ref int iterator, Bitmap bmp, ImageInfo info )
		{
			// Needs at least one file, because indexing an empty ArrayList throws.
			iterator = 0;
			bmp = loadBitmap( 0, bmp, info );
			return _swLookupImpl.map( bmp, info );
		}
		public override Bitmap getLastFrame( ref int iterator, Bitmap bmp, ImageInfo info )
		{
			int i = _imageFiles.Count-1;
			iterator = ( i >= 0 ? (iterator=i) : (iterator=0) );
			bmp = loadBitmap( iterator, bmp, info );
			return _swLookupImpl.map( bmp, info );
		}
		/// <summary>
		/// Loads the next file, wrapping like nextFrame, into the caller's raw buffer as 8-bit
		/// single-channel data instead of a Bitmap. A grayscale TIFF is loaded as it is. Other
		/// files must end up as 32 bpp ARGB and are converted into a GRAY8 buffer, which is
		/// reallocated when its size or format does not fit. Returns null when the TIFF load fails
		/// or the bitmap does not end up as 32 bpp ARGB.
		/// </summary>
		public unsafe RawImage* getNextFrame(ref int iterator, RawImage* rawImage, ImageInfo info)
        {
            iterator = iterator + 1;
            iterator = (iterator < _imageFiles.Count ? iterator : 0);

            string relfilename = (string)_imageFiles[iterator];
            if (info != null)
            {
                info.Name = Path.GetFileNameWithoutExtension(relfilename);
                // Unlike loadBitmap, the timestamp here is always the load time, never one parsed
                // from the file name.
                info.TimeStamp = DateTime.Now;
                info.bGrayscale = false;
                info.BitsPerChannel = 8;
				info.invalidateAnalysisMarkers();
            }

            string file = _folder + relfilename;

            // try loading grayscale tif file
            int bits = 0;
            string ext = Path.GetExtension(relfilename).ToLower();
            if (ext.Equals(".tif") || ext.Equals(".tiff"))
            {
                if( _tiffFile.isGrayscale( file, ref bits ) )
                {
                    if (!_tiffFile.loadGrayscale(rawImage, file))
                    {
                        return null;
                    }
                    else
                    {
                        if (info != null)
                        {
                            info.BitsPerChannel = bits;
                            info.bGrayscale = true;
                        }
                        return rawImage;
                    }
                }
            }

            Bitmap b = new Bitmap(file);
            // new Bitmap(image) yields 32 bpp ARGB, so any format the converter reports as 8 bits
            // per channel, other than ARGB, is copied into that format first.
            if (PixelFormatConverter.getBitsPerChannel(b) == 8 && b.PixelFormat != PixelFormat.Format32bppArgb)
            {
                Bitmap b32 = new Bitmap(b);
                b.Dispose();
                b = b32;
            }

            if (b.PixelFormat == PixelFormat.Format32bppArgb)
            {
                if ( rawImage->isReAllocNeeded( RawImage.RawImageFormat.GRAY8, b.Width, b.Height ) )
                {
                    rawImage->allocate( RawImage.RawImageFormat.GRAY8, b.Width, b.Height );
                }
                byte* rawData = rawImage->getData();

                PixelFormatConverter.rgb32AvgToUint8(b, rawData, rawImage->getStride());
                
                b.Dispose();
                return rawImage;
            }
            else
            {
                b.Dispose();
                return null;
            }
        }
		public override Bitmap getNextFrame( ref int iterator, Bitmap bmp, ImageInfo info )
		{
			iterator = iterator + 1;
			iterator = ( iterator < _imageFiles.Count ? iterator : 0 );
			bmp = loadBitmap( iterator, bmp, info );
			return _swLookupImpl.map( bmp, info );
		}
		public override Bitmap getPrevFrame( ref int iterator, Bitmap bmp, ImageInfo info )
		{
			iterator = iterator - 1;
			if( iterator < 0 )
			{
				int i = _imageFiles.Count-1;
				iterator = ( i >= 0 ? i : 0 );
			}
			bmp = loadBitmap( iterator, bmp, info );
			return _swLookupImpl.map( bmp, info );
		}
		public override Bitmap getFrame( int iterator, Bitmap bmp, ImageInfo info )
		{
			// Out-of-range indexes return null rather than wrapping.
			if( iterator >= 0 && iterator < _imageFiles.Count )
			{
				bmp = loadBitmap( iterator, bmp, info );
				return _swLookupImpl.map( bmp, info );
			}
			return null;
		}
		public override Bitmap getOriginalUnadjustedFrame( int iterator, Bitmap bmp, ImageInfo info )
		{
			if( iterator >= 0 && iterator < _imageFiles.Count )
			{
				// Same load, but without the lookup mapping, so the file's own pixel values come
				// back.
				return loadBitmap( iterator, bmp, info );
			}
			return null;
		}
		public override bool isTimeStampsKnownForAllFiles()
		{
			// All or nothing: extractTimestamps keeps timestamps only when every file gave one.
			return ( _timeStamps.Count > 0 && _timeStamps.Count == _imageFiles.Count );
		}
		public override bool getTimeStamp( int iterator, ref DateTime timestamp )
		{
			ArrayList times = _timeStamps;

			if( times == null || times.Count == 0 )
				return false;
			int nTimeStamps = _timeStamps.Count;

			if( iterator < 0 || iterator >= nTimeStamps )
				return false;

			timestamp = (DateTime)_timeStamps[iterator];
			return true;
		}
		public override string getBufferImagesUri()
		{
			return _folder;
		}

		// private internal methods

		// The file at the iterator into bmp (re-allocated when it does not fit): grayscale TIFFs of 8 to 16 bits as
		// they are, other files as 32 bpp (or the 48/64 bpp they have)
		private Bitmap loadBitmap( int iterator, Bitmap bmp, ImageInfo info )
		{
			string relfilename = (string)_imageFiles[iterator];
			// Plain concatenation, so _folder must already end with a directory separator.
			string file = _folder + relfilename;
			int bits = 0;
			string ext = Path.GetExtension( relfilename ).ToLower();
			bool bGrayTiff = ( ext.Equals( ".tif" ) || ext.Equals( ".tiff" ) ) && _tiffFile.isGrayscale( file, ref bits );

			Bitmap src = bGrayTiff ? _tiffFile.loadGrayscale( file ) : new Bitmap( file );
			// Both 32 bpp ARGB and RGB pass unchanged; grayscale TIFFs are never converted.
			if( !bGrayTiff && PixelFormatConverter.getBitsPerChannel( src ) == 8 && src.PixelFormat != PixelFormat.Format32bppArgb && src.PixelFormat != PixelFormat.Format32bppRgb )
			{
				Bitmap src32 = new Bitmap( src );
				src.Dispose();
				src = src32;
			}
			// The argument is replaced by copyWithReAlloc's result, so callers must use the
			// returned bitmap. The source is freed only after the copy.
			bmp = PixelFormatConverter.copyWithReAlloc( src, bmp );
			src.Dispose();

			if( info != null )
			{
				info.Name = Path.GetFileNameWithoutExtension( relfilename );
				info.TimeStamp = isTimeStampsKnownForAllFiles() ? (DateTime)_timeStamps[iterator] : DateTime.Now;
				info.bGrayscale = bGrayTiff;
				// Set after the copy, so the bit depth reflects the bitmap actually returned.
				info.BitsPerChannel = bGrayTiff ? bits : PixelFormatConverter.getBitsPerChannel( bmp );
				info.invalidateAnalysisMarkers();
			}
			return bmp;
		}

		private int buildImageList( string folder, string [] fileTypes )
		{
			// Both lists are cleared first, so a folder that cannot be listed leaves the buffer
			// empty and returns 0.
			_imageFiles.Clear();
			_timeStamps.Clear();

			// scan folder and collect image files

			DirectoryInfo di = new DirectoryInfo( folder );
			FileInfo [] fi = null;

			try
			{
				fi = di.GetFiles( "*.*", SearchOption.TopDirectoryOnly );
			}
			catch( Exception )
			{
				return 0;
			}
			// build image list
			if( fi != null )
			{
				for( int i=0; i<fi.Length; i++ )
				{
					// Extensions are lowercased and compared exactly, so filter entries must be
					// lowercase with the leading dot, e.g. ".png".
					string t = fi[i].Extension.ToLower();
					for( int k=0; k<fileTypes.Length; k++ )
					{
						if( fileTypes[k].Equals( t ) )
						{
							_imageFiles.Add( fi[i].Name.Clone() );
							break;
						}
					}
				}
			}

			// sort image list containing image names
			_imageFiles.TrimToSize();      // reduce memory space in this buffer list
			// Sorts by string comparison, not by number: "img10.png" comes before "img2.png".
			_imageFiles.Sort();
			// extract timestamps from filenames
			extractTimestamps( _imageFiles, folder );

			return _imageFiles.Count;
		}
		/// <summary>
		/// Parses one timestamp per file in list order. A name that cannot be parsed, or one whose
		/// time equals its predecessor's, clears every timestamp and returns 0; frames then get the
		/// load time instead.
		/// </summary>
		private int extractTimestamps( ArrayList imgFiles, string imagesFolder )
		{
			bool bParseOk = false;

			if( _imageFiles.Count <= 0 ) return 0;

			string name;
			DateTime time;

			for( int i=0; i<_imageFiles.Count; i++ )
			{
				name = (string)_imageFiles[i];
				time = getFileTimestamp( name, imagesFolder, ref bParseOk );

                // empty list if one timestamp is not determinable ...
				if( !bParseOk || ( i > 0 && time.Equals( _timeStamps[i-1] ) ) )
				{
					_timeStamps.Clear();
					return 0;
				}
				_timeStamps.Add( time );
			}
			return _timeStamps.Count;
		}
		/// <summary>
		/// Reads a timestamp from a file name that contains '-' after its first character. It first
		/// tries the whole base name in the millisecond timestamp format. Otherwise it takes a
		/// prefix shaped like the microsecond format, or else like the millisecond one, and parses
		/// that prefix with the matching format. If that parse fails, the file's creation time is
		/// used. Names without '-' there, or without such a prefix, give bParseOk false and a
		/// default DateTime.
		/// </summary>
		private DateTime getFileTimestamp( string filename, string imagesFolder, ref bool bParseOk )
		{
			string filenameBase;
			DateTime createTime = default( DateTime ), retValue;
			string pattern;
			string savePattern;
			string numericPattern;
			string numericDigits;

			CultureInfo prov = CultureInfo.InvariantCulture;

			filenameBase = Path.GetFileNameWithoutExtension( filename );
			bParseOk = false;

			// standard timestamps
			if (filenameBase.IndexOf("-") > 0)
			{
				savePattern = pattern = Module1.GetTimestampFormat( TimestampResolution.kMilliseconds );
				bParseOk = DateTime.TryParseExact( filenameBase, pattern, prov,
					DateTimeStyles.AllowWhiteSpaces, out createTime );
				if( !bParseOk )
				{
					numericPattern = Module1.GetTimestampFormat( TimestampResolution.kMicroSeconds );
					numericDigits = tryReadStandardTimestampDigits( filenameBase, numericPattern );
					if (numericDigits == null)
					{
						// This fallback keeps pattern at the millisecond format, which matches the
						// shorter prefix.
						numericPattern = savePattern;
						numericDigits = tryReadStandardTimestampDigits( filenameBase, numericPattern );
					}
					else
					{
						pattern = numericPattern;
					}
					if( numericDigits != null )
					{
						bParseOk = DateTime.TryParseExact( numericDigits, pattern, prov,
							DateTimeStyles.AllowWhiteSpaces, out createTime );
						if( !bParseOk )
						{
							// bad luck, file timestamp is not fully standard-compatible, and we will return file creation timestamp...
							try
							{
								// Plain concatenation, so the folder needs a trailing separator
								// here too.
								createTime = File.GetCreationTime( imagesFolder + filename );
								bParseOk = true;
								return createTime;
							}
							catch( Exception )
							{
								bParseOk = false;
							}
						}
					}
				}
			}

			return createTime;
		}
		/// <summary>
		/// Returns the first pattern.Length characters of value when they are digits around a '-'
		/// at the pattern's first '-' position, else null. E.g. for a 15-character pattern with '-'
		/// at index 8, "12345678-123456_a" yields "12345678-123456". Every position after the '-'
		/// must be a digit in value, whatever the pattern holds there.
		/// </summary>
		private string tryReadStandardTimestampDigits( string value, string pattern )
		{
			if( value.Length < pattern.Length ) return null;

			int index;
			int separatorIndex = pattern.IndexOf( "-" );

			// A pattern without '-', or starting with one, cannot be matched.
			if( separatorIndex <= 0 ) return null;

			for( index = 0; index <= separatorIndex-1; index++ )
			{
				if( !Char.IsDigit( value, index ) )
					return null;
			}
			if( value[separatorIndex] != kReplaceForNonStandardTimestamps )
				return null;

			for( index = separatorIndex+1; index < pattern.Length; index++ )
			{
				if( !Char.IsDigit( value, index ) )
					return null;
			}
			return value.Substring( 0, pattern.Length );
		}

		private char kReplaceForNonStandardTimestamps = '-';

		private string _folder = "";
		/// <summary>
		/// Holds file names only, without the folder; the list is sorted after each scan.
		/// </summary>
		private ArrayList _imageFiles = new ArrayList( 256 );
		private ArrayList _timeStamps = new ArrayList( 256 );
		private TiffFile _tiffFile = new TiffFile();
		private AnalysisMarkers _markers = new AnalysisMarkers();
    }
}
