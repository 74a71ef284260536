/*
 * Handles two View menu clicks: the fullscreen item enters fullscreen mode only when the form is
 * not already in it, and the show-sources item shows or hides the video source controls.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;


namespace IXVAVIO {
	partial class Form1 {
		#region Event_handlers

		void menuItemFullscreen_Click(object sender, EventArgs e)
		{
            if(!_bFullscreen)
            {
				enterFullscreenMode();
			}
		}

		void menuItemViewShowSources_Click(object sender, EventArgs e)
        {
			// it is the new state !! after Windows have auto selected Chk state
            if (_eventsEnabled)
            {
                // When events are enabled the checked state is flipped here, so the toggled value
                // is the one passed on below.
                menuItemViewShowSources.Checked = !(menuItemViewShowSources.Checked);
            }
			showVideoSourceControls(menuItemViewShowSources.Checked);
        }

		#endregion // Event_handlers
	}
}
