using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace IXVAVIO
{
	public partial class VpxEnc : IDisposable
	{
		private const int               kEncImplSize = 552;

		private MessageBundle           _messages;

		private readonly VideoImgDesc   _currVideoDesc;
		private Bitmap                  _convBuf;

		unsafe private VpxEncImpl*      _pEnc;
		unsafe private VpxImgPool*      _pImgPool;


		/////////////////////////////////////////

		unsafe public VpxEnc(MessageBundle pBundle) {
			_messages = pBundle;
			_currVideoDesc = new VideoImgDesc();
			_convBuf = null;

			VpxEncImpl* pMem = (VpxEncImpl*)Marshal.AllocHGlobal(kEncImplSize).ToPointer();
			VpxEncImpl* pTmp = null;
			bool constructed = false;

			try {
				if (pMem != null) {
					pTmp = pMem->construct();
				}
				constructed = true;
			}
			finally {
				if (!constructed) {
					Marshal.FreeHGlobal((IntPtr)pMem);
				}
			}

			_pEnc = pTmp;
			_pImgPool = null;
		}


		private void disposeManaged() {
			IDisposable pObj = _convBuf;
			if (pObj != null) {
				pObj.Dispose();
			}
			releaseNative();
		}

		unsafe private void releaseNative() {
			if (_pEnc != null && _pImgPool != null) {
				flushPendingFrames();
			}
			VpxEncImpl* pEnc = _pEnc;
			if (pEnc != null) {
				pEnc->destruct();
				Marshal.FreeHGlobal((IntPtr)pEnc);
			}
			_pEnc = null;

			VpxImgPool* pImgPool = _pImgPool;
			if (pImgPool != null) {
				pImgPool->destruct();
				Marshal.FreeHGlobal((IntPtr)pImgPool);
			}
			_pImgPool = null;
		}


		/////////////////////////////////////////

		unsafe public void enableFixedFpsMode(int numFps, int denFps) {
			CheckStatus(_pEnc->enableFixedFpsMode(numFps, denFps), _messages);
		}

		unsafe public void setAvgFrameRateHint(double avgFps) {
			CheckStatus(_pEnc->setAvgFrameRateHint(avgFps), _messages);
		}


		unsafe public void doOpenOnFirstFrame(
								string fileName,
								RawImage* img)
		{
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


		unsafe public bool isOpen() {
			return _pEnc->isOpen() && _pImgPool != null;
		}

		unsafe public void encodeFrameToFile(
												RawImage* img,
												int bitsPerChn)
		{
			if (!this.isOpen()) {  // not this.isOpen()
				VpxEnc.CheckStatus(VpxEncImpl.Status.INTERNAL_ERROR, _messages);
			}
		}

		unsafe public WebmFrameTime* createFrameTimeSpan(
													WebmFrameTime*	timeToInit,
													long			ticksBegin,
													long			ticksEnd)
		{
			timeToInit->init(ticksBegin, ticksEnd);
			return timeToInit;
		}


		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				this.disposeManaged();
			}
			else {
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
