/*
 * Writes bitmaps to a video file through a native encoder object and a matching image pool. open,
 * or doOpenOnFirstFrame sized from the first frame, creates both. Each encodeFrameToFile converts
 * the frame to 32-bit RGB if needed, copies it into the pool image and encodes it with its time
 * span. Disposing flushes pending frames before destroying both native objects. Every encoder
 * status passes through CheckStatus. VpxEncGuard owns one encoder and disposes it when it is
 * replaced or disposed.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace IXVAVIO
{
	public partial class VpxEnc : IDisposable
	{
		private const int               kEncImplSize = 552;

		private MessageBundle           _messages;

		private readonly VideoImgDesc   _currVideoDesc;
		/// <summary>
		/// Reusable 32-bit conversion buffer for 48- and 64-bit input frames; PixelFormatConverter
		/// reallocates it when needed, and it is disposed with the encoder.
		/// </summary>
		private Bitmap                  _convBuf;

		private VpxEncImpl              _pEnc;
		private VpxImgPool              _pImgPool;


		/////////////////////////////////////////

		public VpxEnc(MessageBundle pBundle) {
			_messages = pBundle;
			_currVideoDesc = new VideoImgDesc();
			_convBuf = null;

			_pEnc = new VpxEncImpl().construct();
			_pImgPool = null;
		}


		private void disposeManaged() {
			IDisposable pObj = _convBuf;
			if (pObj != null) {
				pObj.Dispose();
			}
			releaseNative();
		}

		private void releaseNative() {
			// Pending frames are flushed only when open created both objects; afterwards both
			// references are null, so repeated calls do nothing.
			if (_pEnc != null && _pImgPool != null) {
				flushPendingFrames();
			}
			VpxEncImpl pEnc = _pEnc;
			if (pEnc != null) {
				pEnc.destruct();
			}
			_pEnc = null;

			VpxImgPool pImgPool = _pImgPool;
			if (pImgPool != null) {
				pImgPool.destruct();
			}
			_pImgPool = null;
		}


		/////////////////////////////////////////

		public void enableFixedFpsMode(int numFps, int denFps) {
			CheckStatus(_pEnc.enableFixedFpsMode(numFps, denFps), _messages);
		}

		public void setAvgFrameRateHint(double avgFps) {
			CheckStatus(_pEnc.setAvgFrameRateHint(avgFps), _messages);
		}


		unsafe public void doOpenOnFirstFrame(
								string fileName,
								RawImage* img)
		{
			// Only the first call opens; later frames of another size do not reopen the file.
			if (!this.isOpen()) {  // not isOpen()
				var videoDesc = new VideoImgDesc((uint)img->getWidth(), (uint)img->getHeight());

				this.open(fileName, videoDesc);
			}
		}

		public void doOpenOnFirstFrame(
								string fileName,
								Bitmap bmp)
		{
			if (!this.isOpen()) {  // not isOpen()
				var videoDesc = new VideoImgDesc((uint)bmp.Width, (uint)bmp.Height);

				this.open(fileName, videoDesc);
			}
		}

		// Creates the video file and the encoder for frames of the given size
		public void open(string fileName, VideoImgDesc videoDesc)
		{
			_currVideoDesc.op_Assign(videoDesc);
			CheckStatus(_pEnc.open(fileName, videoDesc.WidthPixels, videoDesc.HeightPixels), _messages);

			// The pool image is sized from the same dimensions as the encoder.
			_pImgPool = new VpxImgPool(videoDesc.WidthPixels, videoDesc.HeightPixels);
			if (!_pImgPool.isAllocated()) {
				// On allocation failure the pool is dropped before ErrorImageAlloc is reported, so
				// isOpen stays false even though the encoder itself was opened.
				_pImgPool = null;
				CheckStatus(VpxEncImpl.Status.ErrorImageAlloc, _messages);
			}
		}


		public bool isOpen() {
			return _pEnc.isOpen() && _pImgPool != null;
		}

		unsafe public void encodeFrameToFile(
												RawImage* img,
												int bitsPerChn)
		{
			if (!this.isOpen()) {  // not this.isOpen()
				VpxEnc.CheckStatus(VpxEncImpl.Status.INTERNAL_ERROR, _messages);
			}
		}

		// Encodes a bitmap shown during frameTime; 16-bit channels are brought to 8 bits first
		public void encodeFrameToFile(
										Bitmap			bmp,
										int				bitsPerChn,
										FrameTimeSpan	frameTime)
		{
			if (!this.isOpen()) {  // not this.isOpen()
				VpxEnc.CheckStatus(VpxEncImpl.Status.INTERNAL_ERROR, _messages);
			}

			if (bmp.PixelFormat == PixelFormat.Format64bppArgb || bmp.PixelFormat == PixelFormat.Format48bppRgb) {
				// 64bpp ARGB and 48bpp RGB frames are reduced to 32bpp using bitsPerChn, and the
				// converted buffer is encoded instead; other formats go straight to the pool.
				_convBuf = PixelFormatConverter.getOrReAllocateBmp(_convBuf, PixelFormat.Format32bppRgb, bmp.Width, bmp.Height);
				PixelFormatConverter.highBitRgbToRgb32(bmp, bitsPerChn, _convBuf);
				bmp = _convBuf;
			}
			_pImgPool.copyFromRgb32(bmp);
			CheckStatus(_pEnc.encode(_pImgPool.getImage(), frameTime), _messages);
		}

		// Writes the frames still held by the encoder
		public void flushPendingFrames() {
			// A zero image pointer and a null time span ask the encoder to emit the frames it
			// still holds.
			CheckStatus(_pEnc.encode(IntPtr.Zero, null), _messages);
		}

		public static void CheckStatus(VpxEncImpl.Status status, MessageBundle bundle) {
			Module1.throwOnVpxEncoderError(status, bundle);
		}

		public FrameTimeSpan createFrameTimeSpan(
													FrameTimeSpan	timeToInit,
													long			ticksBegin,
													long			ticksEnd)
		{
			// Fills the given span with begin and end ticks and returns timeToInit.
			timeToInit.TimeBeginTicks = ticksBegin;
			timeToInit.TimeEndTicks = ticksEnd;
			return timeToInit;
		}


		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				this.disposeManaged();
			}
			else {
				// On the finalizer path only the native objects are released; _convBuf is left to
				// the garbage collector.
				this.releaseNative();
			}
		}

		public void Dispose() {
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	public class VpxEncGuard : IDisposable
	{
		private VpxEnc _pEnc;


		public VpxEncGuard(VpxEnc pEnc) {
			_pEnc = pEnc;
		}

		public VpxEncGuard() {
			_pEnc = null;
		}


		/// <summary>
		/// Disposes the held encoder once and clears the reference, so a second Dispose does
		/// nothing.
		/// </summary>
		private void releaseEncoder() {
			VpxEnc pEnc = _pEnc;
			if (pEnc != null) {
				pEnc.Dispose();
				_pEnc = null;
			}
		}


		public VpxEnc GetEncoder() {
			return _pEnc;
		}

		public void SetEncoder(VpxEnc pEnc) {
			// Any previously held encoder is disposed before the new one is taken over.
			VpxEnc pTmp = _pEnc;
			if (pTmp != null) {
				pTmp.Dispose();
			}
			_pEnc = pEnc;
		}


		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				this.releaseEncoder();
			}
		}

		public void Dispose() {
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

}
