using StatsAveragesMiniLib;
using AxCAPTUREBELIB;
using AxTIS_UDSHL11Lib;
using IC4.Descriptors;
using IC4.GenTL.Consumer;
using IC4.GenTL.Impl.Stream.Callback;
using NPlot;
using NPlot.Windows;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using System;
using System.Collections.Concurrent;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;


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
                menuItemViewShowSources.Checked = !(menuItemViewShowSources.Checked);
            }
			showVideoSourceControls(menuItemViewShowSources.Checked);
        }

		#endregion // Event_handlers
	}
}
