/*
 * Shows a top-most progress window for a video export and can then reuse the same window for a
 * cloud upload of the exported file. Export progress arrives through updateProgress and upload
 * progress through onCloudUploadProgressEvent, and either may be called from a worker thread.
 * Those calls are marshalled onto the UI thread with BeginInvoke, using delegates and argument
 * arrays made once in the constructor. Once export reaches 100 %, beginCloudUploadIfEnabled
 * relabels the controls, starts a CloudUploadClient and polls its state with a 100 ms UI timer.
 * Pause, abort and close requests go back to the owning ExportDialog through its bExportPaused and
 * bAbortExport flags.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXVAVIO
{
	/// <summary>
	/// Implements ICloudUploadProgress so the upload client can report byte progress to this window
	/// through onCloudUploadProgressEvent.
	/// </summary>
	public class ExportProgress : Form, ICloudUploadProgress
	{
		private delegate void ProgressUpdater(int currentPos, int currentFrame, int maxFrames, string filename, string fpsStats);
		private ProgressUpdater _progUpdater;
		/// <summary>
		/// Five-slot argument array reused on every cross-thread progress call, filled in
		/// ProgressUpdater parameter order.
		/// </summary>
		private object[] _progParams;
		
		private delegate void CloudUploadProgressUpdater(long offset, long totalBytesToGo);
		private CloudUploadProgressUpdater _cloudProgUpdater;
		private object[] _cloudProgUpdaterParams;
		/// <summary>
		/// Highest upload percentage shown so far; lower reports are ignored, so the bar never
		/// moves backwards during an upload.
		/// </summary>
		private int _intCloudProgress;
		/// <summary>
		/// Tells the poll timer whether the status text has already been replaced, so the
		/// "uploading" message is written only once.
		/// </summary>
		private bool _bUploadStarted;
		private delegate void DialogCloseHelper();
		private DialogCloseHelper _closeHelper;
		private ExportDialog _parent;
		/// <summary>
		/// Static, so the header checksum self-test runs once per process, not once per window.
		/// </summary>
		private static bool _bCloudUploadChecksumTestRun = false;

		private bool _bPaused;
		/// <summary>
		/// Volatile so reads of bComplete from a thread other than the UI thread see the latest
		/// value without a lock.
		/// </summary>
		private volatile bool _bComplete;
		private IVideoBuffer.Src _currentSrc;
		
		private CloudUploadTask _uploadTask;
		private CloudUploadClient _uploadClient;
		/// <summary>
		/// A Windows Forms timer, so its Tick handler runs on the UI thread and may touch controls
		/// directly.
		/// </summary>
		private Timer _uploadClientPollTimer;
		private delegate void StartCloudUpload(ValueType videoTakenTime);
		private StartCloudUpload _startCloudUploadDelegate;

		private GroupBox groupBoxMain;
		private Label label3;
		private Label labelCurrentFileStatic;
		private Label label1;
		private ProgressBar progressBar;
		private Label labelProgress;
		private Label labelFile;
		private Label labelCurrentFrame;
		private Button buttonClose;
		private Button buttonPause;
		private Label labelSrc;
		private Label label4;
		private Label label2;
		private Label labelFpsStats;
		private Label labelRate;

		/// <summary> Required designer variable. </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// If any setup step throws, the partly built form is disposed before the exception is
		/// passed on.
		/// </summary>
		public ExportProgress(ExportDialog myParent, IVideoBuffer.Src src, CloudUploadTask uploadTask)
		{
			try
			{
				if (!_bCloudUploadChecksumTestRun)
				{
					_bCloudUploadChecksumTestRun = true;
					CloudUploadClient.testHeadersChecksumCompute();
				}

				_parent = myParent;

				_bPaused = false;
				_bComplete = false;
				_uploadTask = uploadTask;
				_uploadClient = null;
				_uploadClientPollTimer = null;

				_currentSrc = src;

				InitializeComponent();
				labelSrc.Text = IVideoBuffer.videoSrcToLocalizedString(_currentSrc, myParent.getMessageBundle());

				// The file labels stay hidden until updateProgress receives a non-empty file name.
				labelFile.Visible = false;
				labelCurrentFileStatic.Visible = false;

				_progParams = new object[5];
				_progUpdater = new ProgressUpdater(updateProgressImpl);

				_cloudProgUpdaterParams = new object[2];
				_cloudProgUpdater = new CloudUploadProgressUpdater(onCloudUploadProgressEvent);

				_intCloudProgress = 0;
				_bUploadStarted = false;

				_closeHelper = new DialogCloseHelper(threadSafeCloseImpl);
				
				_startCloudUploadDelegate = new StartCloudUpload(beginCloudUploadIfEnabledImpl);
			}
			catch (Exception)
			{
				base.Dispose(true);
				throw;
			}
		}

		public bool bComplete
		{
			get
			{
				return _bComplete;
			}
		}
		public IVideoBuffer.Src VideoSource
		{
			get
			{
				return _currentSrc;
			}
			set
			{
				_currentSrc = value;
			}
		}
		#region InitializeComponent
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportProgress));
			this.groupBoxMain = new System.Windows.Forms.GroupBox();
			this.labelFpsStats = new System.Windows.Forms.Label();
			this.labelRate = new System.Windows.Forms.Label();
			this.labelSrc = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.labelProgress = new System.Windows.Forms.Label();
			this.labelFile = new System.Windows.Forms.Label();
			this.labelCurrentFrame = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.labelCurrentFileStatic = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.buttonClose = new System.Windows.Forms.Button();
			this.buttonPause = new System.Windows.Forms.Button();
			this.groupBoxMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxMain
			// 
			this.groupBoxMain.Controls.Add(this.labelFpsStats);
			this.groupBoxMain.Controls.Add(this.labelRate);
			this.groupBoxMain.Controls.Add(this.labelSrc);
			this.groupBoxMain.Controls.Add(this.label4);
			this.groupBoxMain.Controls.Add(this.labelProgress);
			this.groupBoxMain.Controls.Add(this.labelFile);
			this.groupBoxMain.Controls.Add(this.labelCurrentFrame);
			this.groupBoxMain.Controls.Add(this.label3);
			this.groupBoxMain.Controls.Add(this.labelCurrentFileStatic);
			this.groupBoxMain.Controls.Add(this.label1);
			this.groupBoxMain.Controls.Add(this.progressBar);
			resources.ApplyResources(this.groupBoxMain, "groupBoxMain");
			this.groupBoxMain.Name = "groupBoxMain";
			this.groupBoxMain.TabStop = false;
			// 
			// labelFpsStats
			// 
			this.labelFpsStats.AutoEllipsis = true;
			resources.ApplyResources(this.labelFpsStats, "labelFpsStats");
			this.labelFpsStats.Name = "labelFpsStats";
			// 
			// labelRate
			// 
			resources.ApplyResources(this.labelRate, "labelRate");
			this.labelRate.Name = "labelRate";
			// 
			// labelSrc
			// 
			this.labelSrc.AutoEllipsis = true;
			resources.ApplyResources(this.labelSrc, "labelSrc");
			this.labelSrc.Name = "labelSrc";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// labelProgress
			// 
			resources.ApplyResources(this.labelProgress, "labelProgress");
			this.labelProgress.Name = "labelProgress";
			// 
			// labelFile
			// 
			this.labelFile.AutoEllipsis = true;
			resources.ApplyResources(this.labelFile, "labelFile");
			this.labelFile.Name = "labelFile";
			// 
			// labelCurrentFrame
			// 
			this.labelCurrentFrame.AutoEllipsis = true;
			resources.ApplyResources(this.labelCurrentFrame, "labelCurrentFrame");
			this.labelCurrentFrame.Name = "labelCurrentFrame";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// labelCurrentFileStatic
			// 
			resources.ApplyResources(this.labelCurrentFileStatic, "labelCurrentFileStatic");
			this.labelCurrentFileStatic.Name = "labelCurrentFileStatic";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// progressBar
			// 
			resources.ApplyResources(this.progressBar, "progressBar");
			this.progressBar.Name = "progressBar";
			this.progressBar.Step = 1;
			this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			// 
			// buttonClose
			// 
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.buttonClose, "buttonClose");
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.UseVisualStyleBackColor = true;
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// buttonPause
			// 
			resources.ApplyResources(this.buttonPause, "buttonPause");
			this.buttonPause.Name = "buttonPause";
			this.buttonPause.UseVisualStyleBackColor = true;
			this.buttonPause.Click += new System.EventHandler(this.buttonPause_Click);
			// 
			// ExportProgress
			// 
			this.AcceptButton = this.buttonClose;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.buttonPause);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.groupBoxMain);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExportProgress";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.TopMost = true;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnClosing);
			this.groupBoxMain.ResumeLayout(false);
			this.groupBoxMain.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
		/// <summary>
		/// Safe to call from the export thread: BeginInvoke queues the update and returns at once,
		/// so the caller never waits for the UI.
		/// </summary>
		public void updateProgress(int currentPos, int currentFrame, int maxFrames, string filename, string fpsStats)
		{
			if (progressBar.InvokeRequired)
			{
				_progParams[0] = currentPos;
				_progParams[1] = currentFrame;
				_progParams[2] = maxFrames;
				_progParams[3] = filename;
				_progParams[4] = fpsStats;
				progressBar.BeginInvoke(_progUpdater, _progParams);
			}
			else
			{
				updateProgressImpl(currentPos, currentFrame, maxFrames, filename, fpsStats);
			}
		}

		/// <summary>
		/// Percent is currentFrame / maxFrames × 100, for example frame 250 of 1000 gives 25, and
		/// the label shows "25.0". If maxFrames is zero or less, the percent stays 0.
		/// </summary>
		private void updateProgressImpl(int currentPos, int currentFrame, int maxFrames, string filename, string fpsStats)
		{
			int value;

			double percentDouble = 0.0;
			if (maxFrames > 0)
			{
				percentDouble = (double)currentFrame / (double)maxFrames * 100.0;
			}
			value = (int)percentDouble;
			// Clamp so a frame count past maxFrames never sets ProgressBar.Value above 100.
			if (value > 100)
			{
				value = 100;
				percentDouble = 100.0;
			}
			
			string currentFrameLabel = (currentPos.ToString() + " (" + currentFrame + "/" + maxFrames + ")");
			// At 100 % the button becomes "Close" and _bComplete is set, which
			// beginCloudUploadIfEnabledImpl requires before it starts an upload.
			if (value == 100)
			{
				buttonClose.Text = _parent.getMessageBundle().getLocalizedString("ExportProgressButtonClose");
				currentFrameLabel += _parent.getMessageBundle().getLocalizedString("ExportProgressLabelComplete");
				_bComplete = true;
			}
			labelCurrentFrame.Text = currentFrameLabel;

			if (filename != null && filename.Length > 0 )
			{
				if (!labelFile.Visible)
				{
					labelFile.Visible = true;
				}

				if (!labelCurrentFileStatic.Visible)
				{
					labelCurrentFileStatic.Visible = true;
				}

				labelFile.Text = filename;
			}
			else
			{
				labelFile.Visible = false;
				labelCurrentFileStatic.Visible = false;
			}
			
			progressBar.Value = value;
			double progressAsDouble = percentDouble;
			labelProgress.Text = progressAsDouble.ToString("F1");

			labelFpsStats.Text = fpsStats;
		}
		/// <summary>
		/// Unlike the progress calls, this uses Invoke, so the calling thread waits until the form
		/// has closed.
		/// </summary>
		public void threadSafeClose()
		{
			if (InvokeRequired)
			{
				Invoke(_closeHelper);
			}
			else
			{
				threadSafeCloseImpl();
			}
		}

		private void threadSafeCloseImpl()
		{
			Close();
		}

		/// <summary>
		/// The time is passed as ValueType so it can travel in BeginInvoke's object[] arguments.
		/// </summary>
		public void beginCloudUploadIfEnabled(ValueType videoTakenTime)
		{
			if (this.InvokeRequired)
			{
				BeginInvoke(_startCloudUploadDelegate, new object[] { videoTakenTime });
			}
			else
			{
				beginCloudUploadIfEnabledImpl(videoTakenTime);
			}
		}

		private void beginCloudUploadIfEnabledImpl(ValueType videoTakenTime)
		{
			// Runs only after export is complete and only when no client exists, so repeated calls
			// never start a second upload.
			if (_bComplete && _uploadClient == null)
			{
				if (_uploadTask != null && _uploadTask.getCloudUploadEnabled())
				{
					this.Text = "Please wait: Uploading video to the cloud...";
					// Clears the parent's pause flag and hides the Pause button below, because
					// pausing does not apply to the upload.
					_parent.bExportPaused = false;
					this.progressBar.Value = 0;
					this.labelProgress.Text = "0.0";
					_intCloudProgress = 0;
					_bUploadStarted = false;

					this.label4.Text = "Mode: ";
					this.label1.Visible = false;
					this.labelCurrentFrame.Visible = false;

					this.labelSrc.Text = "Uploading video from disc to the cloud.";
					this.labelFile.Text = _uploadTask.getOnlyFileName();
					this.labelFile.Visible = true;
					this.labelCurrentFileStatic.Visible = true;
					this.buttonPause.Visible = false;
					this.labelRate.Text = "Cloud upload: ";
					this.labelFpsStats.Text = "Connecting to the cloud server...";

					// The taken time must be set on the task before startUpload hands the task to
					// the client, which reports progress back to this window.
					_uploadTask.setVideoTakenTime(videoTakenTime);
					
					_uploadClient = new CloudUploadClient(_uploadTask.getLogWindow());
					_uploadClient.startUpload(_uploadTask, this);

					// Poll the client state every 100 ms on the UI thread. Completion is detected
					// here, not through progress events.
					_uploadClientPollTimer = new Timer();
					_uploadClientPollTimer.Interval = 100;
					_uploadClientPollTimer.Tick += new EventHandler(uploadClientPollTimerTick);
					_uploadClientPollTimer.Start();
				}
			}
		}

		/// <summary>
		/// Called by the upload client, possibly off the UI thread. It reuses one argument array
		/// for each queued update.
		/// </summary>
		public virtual void onCloudUploadProgressEvent(long offset, long totalBytesToGo)
		{
			if (this.InvokeRequired)
			{
				_cloudProgUpdaterParams[0] = offset;
				_cloudProgUpdaterParams[1] = totalBytesToGo;
				BeginInvoke(_cloudProgUpdater, _cloudProgUpdaterParams);
			}
			else
			{
				onCloudUploadProgressEventImpl(offset, totalBytesToGo);
			}
		}

		private void onCloudUploadProgressEventImpl(long offset, long totalBytesToGo)
		{
			if (totalBytesToGo > 0)
			{
				// Bytes are turned into a percent clamped to 0..100, for example an offset of
				// 3,500,000 of 10,000,000 gives 35.
				int progVal = (int)(Math.Max(Math.Min((((double)offset/(double)totalBytesToGo) * 100.0),100.0),0.0));

				if (progVal > _intCloudProgress)
				{
					this.progressBar.Value = progVal;
					int progValTmp = progVal;
					// Formatting the integer with "F1" shows, for example, "35.0", which matches
					// the export label style.
					this.labelProgress.Text = progValTmp.ToString("F1");
					_intCloudProgress = progVal;
				}
			}
		}

		/// <summary>
		/// Sets the parent's abort flag. Because the button's DialogResult is OK, the form then
		/// closes and OnClosing runs.
		/// </summary>
		private void buttonClose_Click(object sender, EventArgs e)
		{
			_parent.bAbortExport = true;

			if (_uploadClientPollTimer != null && _uploadClientPollTimer.Enabled)
			{
				_uploadClientPollTimer.Stop();
			}
		}

		private void buttonPause_Click(object sender, EventArgs e)
		{
			if (_bPaused)
			{
				buttonPause.Text = _parent.getMessageBundle().getLocalizedString("ExportProgressButtonPause");
			}
			else
			{
				buttonPause.Text = _parent.getMessageBundle().getLocalizedString("ExportProgressButtonResume");
			}
			_bPaused = !_bPaused;
			_parent.bExportPaused = _bPaused;
		}


		/// <summary>
		/// Un-pauses the export whenever the window closes, so the export is not left paused with
		/// no button to resume it.
		/// </summary>
		private void OnClosing(object sender, FormClosingEventArgs e)
		{
			if (_parent.bExportPaused)
			{
				_parent.bExportPaused = false;
			}
			
			// Only a user close, or a close through the OK button, asks for confirmation, and only
			// while the client is actually uploading. Answering No cancels the close.
			if (e.CloseReason == CloseReason.UserClosing || (e.CloseReason == CloseReason.None && this.DialogResult == DialogResult.OK))
			{
				if (_uploadClient != null && _uploadClient.getCurrentState() == CloudUploadClient.State.kUploading )
				{
					string questionText = "The video upload task is still in progress.\r\n\r\nDo you want to abort the current upload task? Please note that aborting the upload can result in broken video files in the cloud.";
					DialogResult result = MessageBox.Show(this, questionText, Module1.ReplaceCaptureBrandName("DranoRio-H video uploader"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					if (result == DialogResult.Yes)
					{
						_uploadClient.cancelUploadTask();
					}
					else
					{
						e.Cancel = true;
						return;
					}
				}
			}
		}
		/// <summary>
		/// Runs on each timer tick. When there is no client the timer stops itself.
		/// </summary>
		private void uploadClientPollTimerTick(Object sender, EventArgs e)
		{
			if (_uploadClient != null)
			{
				CloudUploadClient.State state = _uploadClient.getCurrentState();
				switch (state)
				{
					case CloudUploadClient.State.kPending:
						break;
					case CloudUploadClient.State.kCompletedOk:
					case CloudUploadClient.State.kCompletedWithError:
						// Marks the upload as started so the default branch cannot overwrite the
						// final status text.
						_bUploadStarted = true;
						// The timer is stopped before the blocking join, so no further tick runs
						// this branch again.
						if (_uploadClientPollTimer != null)
						{
							_uploadClientPollTimer.Stop();
						}

						_uploadClient.waitUploaderThreadToJoin();

						CloudUploadStatus uploadStatus = _uploadClient.getResponseStatus();

						if (state == CloudUploadClient.State.kCompletedOk)
						{
							this.labelFpsStats.Text = uploadStatus.getReason();
						}
						else if (state == CloudUploadClient.State.kCompletedWithError)
						{
							this.labelFpsStats.Text = uploadStatus.getReason();
						}

						break;
					// Any state other than pending or completed counts as uploading. The message
					// is written once.
					default:
						if (!_bUploadStarted)
						{
							this.labelFpsStats.Text = "Uploading video to the cloud. Please wait...";
							_bUploadStarted = true;
						}

						break;
				}
			}
			else
			{
				if (_uploadClientPollTimer != null && _uploadClientPollTimer.Enabled)
				{
					_uploadClientPollTimer.Stop();
				}
			}
		}

		#region Dispose
		/// <summary> Clean up any resources being used. </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				try
				{
					if (components != null) 
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
			else
			{
				base.Dispose( disposing );
			}
		}
		#endregion
	}
  
}
