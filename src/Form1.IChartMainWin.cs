/*
 * Lets the chart window drive this form through the IChartMainWin interface. Each zoom action
 * reuses the matching toolbar button handler, the exit action leaves fullscreen, alerts go to the
 * image panel and scroll actions move the panel. MainForm returns this form.
 */
using System.Windows.Forms;

namespace IXVAVIO {
    partial class Form1 : IChartMainWin {
        public virtual void  actionZoomPlus()
        {
            // The sender and arguments are null because the call comes from code rather than from
            // the button.
            toolStripButtonZoomPlus_Click(null, null);    
        }

        public virtual void actionZoomMinus()
        {
            toolStripButtonZoomMinus_Click(null, null);
        }

        public virtual void actionZoomReset()
        {
            toolStripButtonZoom100_Click(null, null);    
        }

        public virtual void actionZoomFit()
        {
            toolStripButtonZoomFit_Click(null, null);
        }

        public virtual void actionZoomExit()
        {
            leaveFullscreenMode();
        }

        // An alarm of the image analysis: shown on the live view
        public virtual void onAlertEvent(string msg)
        {
            _imagePanel.triggerAlert(msg);
        }

        public virtual void actionFocusParent()
        {
            this.Focus();
        }

        /// <summary>
        /// Each direction scrolls the image panel by a fixed step of 10, and an unknown value does
        /// nothing.
        /// </summary>
        public virtual void actionScroll(IFullScreenActions.ScrollDirection direction)
        {
            switch (direction)
            {
                case IFullScreenActions.ScrollDirection.kUp:
                    _imagePanel.scrollUp(10);
                    break;
                case IFullScreenActions.ScrollDirection.KDown:
                    _imagePanel.scrollDown(10);
                    break;
                case IFullScreenActions.ScrollDirection.kLeft:
                    _imagePanel.scrollLeft(10);
                    break;
                case IFullScreenActions.ScrollDirection.kRight:
                    _imagePanel.scrollRight(10);
                    break;
                default:
                    break;
            }
        }

        public virtual System.Windows.Forms.Form MainForm 
        {
            get { return this; } 
        }

        public virtual System.Windows.Forms.Panel ImgPanelContainer 
        {
            // No separate container panel is exposed here, so callers always get null.
            get { return null; } 
        }
    }
}
