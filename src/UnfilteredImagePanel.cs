using System.Drawing;
using System.Windows.Forms;

namespace IXVAVIO
{
    /// <summary>
    /// This class represents a bitmap image display panel. A bitmap image to be
    /// displayed is rendered by calling its method setImage(). then, the panel
    /// will draw/render the image with proper scaling.
    /// </summary>
    public class UnfilteredImagePanel : Panel
    {
        // bitmap image to display
        private Bitmap _bmp = null;

        /// <summary>
        /// ResizeRedraw repaints the whole panel on every resize, so the fitted image rectangle is
        /// recomputed for the new size.
        /// </summary>
        public UnfilteredImagePanel()
        {
            // set flags for panel's GUI - DO NOT REMOVE THESE - ABSOLUTELY REQUIRED FOR CORRECT DISPLAY OF IMAGES - !!!!
            // NOTE: this allows panel to transform (scale) image while maintaining aspect ratio; Image widt will never
            //       exceed panel's width and it's height will never exceed panel's height.
            SetStyle( ControlStyles.UserPaint | 
                      ControlStyles.ResizeRedraw | 
                      ControlStyles.AllPaintingInWmPaint | 
                      ControlStyles.DoubleBuffer | 
                      ControlStyles.OptimizedDoubleBuffer, true );
        }

        // set/get bitmap image to display:
        public void setImage( Bitmap bmp )
            {
                _bmp = bmp;
            }

        public Bitmap getImage()
            {
                return _bmp;
            }

        /// <summary>
        /// refresh panel's GUI - required for any developer-initiated panel content modification
        /// </summary>
        public void refreshPanel()
        {
            // Invalidate only queues a repaint; Update paints it at once.
            Invalidate();
            Update();
        }
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            base.OnPaintBackground(pevent);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle portRect = ClientRectangle;

            Bitmap currBmp = _bmp;

            if (currBmp != null)
            {
                //
                // scaling routines taken ONLY from PANEL class which allows
                // doubule buffering and does not cause flicker during re-drawing
                // NOTE: setting GraphicsUnit to PIXEL is CRITICAL to being able to display any part/aspect of the picture
                //       with different pan & zoom settings
                //
                double fBmpW, fBmpH;
                double fPanW, fPanH;

                fBmpW = currBmp.Width;
                fBmpH = currBmp.Height;
                fPanW = portRect.Width;
                // The image is fitted to the width first, keeping its aspect ratio. An 800x400
                // bitmap in a 400x300 panel becomes 400x200.
                fPanH = fPanW * fBmpH / fBmpW;

                // If the image is too tall, it is fitted to the height instead. A 300x600 bitmap
                // in a 400x300 panel would be 800 high, so it becomes 150x300.
                if (fPanH > portRect.Height)
                { 
                    fPanW = portRect.Height * fBmpW / fBmpH;
                    fPanH = fPanW * fBmpH / fBmpW;
                }
                    
                int x, y, w, h;
                w = (int)System.Math.Floor(fPanW);
                h = (int)System.Math.Floor(fPanH);

                // The image is centred in the spare space; Max keeps the offsets non-negative.
                x = System.Math.Max((portRect.Width - w) / 2, 0);
                y = System.Math.Max((portRect.Height - h) / 2, 0);

                // this actually displays image with reasonable density (sharp enough)
                Rectangle destRect = new Rectangle(x, y, w, h);
                // With Pixel units the source rectangle is in bitmap pixels, so the whole bitmap
                // is scaled into destRect.
                g.DrawImage(currBmp, destRect, 0, 0, _bmp.Width, _bmp.Height, GraphicsUnit.Pixel);
            }
        }
        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
        }
    }
}
