/*
 * Shows frames from a native capture engine in a top-most window that hosts an ImagePanel. The
 * engine calls displayRawImage on its own thread, through a function pointer taken from a delegate
 * field. Each frame is converted into the panel's reusable bitmap, numbered and handed to the
 * panel. The first frame after creation posts a resize to the UI thread, so the client area
 * matches the video. Show and hide requests are marshalled to the UI thread, and hiding also
 * leaves run mode. Closing is cancelled unless it has been allowed, and a user's close is reported
 * to the event handler instead.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace IXVAVIO
{
    public partial class VideoWindowForm : System.Windows.Forms.Form
    {
        private IVideoWindowFormEvents _eventHandler;
        private delegate void ShowOrHideWindow(bool bState);
        private ShowOrHideWindow _visibilityCtrl;
        private unsafe delegate void RenderRawImage(RawImage* pImg);
        /// <summary>
        /// Kept in a field so the delegate behind getRenderRawImageFuncPtr stays reachable; the
        /// native pointer is only valid while this delegate has not been collected.
        /// </summary>
        private RenderRawImage _rawImageRenderDelegate;
        private delegate void AdaptDisplayToImageSize(ValueType imgSize);
        private AdaptDisplayToImageSize _adaptDisplayToImg;

        private ImagePanel _imagePanel;
        /// <summary>
        /// Frame number written into each buffer's Id; it wraps back to 0 after 65535.
        /// </summary>
        private uint _imageUpdateID;
        private bool _bIsInRunMode;
        private bool _bAllowWindowClose;
        /// <summary>
        /// Set by the first frame that queues the resize, so later frames do not resize again;
        /// hiding does not reset it.
        /// </summary>
        private bool _bVideoWindowSizeChangeDone;
        private System.Windows.Forms.Panel imagePanelContainer;

        /// Required designer variable.
        private System.ComponentModel.Container components;

        /// <summary>
        /// If anything throws before initialization completes, the finally block disposes the base
        /// form before the exception propagates.
        /// </summary>
        public unsafe VideoWindowForm(System.Windows.Forms.Form pParent, MessageBundle pBundle, IVideoWindowFormEvents pEventHandler)
        {
            bool initializationComplete = false;
            _eventHandler = pEventHandler;
            _imageUpdateID = 0;
            _bIsInRunMode = false;
            _bAllowWindowClose = false;
            _bVideoWindowSizeChangeDone = false;
            try
            {
                InitializeComponent();

                // The panel starts stopped; displayRawImage switches it into run mode on the first
                // frame.
                _imagePanel = new ImagePanel(false, new GridHudSettings(), new FpsCounter(4), pBundle);
                _imagePanel.setRun(false);

                // The delegates are created once and reused for Invoke, BeginInvoke and the native
                // function pointer.
                _visibilityCtrl = new ShowOrHideWindow(showOrHideWindowImpl);
                _rawImageRenderDelegate = new RenderRawImage(displayRawImage);
                _adaptDisplayToImg = new AdaptDisplayToImageSize(doAdaptDisplayToImageSize);

                _imagePanel.SetMouseMoved(null);
                // Layout stays suspended while the panel's properties are set and is resumed once
                // the panel sits in its container.
                _imagePanel.SuspendLayout();
                _imagePanel.AutoScroll = false;

                ImagePanel panel = _imagePanel;
                panel.Dock = System.Windows.Forms.DockStyle.Fill;
                Point loc = new System.Drawing.Point(0, 0);
                panel.Location = loc;
                panel.Name = "imagePanelVideoWindowForm";

                imagePanelContainer.Controls.Add(_imagePanel);
                _imagePanel.ResumeLayout(false);

                initializationComplete = true;
            }
            finally
            {
                if (!initializationComplete)
                {
                    base.Dispose(true);
                }
            }
        }

        unsafe private void destroy()
        {
            // Runs only on explicit disposal: the panel is taken out of its container before it is
            // disposed, and components is disposed last.
            this.imagePanelContainer.Controls.Remove(this._imagePanel);
            if (_imagePanel != null)
            {
                _imagePanel.Dispose();
            }

            if (components != null)
            {
                components.Dispose();
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VideoWindowForm));
            this.imagePanelContainer = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // imagePanelContainer
            // 
            resources.ApplyResources(this.imagePanelContainer, "imagePanelContainer");
            this.imagePanelContainer.Name = "imagePanelContainer";
            // 
            // VideoWindowForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.imagePanelContainer);
            this.MaximizeBox = false;
            this.Name = "VideoWindowForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.VideoWindowForm_FormClosing);
            this.Shown += new System.EventHandler(this.onFirstShown);
            this.Resize += new System.EventHandler(this.onResize);
            this.ResumeLayout(false);
        }
        #endregion

        private void onResize(object sender, System.EventArgs e)
        {
            // NOTE(2012-10-18): at form creation, this member can be null. So access has to happen via
            // local ref.
            if (this.IsHandleCreated)
            {
                // The container is sized to the client area by hand; a running panel then fits its
                // zoom to the new size, while a stopped panel only repaints.
                this.imagePanelContainer.Size = new System.Drawing.Size(ClientRectangle.Width, ClientRectangle.Height);
                var pImgPanelLocal = _imagePanel;
                if (pImgPanelLocal != null)
                {
                    if (pImgPanelLocal.isRun())
                    {
                        float zoomFactor = pImgPanelLocal.getZoomForFittingImageToPanel();
                        pImgPanelLocal.SetZoomFactor(zoomFactor);
                    }
                    else
                    {
                        pImgPanelLocal.invalidateAndUpdate();
                    }
                }
            }
        }

        public unsafe void displayImage(RamImageBufElem imgContainer)
        {
            // Displays a buffered frame through the same path the capture engine uses.
            displayRawImage(imgContainer.Image);
        }

        // Function pointer of displayRawImage for the native capture engine
        public IntPtr getRenderRawImageFuncPtr()
        {
            return System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(_rawImageRenderDelegate);
        }

        // Shows a frame of the capture engine (called on its thread); the first frame also sizes the window
        public unsafe void displayRawImage(RawImage* pImgRaw)
        {
            // The first frame after construction or after hideWindow puts the panel into run mode
            // and enables drawing.
            if (!_bIsInRunMode)
            {
                _bIsInRunMode = true;
                _imagePanel.setRun(true);
                _imagePanel.setDrawingEnabledState(true);
            }
            // Waits until the window handle exists, because BeginInvoke needs it; BeginInvoke does
            // not block the capture thread on the UI thread, and the Size is boxed into the
            // ValueType parameter.
            if (!_bVideoWindowSizeChangeDone && this.IsHandleCreated)
            {
                _bVideoWindowSizeChangeDone = true;
                this.BeginInvoke(_adaptDisplayToImg, new Size(pImgRaw->getWidth(), pImgRaw->getHeight()));
            }
            // A null buffer means the panel has no display buffer to give out, so this frame is
            // not converted and DiscardBitmap is called instead.
            DispBufImg buf = _imagePanel.GetBitmap(false);
            if (buf != null)
            {
                Bitmap reuseBmp = buf.Bmp;
                DispBufImg imgBuf = buf;
                imgBuf.invalidateAnalysisMarkers();
                imgBuf.Source = IVideoBuffer.Src.Ram;
                imgBuf.BitsPerChannel = Module1.GetPixelBitDepth(pImgRaw);
                // The current bitmap is passed in for reuse, and the converter's result replaces
                // it in the buffer.
                imgBuf.Bmp = PixelFormatConverter.rawImageToBmp(pImgRaw, reuseBmp);
                imgBuf.Id = (int)_imageUpdateID;
                // E.g. 65535 + 1 masked with 65535 gives 0, so Id stays within 0..65535.
                _imageUpdateID = ((_imageUpdateID + 1u) & 65535u);
                _imagePanel.SetBitmap(imgBuf);
            }
            else
            {
                _imagePanel.DiscardBitmap(null);
            }
        }

        // Gives the window the size of the video (within the screen's working area) and fits the image to it
        private void doAdaptDisplayToImageSize(ValueType imgSize)
        {
            // Clamps the client size to the screen's working area; e.g. a 1920 x 1080 video on a
            // 1600 x 860 working area gives a 1600 x 860 client area, and onResize then refits the
            // zoom.
            Size size = (Size)imgSize;
            Rectangle workingArea = System.Windows.Forms.Screen.FromControl(this).WorkingArea;
            this.ClientSize = new Size(Math.Min(size.Width, workingArea.Width), Math.Min(size.Height, workingArea.Height));
            onResize(this, EventArgs.Empty);
        }

        public void showWindow()
        {
            // Invoke blocks until the UI thread has applied the change, so the window state is
            // already updated when the method returns.
            if (this.InvokeRequired)
            {
                this.Invoke(_visibilityCtrl, true);
            }
            else
            {
                showOrHideWindowImpl(true);
            }
        }

        public void hideWindow()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(_visibilityCtrl, false);
            }
            else
            {
                showOrHideWindowImpl(false);
            }
        }

        public void showOrHideWindowImpl(bool bVisible)
        {
            if (bVisible)
            {
                if (!this.Visible)
                    Show();
            }
            else
            {
                // Leaving run mode here makes the next displayRawImage call switch the panel back
                // on.
                _bIsInRunMode = false;
                var pImgPanelLocal = _imagePanel;
                if (pImgPanelLocal != null)
                {
                    pImgPanelLocal.setRun(false);
                }
                if (this.Visible)
                    Hide();
            }
        }

        private void onFirstShown(object sender, EventArgs e)
        {
            // Repeats the resize once the form is on screen, because onResize does nothing before
            // the handle exists.
            onResize(sender, e);
        }

        public void setAllowWindowClose(bool bCloseAllowed)
        {
            _bAllowWindowClose = bCloseAllowed;
        }

        private void VideoWindowForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (!_bAllowWindowClose)
            {
                // Every close is cancelled while closing is not allowed, but only a close started
                // by the user is reported; other reasons, such as an application exit, are
                // cancelled silently.
                e.Cancel = true;
                if (e.CloseReason == System.Windows.Forms.CloseReason.UserClosing)
                {
                    var pEvHandlerLocal = _eventHandler;
                    if (pEvHandlerLocal != null)
                    {
                        pEvHandlerLocal.onUserClickedWindowClose();
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // base.Dispose(true) runs in finally, so the form is still disposed if destroy throws.
            if (disposing)
            {
                try {
                    destroy();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
