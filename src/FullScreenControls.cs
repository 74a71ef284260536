/*
 * Builds a borderless, always-on-top strip of nine buttons at the main window's top left, each
 * bound to one IFullScreenActions call. Clicks pass through one shared gate, so disableEvents
 * silences every button at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXVAVIO
{
    // Small tool window with the zoom and scroll buttons shown over the main window in full screen mode.
    // Each button calls its action and gives the focus back to the main window.
    public class FullScreenControls : Form
    {
        private IFullScreenActions _actions;
        /// <summary>
        /// Read on every click; once disableEvents clears it, clicks do nothing, not even the focus
        /// hand-back.
        /// </summary>
        private bool _bEventsEnabled;

        public FullScreenControls(IFullScreenActions actions)
        {
            _actions = actions;
            _bEventsEnabled = true;

            addButton("+", delegate { _actions.actionZoomPlus(); });
            addButton("-", delegate { _actions.actionZoomMinus(); });
            addButton("1:1", delegate { _actions.actionZoomReset(); });
            addButton("[ ]", delegate { _actions.actionZoomFit(); });
            addButton("<", delegate { _actions.actionScroll(IFullScreenActions.ScrollDirection.kLeft); });
            addButton(">", delegate { _actions.actionScroll(IFullScreenActions.ScrollDirection.kRight); });
            addButton("^", delegate { _actions.actionScroll(IFullScreenActions.ScrollDirection.kUp); });
            addButton("v", delegate { _actions.actionScroll(IFullScreenActions.ScrollDirection.KDown); });
            addButton("X", delegate { _actions.actionZoomExit(); });

            // The width follows the button count: 34 px buttons on a 36 px pitch from x 2, so nine
            // buttons give 9 * 36 + 4 = 328 px.
            ClientSize = new Size(Controls.Count * 36 + 4, 34);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ControlBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Location = new Point(8, 8);
        }

        // No more actions (the main window is closing)
        public void disableEvents()
        {
            _bEventsEnabled = false;
        }

        private void addButton(string text, Action action)
        {
            Button button = new Button();
            button.Text = text;
            button.Size = new Size(34, 30);
            // Controls.Count before the Add is this button's index, so buttons line up in the
            // order added; the third ("1:1") lands at 2 * 36 + 2 = 74.
            button.Location = new Point(Controls.Count * 36 + 2, 2);
            button.Click += delegate
            {
                if (_bEventsEnabled)
                {
                    action();
                    // Runs after the action, so the main window gets keyboard input back whatever
                    // the action did.
                    _actions.actionFocusParent();
                }
            };
            Controls.Add(button);
        }
    }
}
