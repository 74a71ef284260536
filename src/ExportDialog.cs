using System;
using System.Windows.Forms;

namespace IXVAVIO
{
    /// <summary>
    /// User configurable dialog window to control video export options.
    /// </summary>
    public partial class ExportDialog : Form, IVideoExporterEvents
    {
        /// <summary>
        /// Value restored to TopMost after the rec settings panel closes.
        /// </summary>
        private const bool WIN32_TOP = true;

        private IMainFormUI _mainView;
        private ExportMessages _messages;
        private LogWindow _logger;
        private System.Threading.Thread _worker;
        private VideoExporterThread _exportThread;
        /// <summary>
        /// Volatile because the UI thread sets these flags while exportThread polls them.
        /// </summary>
        private volatile bool _bAbortExport = false;
        private volatile bool _bExportPaused = false;
        /// <summary>
        /// Set once an export run returns; buttonCancel_Click reads it so the main view is notified
        /// only after an export, and it is then cleared.
        /// </summary>
        private bool _bAnyVideoExported = false;
        private int _frameStart = 0;
        private int _frameStop = 0;
        private string _dirTag = "";
        private IVideoBuffer _buffer = null;
        private string _folderTag = "";
        private string _tgtVideoFileAndPath = "";
        // Remembers the initial destination folder for current export video file, if any:
        private string _tgtVideoFileInitialPath = "";
        // Remembers the desired state for this form option during export:
        private bool _bAviRemoveVideoPauseGaps;
        // Remembers if image stream rate metering was successful at least once:
        private bool _bStreamRateKnown = false;
        // Create a connector to analyse image stream FPS:
        private VideoStreamAnalyzer _streamAnalyzer;
        // Create a connector to name analyse and infer how video name or sub-folders are generated from timestamps:
        private FileAndFolderNameService _nameService;
        // Miscellaneous:
        private bool _bFormInitialized = false;
        // Main app switch to control if WebM format export is allowed to show in the format combo box:
        private bool _WebmAllowed = false;
        // Combo item is displayed as the name of the video format (instead of an enum constant):
        private string _webmVideoItem;
        private string _aviVideoItem;
        // Progress window and frame rate statistics of the running export:
        private ExportProgress _progressWin;
        private FrameStats _exportStats;

        // Constructs the export dialog UI and initalizes its controls with user preferences
        public ExportDialog(IMainFormUI myParent, MessageBundle pBundle)
        {
            // Stays false until the end of the constructor, so handlers fired by
            // InitializeComponent and by the SelectedIndex changes below skip their work.
            _bFormInitialized = false;
            _mainView = myParent;
            _messages = new ExportMessages(pBundle);
            _worker = null;
            _exportThread = new VideoExporterThread(pBundle);
            _bAbortExport = false;
            _bExportPaused = false;
            _bAnyVideoExported = false;
            _dirTag = "";
            _buffer = null;
            _frameStart = 0;
            _frameStop = 0;
            _folderTag = "";
            _tgtVideoFileAndPath = "";
            _streamAnalyzer = new VideoStreamAnalyzer();
            _nameService = new FileAndFolderNameService();

            InitializeComponent();

            // Limit the maximum number of FPS for a forced-rate video export.
            decimal FPSLIMIT = 500;
            numericUpDownForcedFps.Maximum = FPSLIMIT;

            AppConfig appCfg = Configuration.getMainConfiguration();

            // The app switch decides whether the WebM item stays in the format combo box.
            byte allowWebm =                appCfg.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_WEBM_VIDEO, false) ? (byte)1 : (byte)0 ;
            this._WebmAllowed = (allowWebm != 0);

            VideoRecSettings recSettings =  appCfg.getVideoRecSettings();

            radioButtonImages.Checked =     true;
            radioButtonVideo.Checked =      false;
            radioButtonForceFps.Checked =   true;
            labelVideoPlaybackNote.Visible = false;

            // Default Avi name is built from VideoRecSettings properties:
            this._tgtVideoFileInitialPath = FileAndFolderNameService.withDirSeparator( recSettings.getBasePath() );

            // Update Avi option - from Main configuration
            byte removePauses =             appCfg.isEnabled(AppConfig.AVI_EXPORT_REMOVE_VIDEO_PAUSES, false) ? (byte)1 : (byte)0 ;
            this._bAviRemoveVideoPauseGaps =  ( removePauses != 0 );

            this._bStreamRateKnown = false;
            comboBoxVideoFormat.Enabled =   false;
            // The item names are captured before any item is removed; getSelectedVideoFormat
            // recognizes the selection by comparing its text with these two strings.
            this._webmVideoItem =           comboBoxVideoFormat.Items[0].ToString();
            this._aviVideoItem =            comboBoxVideoFormat.Items[1].ToString();
            if (_WebmAllowed)
            {
                comboBoxVideoFormat.SelectedIndex = 0;
            }
            else
            {
                // Once the first item is removed, index 0 is the Avi item.
                comboBoxVideoFormat.Items.RemoveAt(0);        // removing first item; list shrinks
                comboBoxVideoFormat.SelectedIndex = 0;
            }

            // Button to show Video Rec Settings panel
            if (!appCfg.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_VIDEO_REC, true))
            {
                buttonRecSettings.Enabled = false;
                buttonRecSettings.Visible = false;
            }

            _bFormInitialized = true;
        }

        /// <summary>
        /// Abort request flag for the video exporter thread, default false upon dialog construction.
        /// </summary>
        public bool bAbortExport
        {
            get { return this._bAbortExport; }
            set { this._bAbortExport = value; }
        }

        /// <summary>
        /// Pause request flag for the video exporter thread, default false upon dialog construction.
        /// </summary>
        public bool bExportPaused
        {
            get { return this._bExportPaused; }
            set { this._bExportPaused = value; }
        }

        /// <summary>
        /// Gets app logic for multilanguage support (retrieved by MainForm controller).
        /// </summary>
        public MessageBundle getMessageBundle()
        {
            return _messages.getMessageBundle();
        }

        /// <summary>
        /// Gets the time span between the first and the last exported frames.
        /// </summary>
        private bool getTimeSpanOfExportedVideo(IVideoBuffer buffer, Int32 idxStartFrame, Int32 idxLastFrame, ValueRange timeSpan)
        {
            return buffer.getTimeSpanBetweenFrames(idxStartFrame, idxLastFrame, timeSpan);
        }

        /// <summary>
        /// Gets current destination path of a any active recorder 
        /// (on null: response based on string parameter as partial path, or directory name).
        /// </summary>
        private string getCurrentDestFolder(VideoRecorder recorder, string tagOrFilename)
        {
            // With no recorder, the folder is derived from the given name, e.g. "C:\v\clip.webm"
            // gives "C:\v" plus the separator.
            if ( recorder != null )
            {
                return recorder.getCurrentTgtPath();
            }
            else
            {
                return FileAndFolderNameService.withDirSeparator(
                        System.IO.Path.GetDirectoryName(tagOrFilename)
                    );
            }
        }

        private String getSettingsLogDetailTagByFormat(System.Enum videoFormat, String filename)
        {
            // Returns null for image export, when the format is neither Avi nor WebM.
            if ( ! useAviVideo(videoFormat) && ! useWebMVideo(videoFormat) )
            {
                return null;
            }
            else
            {
                return System.IO.Path.GetFileNameWithoutExtension(filename);
            }
        }

        //
        // User Interface - methods or handlers
        //

        private void buttonMarkStart_Click(object sender, EventArgs e)
        {
            // The track bar position is zero-based while the numeric fields hold 1-based frame
            // numbers. A start past the current stop moves the stop too, which keeps start <=
            // stop.
            int num = this._mainView.imagePlayerGetTrackBarPos();
            num++;
            if (num <= decimal.ToInt32(this.numericUpDownExpStop.Value))
            {
                this.numericUpDownExpStart.Value = new decimal(num);
            }
            else
            {
                this.numericUpDownExpStart.Value = new decimal(num);
                this.numericUpDownExpStop.Value = new decimal(num);
            }

            reAnalyzeExportStreamSegment();
        }

        private void buttonMarkEnd_Click(object sender, EventArgs e)
        {
            // A stop before the current start moves the start too, which keeps start <= stop.
            int num = this._mainView.imagePlayerGetTrackBarPos();
            num++;
            if (num >= decimal.ToInt32(this.numericUpDownExpStart.Value))
            {
                this.numericUpDownExpStop.Value = new decimal(num);
            }
            else
            {
                this.numericUpDownExpStart.Value = new decimal(num);
                this.numericUpDownExpStop.Value = new decimal(num);
            }

            reAnalyzeExportStreamSegment();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // The dialog is only hidden so it can be reused; the main view hears about the close
            // only when an export ran since the last close.
            this.Hide();
            if (this._bAnyVideoExported)
            {
                this._bAnyVideoExported = false;
                this._mainView.onExportDialogClosed(CloseReason.UserClosing);
            }
        }

        /// <summary>
        /// Updates the video filename on current selected path (if any),
        ///   and gets the combined full path, filename and extension.
        ///   - A relative path is resolved against the remembered destination folder.
        ///   - The resulting folder is reused on next call.
        ///   - The dialog folder label is updated accordingly.
        /// </summary>
        /// <param name="fileWithOptionalPath">A new full path or simple filename.</param>
        private string getAndUpdateVideoPathAndFilename(string fileWithOptionalPath)
        {
            // A name ending in a separator has no file part and is rejected. The message text is a
            // key that showAnyInvalidPathExceptionMessages shows through its fallback branch.
            string video_filename = System.IO.Path.GetFileName(fileWithOptionalPath);

            if ( string.IsNullOrWhiteSpace(video_filename) )
            {
                throw new Exception("ExportErrorEmptyFilename");
            }

            // Default path before overrides from user input
            string video_path;
            string relative = System.IO.Path.GetDirectoryName(fileWithOptionalPath);
            bool bRelative = false;
            // The directory part of the input is resolved against the remembered folder; when that
            // reports a relative path, the file is rebased onto the resolved folder.
            video_path = FileAndFolderNameService.buildPathByRelativePath(_tgtVideoFileInitialPath, relative, ref bRelative);
            if ( bRelative )
            {
                fileWithOptionalPath = video_path + video_filename;
            }

            if ( !string.IsNullOrWhiteSpace(video_filename) )
            {
                // A bare filename equals its own GetFileName; it is placed in the remembered
                // folder.
                if ( video_filename.Equals(fileWithOptionalPath) )
                {    // only filename, no path
                    fileWithOptionalPath = FileAndFolderNameService.withDirSeparator(this._tgtVideoFileInitialPath) + video_filename;
                }
            }

            // GetFullPath throws on invalid or over-long paths, and the caller maps those
            // exceptions to messages. The folder found here becomes the remembered folder for the
            // next call.
            string match = System.IO.Path.GetDirectoryName( System.IO.Path.GetFullPath(fileWithOptionalPath) );
            if ( !string.IsNullOrEmpty(match) )
            {
                this._tgtVideoFileInitialPath = FileAndFolderNameService.withDirSeparator(match.Trim());
            }

            // Update export dialog folder label
            labelExpFolderValue.Text = FileAndFolderNameService.withDirSeparator(this._tgtVideoFileInitialPath);

            // The result is built from the label text, so the shown folder and the returned path
            // always agree.
            return labelExpFolderValue.Text + System.IO.Path.GetFileName(fileWithOptionalPath);
        }

        /// <summary>
        /// Exports error messages from input path.
        /// =!= Possible check order:
        ///   1) is zero:               ExportErrorPathZero,
        ///   2) no permission:         ExportErrorPermissions,
        ///   3) is null:               ExportErrorPathZero,
        ///   4) has unsupported chars: ExportErrorUnsupported,
        ///   5) too long:              ExportErrorPathTooLong,
        ///   6) else:                  an informative message within the exception instance.
        /// </summary>
        private void showAnyInvalidPathExceptionMessages(Exception ex)
        {
            // Each known exception type maps to a message key; any other exception has its message
            // used as the key.
            if (ex is System.ArgumentException)
            {
                MessageKey keyZero = new MessageKey("ExportErrorPathZero");
                _messages.showInvalidVideoNameError(this, keyZero);
            }
            else if (ex is System.Security.SecurityException)
            {
                MessageKey keyPermis = new MessageKey("ExportErrorPermissions");
                _messages.showInvalidVideoNameError(this, keyPermis);
            }
            else if (ex is System.ArgumentNullException)
            {
                MessageKey keyNull = new MessageKey("ExportErrorPathZero");
                _messages.showInvalidVideoNameError(this, keyNull);
            }
            else if (ex is System.NotSupportedException)
            {
                MessageKey keyUnsupp = new MessageKey("ExportErrorUnsupported");
                _messages.showInvalidVideoNameError(this, keyUnsupp);
            }
            else if (ex is System.IO.PathTooLongException)
            {
                MessageKey keyTooLong = new MessageKey("ExportErrorPathTooLong");
                _messages.showInvalidVideoNameError(this, keyTooLong);
            }
            else
            {
                MessageKey userMsg = new MessageKey(ex.Message);
                _messages.showInvalidVideoNameError(this, userMsg);
            }
        }

        /// <summary>
        /// Interprets export button events from user, and defines tasks accordingly.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            Exception except = null;
            string extensionRequest = null;
            string reqVideoName = null;
            Exception eInvalidFile = null;
            bExportPaused = false;
            bAbortExport = false;
            // Both values are 1-based frame numbers; an inverted range stops here, before any file
            // or folder work.
            this._frameStart = decimal.ToInt32(this.numericUpDownExpStart.Value);
            this._frameStop = decimal.ToInt32(this.numericUpDownExpStop.Value);
            if (_frameStart > _frameStop)
            {
                _messages.showExportRangeError(this);
                return;
            }

            if (this.textBoxTag.Text != null)
            {
                try
                {
                    if (radioButtonVideo.Checked)
                    {
                        // In video mode the tag becomes a full path and file name; in images mode
                        // it stays a plain folder tag.
                        this._dirTag = this.getAndUpdateVideoPathAndFilename(
                                            this.textBoxTag.Text.Trim()
                                        );
                    }
                    else
                    {
                        this._dirTag = this.textBoxTag.Text.Trim();
                    }
                }
                catch(Exception eTag)
                {
                    this.showAnyInvalidPathExceptionMessages(eTag);
                    return;
                }
            }
            else
            {
                _dirTag = string.Empty;
            }

            if (radioButtonVideo.Checked)
            {
                try
                {
                    if ( string.IsNullOrWhiteSpace(_dirTag) )
                    {
                        throw new Exception(
                                localize("ExportErrorEmptyFilename")
                            );
                    }
                    VideoFormat reqFormat = getSelectedVideoFormat();
                    // Check and correct by default video export file extension,
                    extensionRequest = Module1.GetVideoFileExtension(reqFormat);
                    // The extension is corrected before validation, so the check below sees the
                    // requested extension. For example, "clip.mp4" becomes "clip.webm" when WebM
                    // is selected.
                    reqVideoName = checkAndAppendVideoFileExtension(_dirTag, extensionRequest);

                    // Post formatting,
                    _dirTag = reqVideoName;
                    // The text box shows only the file name, while _dirTag keeps the full path.
                    textBoxTag.Text = _nameService.extractFilename(reqVideoName);
                    textBoxTag.Invalidate();
                    textBoxTag.Update();                
                    // GUI Building completed for filename and path, make checks,
                    checkVideoPathNameAndThrowOnError(reqVideoName, extensionRequest);
                }
                catch(Exception e1) {
                    eInvalidFile = e1;
                    _messages.showInvalidVideoNameError(this, eInvalidFile);
                    return;
                }

                // When Video export is chosen, then create folder if needed
                if ( ! isCheckAndCreateVideoFolder(this._dirTag) )
                {   // do not export, user aborted
                    return;
                }
                if ( System.IO.File.Exists(this._dirTag) )
                {
                    DialogResult ovri = _messages.showOverwriteVideoQuestion(this, _dirTag);
                    // Only No and Cancel stop the export; any other answer goes on and overwrites
                    // the file.
                    switch(ovri)
                    {
                        case DialogResult.No:   // do not export
                            return;
                        case DialogResult.Cancel:   // do not export
                            return;
                    }
                }
            }  // else ... no action for image export

            _buffer = this._mainView.imagePlayerGetInput();

            AppConfig cfg = Configuration.getMainConfiguration();

            VideoFormat selectedVideoFormat = getSelectedVideoFormat();
            CloudUploadTask cloudTask = null;
            // A cloud upload task is created only for WebM video export; the progress window
            // receives it below.
            if (radioButtonVideo.Checked && selectedVideoFormat == VideoFormat.kVp8VideoInWebM)
            {
                CloudUploadSettings cloudProps = cfg.loadCloudUploadSettings();
                DateTime creationTime = System.DateTime.Now;
                cloudTask = new CloudUploadTask(cloudProps, string.Copy(this._dirTag), creationTime);
                cloudTask.setLogWindow(this._logger);
            }

            ExportProgress progressWin = new ExportProgress(this, _buffer.VideoSrc, cloudTask);
            System.Threading.Thread worker = new System.Threading.Thread(new
                System.Threading.ParameterizedThreadStart(exportThread));
            this._worker = worker;
            worker.Name = "Video Export Thread";
            // The slot layout must match the casts in exportThread; its summary lists each index.
            object[] args = new object[9];
            args[0] = progressWin;
            args[1] = radioButtonVideo.Checked;
            args[2] = string.Copy(this._dirTag);
            if (this.radioButtonForceFps.Checked)
            {   // A forced framerate mode is preset by the dialog
                // The forced rate is passed as a whole number of frames per second, up to the 500
                // set as the field's maximum.
                decimal VALU = numericUpDownForcedFps.Value;
                args[3] = decimal.ToInt32(VALU);
            }
            else
            {   // Framerate follows the image timestamps
                // Without a forced rate, null tells the exporter no rate is imposed. For Avi, a
                // stream at or above the maximum Avi rate is instead forced to that maximum.
                double avgFps = _streamAnalyzer.AvgFps;
                if ( selectedVideoFormat == VideoFormat.kUncompressedAvi )
                {    // Cap the average rate to the maximum Avi frame rate
                    if ( avgFps >= AviWriterNET.getMaximumAviFrameRate() )
                    {
                        Int32 intMaxFps = (Int32) AviWriterNET.getMaximumAviFrameRate();
                        args[3] = intMaxFps;
                    }
                    else
                    {
                        args[3] = null;
                    }
                }
                else
                {
                    args[3] = null;
                }
            }
            args[4] = _streamAnalyzer.MinFrameDurMilliSec;
            // The average frame display time is passed as a tick count.
            long refMaxFrDur = _streamAnalyzer.AvgFrameDisplayTime.Ticks;
            args[5] = refMaxFrDur;

            // Export file settings
            VideoRecSettings ramSettings = cfg.getVideoRecSettings();
            // A separate settings object is filled from the configuration, so the changes below
            // and in exportThread (base path, timestamp format, dir tag, media format) stay off
            // the configured object.
            VideoRecSettings eSettings = new VideoRecSettings();
            eSettings.updateFrom(ramSettings);

            // Guide lines are saved only when both the app switch and the user setting allow them.
            if ( cfg.isEnabled(AppConfig.TOOLS_CTRL_ALLOW_XY_GRID_LINES, false)
                    && eSettings.isSaveGuideLinesWithImages()
                )
            {
                eSettings.setSaveGuideLinesWithImages(true);
            }
            else
            {
                eSettings.setSaveGuideLinesWithImages(false);
            }

            // Always update currently selected operator before constructing / updating the exporter
            eSettings.setUserID(cfg.getEffectiveCalibratedBy());

            args[6] = (VideoRecSettings)eSettings;
            if ( radioButtonVideo.Checked )
            {
                args[7] = getSelectedVideoFormat();
            }
            else
            {
                args[7] = null;
            }
            args[8] = _streamAnalyzer.AvgFpsWithoutGaps;

            // The thread starts before the modal progress window opens and waits until it is
            // visible. ShowDialog blocks until that window closes, and Join then waits for the
            // thread to finish.
            this._worker.Start(args);

            progressWin.ShowDialog(this);
            this._worker.Join();
            // Set after every run, including aborted or failed ones.
            this._bAnyVideoExported = true;

            if (progressWin != null)
            {
                ((System.IDisposable)progressWin).Dispose();
            }
            // Clicking the form's cancel button hides the dialog and, since the flag is now set,
            // notifies the main view.
            CancelButton.PerformClick(); // Hide() not chosen
            return;
        }

        private void buttonRecSettings_Click(object sender, EventArgs e)
        {
            // TopMost is dropped so the settings panel can appear above this dialog, then
            // restored.
            this.TopMost = false;
            this._mainView.showVideoRecSettings(this);
            if (!radioButtonVideo.Checked)
            {
                updateExportFolderLabel(null);
            }
            this.TopMost = WIN32_TOP;
        }

        /// <summary>
        /// A user close only hides the dialog and is cancelled, so its state survives for the next
        /// export.
        /// </summary>
        private void OnClosing(System.Object sender, FormClosingEventArgs e)
        {
            if (this.Visible)
            {
                this.Hide();
            }
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The selected filename request needs a check of extension:
        /// 1) Checks filename for existing extension (whatever it is), if:
        ///     a) extension exists and matches requested video format -> ok to use the filename.
        ///     b) extension is empty -> basename with the requested extension.
        ///     c) extension exists but anything else -> replace ext. of the file with the requested one.
        /// </summary>
        /// <param name="filePathName">Request filename, possibly including path.</param>
        /// <param name="ext">Extension to be corrected/checked.</param>
        /// <returns>Filename with current (selected) extension checked, and corrected if needed.</returns>
        private string checkAndAppendVideoFileExtension(string filePathName, string ext)
        {
            // Returns "" for null and leaves a name with no base part unchanged. The extension is
            // lower-cased and compared exactly, so ext must be lower case with its dot: "clip.AVI"
            // with ".avi" is kept, while "clip.mp4" and "clip" both become "clip.avi".
            if (filePathName != null)
            {   // Must check and update
                string fileNameAllq = System.IO.Path.GetFileNameWithoutExtension(filePathName);
                if (fileNameAllq.Length == 0)
                {
                    // A path, not a filename to be processed.
                    return filePathName;
                }
                string extension = System.IO.Path.GetExtension(filePathName).ToLowerInvariant();
                if (!extension.Equals(ext))
                {   // A new extensions is requested (assuming preferences overwrite dialog choice)
                    var newFilePathName = System.IO.Path.ChangeExtension(filePathName, ext);
                    return newFilePathName;
                }
                return filePathName;
            }
            return "";
        }

        /// <summary>
        /// Validations of video file and path.
        /// Any error message is appended to the exception handled on return.
        /// - It will throw if no valid pathOrFileName + reqExtension file name+extension is detected (provided if resolvable).
        /// - A possible error: an ending back-slash, parsed as a valid dir, it will throw here.
        /// </summary>
        /// <param name="reqExtension">Checked vs. videoPathName only when video export is requested</param>
        private void checkVideoPathNameAndThrowOnError(string videoPathName, string reqExtension)
        {
            // ... Cannot directly check C:x/y.. But can inspect last chars potentially DirectorySeparatorChar
            if ( string.IsNullOrWhiteSpace(videoPathName) )
            {
                throw new Exception(
                        localize("ExportErrorEmptyFilename")
                    );
            }
            string sufix = System.IO.Path.GetExtension(videoPathName);
            string basenam = System.IO.Path.GetFileNameWithoutExtension(videoPathName);
            // A trailing backslash means a folder, not a file.
            if ( videoPathName.EndsWith("\\") )
            {
                throw new Exception(
                        localize("ExportErrorInvalidPathOrFile", reqExtension)
                    );
            }
            // The comparison is ordinal and ignores case; trailing spaces are not trimmed, so
            // "clip.avi " fails the extension check.
            if ( (sufix != null) && (string.Compare(reqExtension, sufix, StringComparison.OrdinalIgnoreCase) == 0) )             // Ignore case but NO SUPPORT FOR TRIM
            {
                // An extension with no base name, such as ".webm", is rejected.
                if ( string.IsNullOrWhiteSpace(basenam) )
                {
                    throw new Exception(
                            localize("ExportErrorInvalidFormat", reqExtension)
                        );
                }
                // An apparently correct combination:
                string exportVideoPath = System.IO.Path.GetDirectoryName(videoPathName);
                string exportVideoName = System.IO.Path.GetFileName(videoPathName);
                // The folder and the file name are checked against separate sets of illegal
                // characters, since a folder may hold separators.
                var found = FileAndFolderNameService.findAnyIllegalPathNameChar(exportVideoPath);
                if ( found != null )
                {    // An illegal char was found in path name
                    throw new Exception(
                            localize("ExportErrorInvalidChars", found)
                        );
                }
                else
                {
                    var found2 = FileAndFolderNameService.findAnyIllegalFileNameChar(exportVideoName);
                    if ( found2 != null )
                    {    // An illegal char was found in file name
                        throw new Exception(
                                localize("ExportErrorInvalidChars", found2)
                            );
                    }
                }
            }
            else
            {
                throw new Exception(
                        localize("ExportErrorFileExtInvalid", reqExtension)
                    );
            }
        }

        //
        // UI ops. from other parent
        //

        public void setMinMaxExportRange(Int32 minFrame, Int32 maxFrame)
        {
            // Both fields share the same bounds; the NumericUpDown Value setter throws outside
            // them, so set these before setExportRange.
            this.numericUpDownExpStart.Minimum = new decimal(minFrame);
            this.numericUpDownExpStart.Maximum = new decimal(maxFrame);
            this.numericUpDownExpStop.Minimum = new decimal(minFrame);
            this.numericUpDownExpStop.Maximum = new decimal(maxFrame);
        }

        public void setExportRange(Int32 idxStart, Int32 idxStop)
        {
            // Each assignment that changes a value fires ValueChanged, which re-analyzes the
            // segment and refreshes the folder label.
            this.numericUpDownExpStop.Value = new decimal(idxStop);
            this.numericUpDownExpStart.Value = new decimal(idxStart);
        }

        public void setFolderTag(System.String tag)
        {
            this._folderTag = tag;
            // The text box shows the folder tag only in images mode; in video mode the tag is kept
            // here for when images mode returns.
            if (this.radioButtonImages.Checked)
            {
                this.textBoxTag.Text = tag;
                updateExportFolderLabel(null);                  // video export dialog folder label
            }
        }

        /// <summary>
        /// Analyzes differences between consecutive frames and chooses a FPS estimate for
        ///   a possible video output (misc. time-gaps, frame-change speed estim. etc.).
        /// </summary>
        public void analyseImageStreamFpsForVideoOutput(Int32 minFrame, Int32 maxFrame)
        {
            IVideoBuffer buffer = _mainView.imagePlayerGetInput();
            // The rate can be measured only when every frame has a timestamp and at least one
            // frame exists; otherwise only forced-rate export is offered.
            if ( (buffer != null) && (buffer.isTimeStampsKnownForAllFiles()) && (buffer.getNumOfFrames() > 0) )
            {   // if all timestamps are OK then fps estimation is possible,

                // One-off load of timestamp gap marker policy:
                double defaultThreshold = AviWriterNET.getDefaultTimeGapThresholdSeconds();
                // The gap threshold is reloaded from the Avi writer default on every analysis.
                _streamAnalyzer.setTimeGapThresholdSeconds(defaultThreshold);

                _bStreamRateKnown = _streamAnalyzer.analyze(buffer, minFrame, maxFrame);
            }
            else
            {   // Cannot be analyzed on exact FPS rate, as there is no timestamp for at least one capture
                _bStreamRateKnown = false;
            }

            // With no measured rate, forced fps is selected and the timestamp option is disabled.
            if (!_bStreamRateKnown)
            {
                this.radioButtonForceFps.Checked = true;
                this.radioButtonAviUseTimestamps.Enabled = false;
            }
            else
            {
                if (this.radioButtonVideo.Checked)
                {    // Only export video option is chosen by user, then allow:
                    this.radioButtonAviUseTimestamps.Enabled = true;
                }

                double videoFPS;

                // More than one span means time gaps split the stream, so the rate is taken over
                // the running spans only.
                if (this._streamAnalyzer.NumberOfStreamSpans > 1)
                {   // Several stream spans: use the average rate of the running spans, without gaps.
                    videoFPS = (double)this._streamAnalyzer.AvgFpsWithoutGaps;
                }
                else
                {   // A single continuous span: use the simple average rate.
                    videoFPS = (double)this._streamAnalyzer.AvgFps;
                }

                double aviAnyValue = videoFPS;

                // The label shows the capped rate for Avi, matching what buttonOk_Click forces for
                // a stream at or above the cap.
                if ( (getSelectedVideoFormat() == VideoFormat.kUncompressedAvi)
                        && (videoFPS > AviWriterNET.getMaximumAviFrameRate() ) )
                {   // Avi frame rate is capped
                    aviAnyValue = AviWriterNET.getMaximumAviFrameRate();
                }

                // "#.#" drops a trailing zero and rounds to one decimal: 25.0 shows "25" and 29.97
                // shows "30".
                this.labelAviStreamFps.Text = ( aviAnyValue.ToString("#.#") +
                                                " " +
                                                localize("FramesPerSecond")
                                              );
            }
        }

        public void autoGenerateNewVideoFilename()
        {
            VideoRecSettings videoSettings = Configuration.getMainConfiguration().getVideoRecSettings();
            // Default path+filename reset, base on multiple inits (application + export dialog)
            string tagForVideo;
            VideoFormat selectedFormat = getSelectedVideoFormat();
            // The first call builds the name in the configured base path and remembers its folder.
            // Later calls keep the remembered folder and only generate a new timestamped name.
            if ( string.IsNullOrWhiteSpace(_tgtVideoFileAndPath) )
            {
                tagForVideo = generateVideoFileName(videoSettings.getBasePath(), videoSettings, selectedFormat);
                this._tgtVideoFileAndPath = tagForVideo;
                this._tgtVideoFileInitialPath = System.IO.Path.GetDirectoryName(tagForVideo);
                this._tgtVideoFileInitialPath = FileAndFolderNameService.withDirSeparator(this._tgtVideoFileInitialPath);
            }
            else
            {
                this._tgtVideoFileAndPath = 
                    generateVideoFileName(this._tgtVideoFileInitialPath, videoSettings, selectedFormat);
                if ( radioButtonVideo.Checked )
                {
                    textBoxTag.Text = _nameService.extractFilename(this._tgtVideoFileAndPath);
                }
            }
        }

        public void autoSelectExportOptionsByRecSettings()
        {
            VideoRecSettings recSettingsRam = Configuration.getMainConfiguration().
                    getVideoRecSettings();
            string requestFormat = recSettingsRam.getMediaFormat();
            // Video export is auto-selected only when WebM is allowed and configured. The direct
            // handler call refreshes the file extension and passes no event data, which the
            // handler does not read.
            if ( ( _WebmAllowed ) && ( Module1.IsVideoFormatMatch(requestFormat, VideoFormat.kVp8VideoInWebM) ) )
            {   // Auto-select video export only if WebM is a valid choice:
                radioButtonVideo.Checked = true;
                comboBoxVideoFormat_SelectedIndexChanged(this, null);
            }
            updateFilesRadioLabelFormat(requestFormat);
        }

        public void updateFilesRadioLabelFormat(string mediaFormat)
        {
            string reqFormat;
            // WebM is not an image format, so the images radio label shows the default media
            // format instead.
            if ( Module1.IsVideoFormatMatch(mediaFormat, VideoFormat.kVp8VideoInWebM) )
            {
                reqFormat = VideoRecSettings.DEFAULT_MEDIA_FORMAT;
            }
            else
            {
                reqFormat = mediaFormat;
            }
            this.radioButtonImages.Text = localize("ExportRadioFiles", reqFormat);
        }

        public void setLogWindow(LogWindow logWindow)
        {
            this._logger = logWindow;
        }

        public void resetAnyVideoExportedState()
        {
            this._bAnyVideoExported = false;
        }

        //
        // Window events post user interactions: user took control of UI
        //

        /// <summary>
        /// Event called on export range settings..
        /// </summary>
        private void reAnalyzeExportStreamSegment()
        {
            // Re-analysis runs only after an analysis has succeeded. The 1-based fields become
            // zero-based indices, e.g. frames 1..10 give 0..9.
            if (_bStreamRateKnown)
            {
                Int32 startAt0 = decimal.ToInt32(this.numericUpDownExpStart.Value) - 1;
                Int32 stopAt0 = decimal.ToInt32(this.numericUpDownExpStop.Value) - 1;
                IVideoBuffer buffer = _mainView.imagePlayerGetInput();
                this.analyseImageStreamFpsForVideoOutput(startAt0, stopAt0);
            }
        }

        /// <summary>
        /// Validatin steps from Export dialog if a conflict (startFrame > stopFrame) is found.
        /// </summary>
        private void numericUpDownExpStart_OnValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Int32 value = decimal.ToInt32(this.numericUpDownExpStart.Value);
            if (value > decimal.ToInt32(this.numericUpDownExpStop.Value))
            {
                // A start beyond the stop snaps to the stop, and cancelling keeps focus in the
                // field.
                this.numericUpDownExpStart.Value = this.numericUpDownExpStop.Value;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Validatin steps from Export dialog if a conflict (stopFrame &lt; startFrame) is found.
        /// </summary>
        private void numericUpDownExpStop_OnValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Int32 value = decimal.ToInt32(this.numericUpDownExpStop.Value);
            if (value < decimal.ToInt32(this.numericUpDownExpStart.Value))
            {
                // A stop before the start snaps to the start, and cancelling keeps focus in the
                // field.
                this.numericUpDownExpStop.Value = this.numericUpDownExpStart.Value;
                e.Cancel = true;
            }
        }

        private void numericUpDownExpStart_ValueChanged(object sender, EventArgs e)
        {
            reAnalyzeExportStreamSegment();
            if (!radioButtonVideo.Checked)
            {
                updateExportFolderLabel(null);                  // video export dialog folder label
            }
        }

        private void numericUpDownExpStop_ValueChanged(object sender, EventArgs e)
        {
            reAnalyzeExportStreamSegment();
            if (!radioButtonVideo.Checked)
            {
                updateExportFolderLabel(null);                  // video export dialog folder label
            }
        }

        /// <summary>
        /// Makes export dialog full opacity.
        /// </summary>
        private void onMouseEnter(object sender, EventArgs e)
        {
            Opacity = 1.0;
        }

        /// <summary>
        /// Makes export dialog half opacity.
        /// </summary>
        private void onMouseLeave(object sender, EventArgs e)
        {
            Opacity = 0.5;
        }

        private void radioButtonImages_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonImages.Checked)
            {
                labelFolder.Text = localize("ExportLabelFolderTag");
                buttonBrowse.Visible = false;
                textBoxTag.Text = _folderTag;
                textBoxTag.Enabled = true;
                comboBoxVideoFormat.Enabled = false;
                radioButtonAviUseTimestamps.Enabled = false;
                radioButtonForceFps.Enabled = false;
                numericUpDownForcedFps.Enabled = false;
                labelAviStreamFps.Enabled = false;
                labelAviLimitWarn.Visible = false;
                labelVideoPlaybackNote.Visible = false;
                updateExportFolderLabel(null);                  // video export dialog folder label
            }
            return;
        }

        private void radioButtonVideo_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonVideo.Checked)
            {   // Video export selected
                labelFolder.Text = localize("ExportLabelVideoFile");
                buttonBrowse.Visible = true;
                // The images folder tag is saved before the text box is reused for the video file
                // name; radioButtonImages_CheckedChanged puts it back.
                this._folderTag = string.Copy(this.textBoxTag.Text);
                // Extract video filename from path
                this.textBoxTag.Text = _nameService.extractFilename(this._tgtVideoFileAndPath);
                this.textBoxTag.Enabled = true;
                this.radioButtonForceFps.Enabled = true;
                this.numericUpDownForcedFps.Enabled = true;
                comboBoxVideoFormat.Enabled = true;
                if (this._bStreamRateKnown)
                {
                    this.radioButtonAviUseTimestamps.Enabled = true;
                    this.labelAviStreamFps.Enabled = true;
                }
                else
                {
                    this.radioButtonAviUseTimestamps.Enabled = false;
                    this.labelAviStreamFps.Enabled = false;
                }
                labelVideoPlaybackNote.Visible = true;
                updateExportFolderLabel(_tgtVideoFileAndPath);  // video export dialog folder label
                // The Avi limit warning is shown only while Avi is selected.
                byte chk = ( getSelectedVideoFormat() == VideoFormat.kUncompressedAvi ) ? (byte) 1 : (byte)0 ;
                this.labelAviLimitWarn.Visible = ( chk != 0 );
                return;
            }
            // Video export deselected
            this.labelVideoPlaybackNote.Visible = false;
            this.textBoxTag.Enabled = true;
        }


        /// <summary>
        /// Video file browsing for changes to video name and target sub-folder (by user interaction).
        /// </summary>
        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            VideoFormat selectedVideoFormat = getSelectedVideoFormat();
            SaveFileDialog fshare = new SaveFileDialog();
            if (selectedVideoFormat == VideoFormat.kVp8VideoInWebM)
            {
                fshare.Title = localize("ExportBrowseFilesTitleWebM");
                fshare.Filter = localize("ExportBrowseFilesWebM") + " (*.webm)|*.webm";
                fshare.DefaultExt = "webm";
            }
            else
            {
                fshare.Title = localize("ExportBrowseFilesTitleAvi");
                fshare.Filter = localize("ExportBrowseFilesAvi") + " (*.avi)|*.avi";
                fshare.DefaultExt = "avi";
            }
            fshare.SupportMultiDottedExtensions = false;
            fshare.AddExtension = true;
            fshare.CheckFileExists = false;
            fshare.CheckPathExists = true;
            // No overwrite prompt here; buttonOk_Click asks when the target file exists.
            fshare.OverwritePrompt = false;

            if (this._tgtVideoFileInitialPath != null)
            {
                fshare.InitialDirectory = _tgtVideoFileInitialPath;
                this.updateExportFolderLabel(this._tgtVideoFileInitialPath);
            }
            // Only a file name is given here; the folder comes from InitialDirectory.
            fshare.FileName = _nameService.extractFilename(_tgtVideoFileAndPath);        // only a empty/filename, not a path
            fshare.RestoreDirectory = true;

            if (fshare.ShowDialog() == DialogResult.OK)
            {
                string filename = fshare.FileName;
                // DefaultExt has no dot, and checkAndAppendVideoFileExtension expects one, e.g.
                // ".webm".
                var rqst = "." + fshare.DefaultExt;
                var checked1 = this.checkAndAppendVideoFileExtension(filename, rqst);
                this._tgtVideoFileAndPath = checked1;
                this.textBoxTag.Text = this._nameService.extractFilename(checked1);
                this.textBoxTag.Invalidate();
                this.textBoxTag.Update();
                // The folder is the full path with the file name text removed, e.g. "C:\v\a.avi"
                // without "a.avi" gives "C:\v\".
                var bchg = checked1.Replace(this.textBoxTag.Text, "");
                this._tgtVideoFileInitialPath = FileAndFolderNameService.withDirSeparator(bchg);
                updateExportFolderLabel(this._tgtVideoFileAndPath);
            }

            return;
        }

        /// <summary>
        /// Interacts with user typed user text folder, generating and setting x2 (tgtAv and Label).
        /// </summary>
        private void textBoxTag_KeyUp(Object sender, KeyEventArgs e)
        {
            if (!radioButtonVideo.Checked)
            {   // Images export selected
                updateExportFolderLabel(null);      // video export dialog folder label
                return;
            }

            // Video export selected
            string movieNameCurr = this.textBoxTag.Text;
            if (movieNameCurr != null)
            {
                movieNameCurr = movieNameCurr.Trim();
                if ( !string.IsNullOrWhiteSpace(movieNameCurr) )
                {
                    bool bgeneric = false;
                    string relative = System.IO.Path.GetDirectoryName( movieNameCurr );        // Absolute of relative, part of text in field box
                    string path_relative = FileAndFolderNameService.buildPathByRelativePath(
                            _tgtVideoFileInitialPath, relative, ref bgeneric);
                    string video_path_actual = string.Empty;
                    try
                    {
                        // Used only to check that the typed path can be resolved; while the text
                        // is invalid, the label and remembered paths are left as they are.
                        video_path_actual = System.IO.Path.GetFullPath(path_relative);
                    }
                    catch (Exception)
                    {
                        // Do not do anything...
                        return;
                    }
                    string folderCurr = FileAndFolderNameService.withDirSeparator(path_relative);
                    this.labelExpFolderValue.Text = folderCurr;
                    if ( ! bgeneric )
                    {   // Overwrite core video path and name initial default only if relative path was not detected
                        this._tgtVideoFileInitialPath = folderCurr;
                        this._tgtVideoFileAndPath = folderCurr + System.IO.Path.GetFileName(movieNameCurr);
                    }
                }
            }
        }

        /// <summary>
        /// Check of path changes (after capture) and filename without extension changes too.
        /// </summary>
        /// <param name="path">Export video path.</param>
        /// <param name="recSettings">Used save dir + image extension.</param>
        private String generateVideoFileName(String path, VideoRecSettings recSettings, VideoFormat videoFormat)
        {
            String fullpath = FileAndFolderNameService.withDirSeparator(path);
            DateTime timestamp = DateTime.Now;
            string stamp = timestamp.ToString( recSettings.getImgTimestampFormat() );
            String suffix = Module1.GetVideoFileExtension(videoFormat);
            // For example "capture-export-" + stamp + ".webm", with the stamp in the configured
            // image timestamp format.
            String videoFileName = "capture-export-" + stamp + suffix;
            return (fullpath + videoFileName);
        }

        private bool isCheckAndCreateVideoFolder(string path)
        {
            // Only a name that has a folder part is checked. A missing folder is created only with
            // the user's consent, and false aborts the export.
            string potentialFolder = FileAndFolderNameService.withDirSeparator( System.IO.Path.GetDirectoryName(path) );
            if ( ( potentialFolder != null ) && ! string.IsNullOrWhiteSpace(potentialFolder) )
            {    // No further commands if filename does not have path at all, or root only!!
                if (!System.IO.Directory.Exists(potentialFolder))
                {
                    if ( _messages.showCreateMissingFolderQuestion(this, potentialFolder) == DialogResult.Yes)
                    {
                        // Folder required for video exported videos when it does not exist, if user agrees:
                        try
                        {
                            System.IO.Directory.CreateDirectory(potentialFolder);
                        }
                        catch (Exception eDir)
                        {
                            _messages.showInvalidVideoNameError(this, eDir);
                            return false;
                        }
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            return true;
        }

        private void updateExportFolderLabel(string aviPathNameOrNull)
        {
            // Skipped during construction, when controls and settings are not all set yet.
            if (_bFormInitialized)
            {   // Updates the folder label for video folder changes and export range values

                if (aviPathNameOrNull != null)
                {   // Direct update from the video path and filename
                    string aviFolder = System.IO.Path.GetDirectoryName(aviPathNameOrNull);
                    this.labelExpFolderValue.Text = FileAndFolderNameService.withDirSeparator(aviFolder);
                    return;
                }
                else
                {
                    IVideoBuffer buffer = this._mainView.imagePlayerGetInput();
                    if (buffer != null)
                    {
                        VideoRecSettings settings = Configuration.getMainConfiguration().getVideoRecSettings();
                        DateTime utcPosixStart = default(DateTime);
                        string placeHolderTimestamp = localize("ExportPlaceholderTimeNow");
                        // The 1-based start field is converted to a zero-based frame index.
                        buffer.getTimeStamp(decimal.ToInt32(this.numericUpDownExpStart.Value) - 1, ref utcPosixStart);
                        string videoLabelized = textBoxTag.Text;
                        string folderTagUser = settings.getDirTag();
                        string hasFilenameTyped;
                        if ( videoLabelized != null )
                        {
                            hasFilenameTyped = videoLabelized.Trim();
                        }
                        else
                        {
                            hasFilenameTyped = "";
                        }

                        // (1) Temporarily use the typed folder tag to resolve the export folder
                        settings.setDirTag(hasFilenameTyped);

                        // (2) Resolve the directory name from the naming policy
                        try
                        {
                            this._nameService.configureNamingPolicy(settings);

                            // (3) Overwrite directory label on successful resolution
                            string claim = _nameService.getSaveDirectoryName(utcPosixStart);
                            this.labelExpFolderValue.Text = claim;
                        }
                        finally
                        {
                            settings.setDirTag(folderTagUser);
                        }

                    }
                }
            } return;
        }

        private Form topMostFormHandle()
        {
            Form hh = new Form();
            hh.TopMost = WIN32_TOP;
            return hh;
        }

        /// <summary>
        /// Export thread started by buttonOk_Click: builds the export parameters from the dialog's choices, runs the
        /// exporter and passes the pause and abort requests of the progress window on to it.
        /// args: [0] ExportProgress, [1] bool video, [2] video file or images folder tag, [3] forced fps or null,
        /// [4] shortest frame interval ms, [5] average frame display ticks, [6] VideoRecSettings, [7] VideoFormat or null,
        /// [8] average fps without gaps.
        /// </summary>
        private void exportThread(object threadArgs)
        {
            object[] args = (object[])threadArgs;
            _progressWin = (ExportProgress)args[0];
            // The thread starts before ShowDialog, so it waits for the window; until then updates
            // would be dropped by isProgressWindowOpen.
            while (!_progressWin.Visible)
            {   // The progress window takes the updates once it is shown
                System.Threading.Thread.Sleep(10);
            }
            string videoFileOrTag = (string)args[2];
            VideoRecSettings settings = (VideoRecSettings)args[6];
            System.Enum videoFormat = (System.Enum)args[7];

            VideoExporterParams exportParams = new VideoExporterParams(getMessageBundle());
            // The 1-based dialog frame numbers are passed as zero-based indices.
            exportParams.setFrameIndexRange(_frameStart - 1, _frameStop - 1);
            exportParams.setSettingsLog(_buffer.cloneCurrentSettingsLogOrNull());
            exportParams.setGridDrawStyles(GridDrawItemsCache.getDrawStyles());
            // A null slot passes through as a null ValueType, meaning no forced rate.
            exportParams.setAviForcedFps((ValueType)args[3]);
            if (useAviVideo(videoFormat))
            {
                exportParams.setAviFilename(videoFileOrTag);
                exportParams.setAviMinFrameDurationMilliSec((ValueType)args[4]);
            }
            else if (useWebMVideo(videoFormat))
            {
                // The naming policy gives the chosen file: its folder, no sub-folder, no tags, the name as a literal time format
                settings.setMediaFormat(Module1.GetVideoContainerName(VideoFormat.kVp8VideoInWebM));
                settings.setBasePath(getCurrentDestFolder(null, videoFileOrTag));
                settings.setCreateSubDirs(false);
                settings.setIncludeTagInFilenames(false);
                settings.setIncludeUserIdInFilenames(false);
                // Each character is escaped with a backslash, so formatting a DateTime with this
                // pattern returns the chosen name literally: "clip" becomes "\c\l\i\p".
                settings.setImgTimestampFormat(System.Text.RegularExpressions.Regex.Replace(
                        System.IO.Path.GetFileNameWithoutExtension(videoFileOrTag), ".", "\\$0"));
            }
            else
            {
                // For image export the text is a folder tag; WebM is swapped for the default media
                // format since images are not written as WebM.
                settings.setDirTag(videoFileOrTag);
                if (Module1.IsVideoFormatMatch(settings.getMediaFormat(), VideoFormat.kVp8VideoInWebM))
                {
                    settings.setMediaFormat(VideoRecSettings.DEFAULT_MEDIA_FORMAT);
                }
            }
            exportParams.setVideoRecSettings(settings);

            // Statistics start fresh for each export.
            _exportStats = new FrameStats();
            string startError = _exportThread.startExport(_buffer, exportParams, this);
            // A non-null result means the export never started; it is reported the same way as
            // exporter errors, which closes the progress window.
            if (startError != null)
            {
                videoExporterError(localize("MainErrorTitleVideoExport"), startError);
                return;
            }

            bool bPaused = false;
            // Polls every 50 ms. An abort request wins over pause and is repeated until the
            // exporter stops; pause or resume is sent only when the requested state changes.
            while (_exportThread.isExportInProgressLockless())
            {
                if (_bAbortExport)
                {
                    _exportThread.abortExport();
                }
                else if (_bExportPaused != bPaused)
                {
                    bPaused = _bExportPaused;
                    if (bPaused)
                        _exportThread.pauseExport();
                    else
                        _exportThread.resumeExport();
                }
                System.Threading.Thread.Sleep(50);
            }
        }

        // The exporter calls these from its thread; the progress window may have been closed by the user
        private bool isProgressWindowOpen()
        {
            return _progressWin.Visible;
        }

        // VideoExporterThread callback comms
        public virtual void videoExporterProgressUpdate(int frameIdx, int numOfFramesSaved, int totalNumberOfFrames, string imageName)
        {
            _exportStats.incrementByFrame();
            if (isProgressWindowOpen())
            {
                // The zero-based frame index is shown 1-based.
                _progressWin.updateProgress(frameIdx + 1, numOfFramesSaved, totalNumberOfFrames, imageName,
                                            _exportStats.getStatsAsFormattedString(getMessageBundle()));
            }
        }

        public virtual void videoExporterExportEnds(int totalNumberFramesSaved) 
        {
            // The video was taken at its first frame's time, if known
            DateTime firstFrameTime = default(DateTime);
            ValueType videoTakenTime = null;
            // The taken time stays null when the first exported frame has no timestamp.
            if (_buffer.getTimeStamp(_frameStart - 1, ref firstFrameTime))
            {
                videoTakenTime = firstFrameTime;
            }
            if (isProgressWindowOpen())
            {
                _progressWin.beginCloudUploadIfEnabled(videoTakenTime);
            }
        }

        public virtual void videoExporterError(String title, String reason) 
        {
            // Runs on the exporter thread; the box is shown before the progress window is asked to
            // close.
            MessageBox.Show(reason, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            if (isProgressWindowOpen())
            {
                _progressWin.threadSafeClose();
            }
        }

        private void comboBoxVideoFormat_SelectedIndexChanged(Object sender, EventArgs e)
        {
            if (_bFormInitialized)
            {
                VideoFormat format = getSelectedVideoFormat();
                // Any other format leaves the warning label as it was.
                if ( format == VideoFormat.kUncompressedAvi )
                {
                    this.labelAviLimitWarn.Visible = true;
                }
                else if ( format == VideoFormat.kVp8VideoInWebM )
                {
                    this.labelAviLimitWarn.Visible = false;
                }

                String newExtension = Module1.GetVideoFileExtension(getSelectedVideoFormat());
                // The remembered target keeps its folder and name and takes the new format's
                // extension.
                String updatedFullQualif = FileAndFolderNameService.changeFileExt(
                        _tgtVideoFileAndPath, newExtension
                    );
                _tgtVideoFileAndPath = updatedFullQualif;
                this.textBoxTag.Text = _nameService.extractFilename( updatedFullQualif );
            }
        }

        private VideoFormat getSelectedVideoFormat()
        {
            // The selection is recognized by its display text; an unknown item throws.
            String fetch_format = comboBoxVideoFormat.SelectedItem.ToString();
            if ( _webmVideoItem.Equals(fetch_format) )
            {
                return VideoFormat.kVp8VideoInWebM;
            }
            else if ( _aviVideoItem.Equals(fetch_format) )
            {
                return VideoFormat.kUncompressedAvi;
            }
            else
            {
                throw new Exception(localize("ExportErrorUnknownFormat", fetch_format) );
            }
        }

        private bool useAviVideo(System.Enum format)
        {
            byte rslt;
            // A null format (image export) never matches, so both checks return false.
            if ( (format != null) && ( format.Equals(VideoFormat.kUncompressedAvi) ) )
            {
                rslt = 1;
            }
            else
            {
                rslt = 0;
            }
            return ( rslt != 0 );
        }

        private bool useWebMVideo(System.Enum format)
        {
            byte rslt;
            if ( (format != null) && ( format.Equals(VideoFormat.kVp8VideoInWebM) ) )
            {
                rslt = 1;
            }
            else
            {
                rslt = 0;
            }
            return ( rslt != 0 );
        }

        /// <summary>
        /// A GUI localization string
        /// </summary>
        /// <param name="messageKey">Multiple locale key string literal, ie.."labelTestKey"</param>
        /// <param name="param">A formal parameter for substition in multiple languages</param>
        private string localize(string messageKey, object param)
        {
            // param must not be null; its text fills the {0} slot of the localized pattern.
            return string.Format(
                    _messages.getLocalizedString(messageKey), param.ToString()
                );
        }

        private string localize(string messageKey)
        {
            return _messages.getLocalizedString(messageKey);
        }
    }
}
