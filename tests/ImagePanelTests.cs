/*
 * Drives an ImagePanel through a subclass that injects mouse moves and clicks and renders the
 * control to a bitmap, then checks what the panel shows and reports. The tests cover frames handed
 * over with GetBitmap and SetBitmap, palette images shown as a single bitmap, zoom and fit, guide
 * lines moved with the mouse and kept in an AppConfig, and the HUD distance text between two
 * lines. Default grid styles are created once in the static constructor before any panel is built,
 * and each test shows a frame before reading pixels or mouse reports.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace IXVAVIO.Tests
{
    public class ImagePanelTests
    {
        // The panel with the mouse events a user gives it
        private class TestPanel : ImagePanel, IGridLineContextMenuAdapter
        {
            /// <summary>
            /// After a click on a guide line its Tag holds that line, which
            /// addAndMoveHorizontalLine checks.
            /// </summary>
            public ContextMenuStrip Menu = new ContextMenuStrip();

            public TestPanel(int width, int height, GridHudSettings hudSettings)
                : base(false, hudSettings, true, new FpsCounter(4), null)
            {
                // Size is set after the base constructor so fitting, scrolling and screenshots use
                // a panel of exactly this size.
                Size = new Size(width, height);
            }

            public void moveMouse(int x, int y) { OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0)); }

            /// <summary>
            /// Passes the same left click to onMouseClickHandler twice, first with true and then
            /// with false, then closes the menu so a click that opened it leaves no menu open for
            /// the next step.
            /// </summary>
            public void click(int x, int y)
            {
                MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
                onMouseClickHandler(e, Menu, this, true);
                onMouseClickHandler(e, Menu, this, false);
                Menu.Close();
            }

            /// <summary>
            /// Does nothing: the tests need no menu entries for a line.
            /// </summary>
            public void adaptMenuToGridLine(GridLine line, ContextMenuStrip menu) { }

            public Bitmap screenshot()
            {
                Bitmap shot = new Bitmap(Width, Height);
                DrawToBitmap(shot, new Rectangle(0, 0, Width, Height));
                return shot;
            }
        }

        static ImagePanelTests()
        {
            // A static constructor runs once before the class is first used, so the styles exist
            // before any panel draws grid items.
            GridDrawItemsCache.createDefaultStyles();
        }

        // Hands a black frame with a white 2x2 block at (x, y) over as the camera thread does
        private static void showFrame(ImagePanel panel, int width, int height, int x, int y)
        {
            // Run is switched on first; the first test shows that with run off the panel does not
            // show the frame.
            panel.setRun(true);
            // The display buffer is taken from the panel, its Bmp replaced and then handed back;
            // WaitForPendingImages is called before returning so the test reads the panel only
            // after the hand-over.
            DispBufImg img = panel.GetBitmap(false);
            img.Bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(img.Bmp))
            {
                g.Clear(Color.Black);
                g.FillRectangle(Brushes.White, x, y, 2, 2);
            }
            panel.SetBitmap(img);
            panel.WaitForPendingImages();
        }

        [Fact]
        public void framesHandedOverAreShownAndTheGrayUnderTheMouseIsReported()
        {
            using (TestPanel panel = new TestPanel(200, 100, new GridHudSettings()))
            {
                int[] reported = null;
                panel.SetMouseMoved((x, y, gray) => reported = new int[] { x, y, (int)gray });
                showFrame(panel, 100, 50, 10, 20);

                // The 100 x 50 frame sits in a 200 x 100 panel and panel pixel (10, 20) is the
                // block's white, so the image is drawn unscaled from the top-left.
                Assert.Equal(Color.White.ToArgb(), panel.screenshot().GetPixel(10, 20).ToArgb());
                panel.moveMouse(10, 20);
                // The callback gets image coordinates and the gray level: 255 on the white block,
                // 0 on the black background at (40, 30).
                Assert.Equal(new int[] { 10, 20, 255 }, reported);
                panel.moveMouse(40, 30);
                Assert.Equal(new int[] { 40, 30, 0 }, reported);

                // with run off the panel shows its text instead
                panel.setRun(false);
                Assert.NotEqual(Color.White.ToArgb(), panel.screenshot().GetPixel(10, 20).ToArgb());
            }
        }

        // Snapshot and Save as of an opened palette image keep its colours, and the last pixel of a row ending in a part byte
        [Fact]
        public unsafe void theShownCopyOfAPaletteImageHasItsColoursAndWholeRows()
        {
            Bitmap bmp = new Bitmap(5, 4, System.Drawing.Imaging.PixelFormat.Format4bppIndexed);
            System.Drawing.Imaging.ColorPalette palette = bmp.Palette;
            palette.Entries[0] = Color.Red;
            palette.Entries[1] = Color.Blue;
            bmp.Palette = palette;
            System.Drawing.Imaging.BitmapData data = bmp.LockBits(new Rectangle(0, 0, 5, 4), System.Drawing.Imaging.ImageLockMode.ReadWrite, bmp.PixelFormat);
            for (int y = 0; y < 4; y++)
            {
                byte* pRow = (byte*)data.Scan0 + y * data.Stride;
                // Each row of 5 pixels at 4 bits needs 3 bytes: bytes 0 and 1 put pixels 0 to 3 at
                // palette index 0 (red), and the low half of byte 2 is padding.
                pRow[0] = pRow[1] = 0;
                pRow[2] = 0x10;                                 // the fifth pixel, in the third byte's high half
            }
            bmp.UnlockBits(data);
            using (TestPanel panel = new TestPanel(100, 50, new GridHudSettings()))
            {
                panel.SetSingleBitmap(bmp, PixelFormatConverter.getBitsPerChannel(bmp)); // as File > Open image
                int bits = 0;
                Bitmap copy = panel.getShownImageCopy(ref bits);
                // (1, 1) has index 0, red; (4, 3) is the last pixel of the last row, index 1,
                // blue, which comes out right only if the copy takes the half byte at the end of
                // each row.
                Assert.Equal(Color.Red.ToArgb(), copy.GetPixel(1, 1).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), copy.GetPixel(4, 3).ToArgb());
            }
        }

        [Fact]
        public void zoomAndFitMapThePanelToTheImage()
        {
            using (TestPanel panel = new TestPanel(200, 100, new GridHudSettings()))
            {
                int[] reported = null;
                panel.SetMouseMoved((x, y, gray) => reported = new int[] { x, y, (int)gray });
                showFrame(panel, 50, 25, 10, 5);
                // A 50 x 25 frame in a 200 x 100 panel fits at 4 in both directions: 200 / 50 =
                // 100 / 25 = 4.
                Assert.Equal(4.0f, panel.getZoomForFittingImageToPanel());

                // zoomed in beyond the panel the scroll bars show, and fitting still takes the whole panel
                panel.AutoScroll = true;
                panel.CreateControl();
                panel.SetZoomFactor(8.0f);
                // At zoom 8 the image is 400 x 200, twice the panel in each direction.
                Assert.Equal(4.0f, panel.getZoomForFittingImageToPanel());

                panel.SetZoomFactor(2.0f);
                Bitmap shot = panel.screenshot();
                // At zoom 2 the block at image (10..11, 5..6) covers panel pixels 20..23 by
                // 10..13, so (21, 11) is white, while panel (10, 5) shows image pixel (5, 2),
                // which is black.
                Assert.Equal(Color.White.ToArgb(), shot.GetPixel(21, 11).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), shot.GetPixel(10, 5).ToArgb());
                panel.moveMouse(21, 11);
                // Mouse coordinates are mapped back through the zoom: panel (21, 11) at zoom 2 is
                // reported as image pixel (10, 5).
                Assert.Equal(new int[] { 10, 5, 255 }, reported);
            }
        }

        // Adds a horizontal guide line (in the middle of the view) and moves it to y with the mouse, as the line's menu does
        private static GridLine addAndMoveHorizontalLine(TestPanel panel, string tag, int y)
        {
            panel.toggleAddOrSelectNextHorizontalGridLine();
            GridLine line = panel.getControllableGrid().findGridLineByTag(tag);
            // The new line is found by its tag, and the clicks go 2 pixels below its rounded
            // position so that the click lands near the line.
            int yMiddle = (int)line.IntRoundedPos;
            panel.moveMouse(20, yMiddle + 2);
            panel.click(20, yMiddle + 2);
            Assert.Same(line, panel.Menu.Tag);
            // The line is selected directly, as its menu entry would do; the next click at y drops
            // it there and clears the selection.
            panel.selectUserGridLine(line);
            panel.moveMouse(20, y);
            panel.click(20, y);
            Assert.False(line.IsSelected);
            return line;
        }

        [Fact]
        public void aGuideLineMovedWithTheMouseIsSavedAndLoadedBackAtItsPlace()
        {
            // The settings file is removed in finally, so a failed assertion leaves no file
            // behind.
            AppConfig config = new AppConfig(9061);
            try
            {
                config.WriteSetting(AppConfig.TOOLS_CTRL_ALLOW_XY_GRID_LINES, "true", null, true);
                using (TestPanel panel = new TestPanel(200, 100, new GridHudSettings()))
                {
                    showFrame(panel, 200, 100, 0, 0);
                    Assert.Equal(30, addAndMoveHorizontalLine(panel, "H1", 30).IntRoundedPos);
                    panel.saveUserGridLineSettings(config);
                }
                // The second panel starts fresh, so a line at 30 can only come from the settings
                // loaded before its first frame.
                using (TestPanel panel = new TestPanel(200, 100, new GridHudSettings()))
                {
                    panel.loadUserGridLineSettings(config);
                    showFrame(panel, 200, 100, 0, 0);
                    GridLine line = panel.getControllableGrid().findGridLineByTag("H1");
                    Assert.True(line.IsVisible);
                    Assert.Equal(30, line.IntRoundedPos);
                }
            }
            finally
            {
                File.Delete(config.GetConfigFilePath());
            }
        }

        [Fact]
        public void theHudShowsTheDistanceOfTwoLinesInUnitsOfTheGridSettings()
        {
            GridHudSettings hudSettings = new GridHudSettings();
            hudSettings.setShowOnlyDeltaValues(true);
            hudSettings.findLineDeltaDistSettingById("delta1").setFromLineTag("H1");
            hudSettings.findLineDeltaDistSettingById("delta1").setToLineTag("H2");
            GridSettings gridSettings = new GridSettings();
            gridSettings.setUnitLabel("mm");
            // At 10 pixels per unit with one decimal, lines at 20 and 70 are 50 pixels apart: 50 /
            // 10 gives "5.0 mm".
            gridSettings.setYUnitInPixels(10);
            gridSettings.setNumOfGuideLineLabelDecimals(1);

            using (TestPanel panel = new TestPanel(400, 200, hudSettings))
            {
                showFrame(panel, 400, 200, 0, 0);
                panel.setAndUpdateGridSettings(gridSettings);
                addAndMoveHorizontalLine(panel, "H1", 20);
                addAndMoveHorizontalLine(panel, "H2", 70);
                // Painting once fills the draw items cache read next; the bitmap itself is not
                // needed.
                panel.screenshot();

                // what the recorded frames get
                DisplayList items = panel.getGridDrawItemsCache().getDrawItemsOrNull();
                // Draw items are compared by their ToString text.
                Assert.Contains("5.0 mm", items.getDrawCommands().Select(item => item.ToString()));
            }
        }
    }
}
