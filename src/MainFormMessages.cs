/*
 * Holds the dialogs and status-bar and tool-tip texts of the main window, built on the UiMessages
 * base class it extends. Each show method pairs a caption key with a message key, or with text it
 * formats itself. It passes these, the parent window and any format argument to the base class's
 * showError, showInfo, showExclamation, showWarning, showQuestion or showMessage. Question methods
 * return the DialogResult to the caller. Most text getters return strings cached by
 * updateInternallyCachedStrings, which the constructor runs before any getter can be called. A few
 * getters look their format string up on every call instead.
 */
using System.Windows.Forms;

namespace IXVAVIO
{
    public class MainFormMessages : UiMessages
    {
        /// <summary>
        /// Localized strings read once through getLocalizedString. Several of them are format
        /// strings whose placeholders the getStatusBar methods fill. They keep their values until
        /// updateInternallyCachedStrings runs again.
        /// </summary>
        private string _cachedDestinationRAM;
        private string _cachedDestinationDisc;
        private string _cachedStatusBarRecordingTo;
        private string _cachedStatusBarRecordingToDisk;
        private string _cachedStatusBarRecordingStopped;
        private string _cachedStatusBarPosition;
        private string _cachedStatusBarBit;
        /// <summary>
        /// The format string takes two placeholders: frames saved so far and frames in total.
        /// </summary>
        private string _cachedSavingWithNumOfFrames;
        /// <summary>
        /// The four tool-tip texts for the record and analyze buttons, each in an on and an off
        /// state, are returned as cached with no formatting.
        /// </summary>
        private string _cachedRecToolTipOff;
        private string _cachedRecToolTipOn;
        private string _cachedAnalyzeToolTipOff;
        private string _cachedAnalyzeToolTipOn;

        public MainFormMessages(MessageBundle pBundle) 
            : base(pBundle)
        {
            // Filled here so that no getter returns an unset field.
            this.updateInternallyCachedStrings();
        }

        #region ERRORS
        /// <summary>
        /// This overload shows the given text itself as the message, under the serial-port caption.
        /// </summary>
        public void showSerialPortError(IWin32Window pParent, string msg)
        {
            showError(pParent, new CaptionKey("MainErrorTitleSerialPort"), msg);
        }

        /// <summary>
        /// This overload hands the exception to the base class instead of a message key, under the
        /// same caption as the string overload.
        /// </summary>
        public void showSerialPortError(IWin32Window pParent, System.Exception ex)
        {
            showError(pParent, new CaptionKey("MainErrorTitleSerialPort"), ex);
        }

        public void showImageOpenError(IWin32Window pParent)
        {
            showError(pParent,
                    new CaptionKey("MainErrorTitleImageOpen"),
                    new MessageKey("MainErrorImageOpen"));        
        }

        public void showRecordingErrorWithException(IWin32Window pParent, System.Exception ex)
        {
            showError(pParent,
                new CaptionKey("MainErrorTitleRecording"),
                new MessageKey("MainErrorRecordingEx"), ex);
        }

        public void showRamBufferInUseMessage(IWin32Window pParent)
        {
            showInfo(pParent,
                new CaptionKey("MainInfoTitleRamBufInUse"),
                new MessageKey("MainInfoRamBufInUse"));
        }

        public void showOpenCameraFirstWarning(IWin32Window pParent)
        {
            showExclamation(pParent,
                new CaptionKey("MainWarnTitleCameraNotOpen"),
                new MessageKey("MainWarnCameraNotOpen"));
        }

        public void showCameraOpenError(IWin32Window pParent)
        {
            showError(pParent,
                new CaptionKey("MainErrorTitleCameraOpen"),
                new MessageKey("MainErrorCameraOpen"));
        }

        /// <summary>
        /// The camera index is passed as a format argument for the message text; the close variant
        /// further down does the same.
        /// </summary>
        public void showCameraOpenErrorByIndex(IWin32Window pParent, int index)
        {
            showError(pParent,
                new CaptionKey("MainErrorTitleCameraOpenIdx"),
                new MessageKey("MainErrorCameraOpenIdx"), index);
        }

        public void showCloseCameraBeforeOpenWarning(IWin32Window pParent)
        {
            showExclamation(pParent,
                new CaptionKey("MainWarnTitleCloseCameraBeforeOpen"),
                new MessageKey("MainWarnCloseCameraBeforeOpen"));
        }

        public void showCameraOpenErrorWithNote(IWin32Window pParent)
        {
            showError(pParent,
                new CaptionKey("MainErrorTitleCameraOpenWithNote"),
                new MessageKey("MainErrorCameraOpenWithNote"));
        }

        public void showCameraCloseError(IWin32Window pParent)
        {
            showError(pParent,
                new CaptionKey("MainErrorTitleCloseCamera"),
                new MessageKey("MainErrorCloseCamera"));
        }

        public void showCameraCloseErrorByIndex(IWin32Window pParent, int index)
        {
            showError(pParent,
                new CaptionKey("MainErrorTitleCloseCameraIdx"),
                new MessageKey("MainErrorCloseCameraIdx"), index);
        }

        public void showFileSaveSuccessInfo(IWin32Window pParent, string filename)
        {
            showInfo(pParent,
                new CaptionKey("MainInfoTitleFileSaveSuccess"),
                new MessageKey("MainInfoFileSaveSuccess"), filename);
            
        }

        public void showFileSaveError(IWin32Window pParent, string filename)
        {
            showError(pParent,
                new CaptionKey("MainErrorTitleFileSave"),
                new MessageKey("MainErrorFileSave"), filename);
        }

        /// <summary>
        /// These two use ProgTitleCaptionKey and ProgTitleMessageKey instead of CaptionKey and
        /// MessageKey for both caption and text.
        /// </summary>
        public void showIntegrityFailureError(IWin32Window pParent)
        {
            showError(pParent,
                new ProgTitleCaptionKey("MainErrorTitleIntegrityTest"),
                new ProgTitleMessageKey("MainErrorIntegrityTest"));
        }

        public void showNotRegisteredError(IWin32Window pParent)
        {
            showError(pParent,
                new ProgTitleCaptionKey("MainErrorTitleNotRegistered"),
                new ProgTitleMessageKey("MainErrorNotRegistered"));
        }

        public void showVideoRecorderError(IWin32Window pParent, System.Exception cause)
        {
            showError(pParent,
                new CaptionKey("MainErrorTitleVideoRecorder"),
                new MessageKey("MainErrorVideoRecorded"), cause);
        }

        /// <summary>
        /// The message is formatted here rather than through a MessageKey. dstFolder fills {0} and
        /// the exception's Message fills {1}. cause must not be null, because its Message is read.
        /// </summary>
        public void showVideoRecorderSaveToDiskFailsError(IWin32Window pParent, string dstFolder, System.Exception cause)
        {
            string message = string.Format(getLocalizedString("VideoRecorderErrorDiskSave"),
                dstFolder, cause.Message);
            showError(pParent,
                new CaptionKey("MainErrorTitleVideoRecorder"),
                message);
        }

        public void showVideoRecorderSaveFailsOtherError(IWin32Window pParent, System.Exception cause)
        {
            showError(pParent,
                new CaptionKey("MainErrorTitleVideoRecorder"),
                new MessageKey("VideoRecorderErrorOther"), cause);
        }

        public void showImagePlayerSettingsError(IWin32Window pParent)
        {
            showError(pParent,
                new CaptionKey("MainErrorTitleImagePlayer"),
                new MessageKey("MainErrorImagePlayerSettings"));
        }

        public void showImagePlayerPointerError(IWin32Window pParent)
        {
            showError(pParent,
                new CaptionKey("MainErrorTitleImagePlayer"),
                new MessageKey("MainErrorImagePlayerPointer"));
        }

        /// <summary>
        /// Shown with showInfo, not showError, even though the message key carries an error prefix.
        /// The folder is the format argument.
        /// </summary>
        public void showImagePlayerNoImagesInfo(IWin32Window pParent, string folder)
        {
            showInfo(pParent,
                new CaptionKey("MainImagePlayer"),
                new MessageKey("MainErrorImagePlayerNoImages"), folder);
        }

        public void showImagePlayerRamBufferEmptyInfo(IWin32Window pParent)
        {
            showInfo(pParent,
                new CaptionKey("MainImagePlayer"),
                new MessageKey("MainErrorImagePlayerRamEmpty"));
        }

        public void showFirstCameraOpenAttemptFailWarning(IWin32Window pParent)
        {
            showExclamation(pParent,
                new CaptionKey("MainWarnTitleFirstCameraOpenFails"),
                new MessageKey("MainWarnFirstCameraOpenFails"));
        }

        /// <summary>
        /// Shares its caption key with showFirstCameraOpenAttemptFailWarning, so the two differ
        /// only in message text.
        /// </summary>
        public void showLastKnownCameraOpenFailsWarning(IWin32Window pParent)
        {
            showExclamation(pParent,
                new CaptionKey("MainWarnTitleFirstCameraOpenFails"),
                new MessageKey("MainWarnLastKnowCameraOpenFails"));
        }

        /// <summary>
        /// The caption comes from ProgTitleCaptionKey while the message uses a plain MessageKey,
        /// with the error text as its format argument.
        /// </summary>
        public void showRuntimeError(IWin32Window pParent, string errorMessage)
        {
            showError(pParent,
                new ProgTitleCaptionKey("MainErrorTitleRuntimeException"),
                new MessageKey("MainErrorRuntimeException"), errorMessage);
        }

        public void showVideoRecordingStartFailsError(IWin32Window pParent, System.Exception ex)
        {
            showError(pParent,
                new CaptionKey("MainErrorTitleVideoRecorder"),
                new MessageKey("MainErrorRecordingStarFails"), ex);
        }

        public void showVideoExportStartFailsError(IWin32Window pParent, string cause)
        {
            showError(pParent,
                new CaptionKey("MainErrorTitleVideoExport"),
                new MessageKey("MainErrorVideoExport"), cause);
        }

        /// <summary>
        /// Offers Yes, No and Cancel, so callers must handle all three results.
        /// </summary>
        public DialogResult showPrePostTriggerRecordCompleteQuestion(IWin32Window pParent)
        {
            return showQuestion(pParent,
                new CaptionKey("MainQuestionTitlePrePostRecDone"),
                new MessageKey("MainQuestionPrePostRecDone"),
                MessageBoxButtons.YesNoCancel);
        }

        /// <summary>
        /// Offers Retry and Cancel with an error icon and returns the choice, so the caller decides
        /// whether to retry the export. The reason fills the message's placeholder.
        /// </summary>
        public DialogResult showVideoExportingError(IWin32Window pParent, string reason)
        {
            return showMessage(pParent,
                new ProgTitleCaptionKey("ProgramName"),
                new MessageKey("MainErrorVideoExportRunTime"),
                MessageBoxIcon.Error,
                MessageBoxButtons.RetryCancel,
                reason);
        }

        /// <summary>
        /// Builds MessageBoxProps by hand to set the default button along with the buttons and
        /// icon.
        /// </summary>
        public DialogResult showAbortVideoExportQuestion(IWin32Window pParent)
        {
            MessageBoxProps props = new MessageBoxProps();
            props.buttons = MessageBoxButtons.YesNo;
            props.icon = MessageBoxIcon.Question;
            // Button1 of a YesNo box is Yes, so pressing Enter answers yes to aborting the export.
            props.defaultButton = MessageBoxDefaultButton.Button1;

            return showMessage(pParent,
                    new CaptionKey("MainQuestionTitleAbortVideoExport"),
                    new MessageKey("MainQuestionAbortVideoExport"),
                    props);
        }

        /// <summary>
        /// Both texts are formatted here: txtTemperature goes into the caption's {0} and txtWarning
        /// into the message's {0}. Both are then shown with showWarning.
        /// </summary>
        public void showCameraTemperatureWarning(IWin32Window pParent, string txtTemperature, string txtWarning)
        {
            string caption = string.Format(getLocalizedString("MainWarnTitleCameraTemp"),
                txtTemperature);
            string message = string.Format(getLocalizedString("MainWarnCameraTemp"),
                txtWarning);
            showWarning(pParent, caption, message);
        }

        public void showCalibrationPasswordError(IWin32Window pParent)
        {
            showError(pParent,
                new CaptionKey("MainErrorTitleCalibrationPasswd"),
                new MessageKey("MainErrorCalibrationPasswd"));
        }

        public void showCalibrationCompleteInfo(IWin32Window pParent)
        {
            showInfo(pParent,
                new ProgTitleCaptionKey("MainInfoTitleCalibrationComplete"),
                new MessageKey("MainInfoCalibrationComplete"));
        }

        public void showCameraStartButtonStartFailError(IWin32Window pParent)
        {
            showError(pParent,
                new CaptionKey("CaptureErrorTitle"),
                new MessageKey("MainErrorStartButtonStartFails"));
        }

        public void showCameraNotOpenOrNetDownError(IWin32Window pParent)
        {
            showError(pParent,
                new CaptionKey("CaptureErrorTitle"),
                new MessageKey("MainErrorCameraNotOpenOrNetDown"));
        }

        public void showImageAdjustmentNoCameraError(IWin32Window pParent)
        {
            showError(pParent,
                new CaptionKey("MainErrorTitleImageAdjustmentTool"),
                new MessageKey("MainErrorImageAdjustmentNoCamera"));
        }

        public void showImageAdjustmentNotConnectedError(IWin32Window pParent)
        {
            showError(pParent,
                new CaptionKey("MainErrorTitleImageAdjustmentTool"),
                new MessageKey("MainErrorImageAdjustmentNotConnected"));
        }

        public void showImageAdjustmentNoLookUpTableError(IWin32Window pParent)
        {
            showError(pParent,
                new CaptionKey("MainErrorTitleImageAdjustmentTool"),
                new MessageKey("MainErrorImageAdjustmentNoLookUp"));
        }

        public void showImageAdjustmentStartCameraError(IWin32Window pParent)
        {
            showError(pParent,
                new CaptionKey("MainErrorTitleImageAdjustmentTool"),
                new MessageKey("MainErrorImageAdjustmentCameraStart"));
        }

        public void showEmptyRoiRegionError(IWin32Window pParent)
        {
            showError(pParent,
                new CaptionKey("RoiEmptyErrorTitle"),
                new MessageKey("RoiEmptyError"));
        }

        public void showCameraRoiSetupAndStreamingStartsError(IWin32Window pParent)
        {
            showError(pParent,
                new CaptionKey("RoiEmptyErrorTitle"),
                new MessageKey("RoiSetupError"));
        }

        /// <summary>
        /// The file name is passed as the format argument. The no-permission error below shares the
        /// same import caption.
        /// </summary>
        public void showCannotImportMainConfigError(IWin32Window pParent, string fileName)
        {
            showError(pParent,
                new CaptionKey("MainErrorConfigImportTitle"),
                new MessageKey("MainErrorConfigImportWasMain"),
                fileName);
        }

        public void showNoPermissionsToReadFileError(IWin32Window pParent, string fileName)
        {
            showError(pParent,
                new CaptionKey("MainErrorConfigImportTitle"),
                new MessageKey("GenericErrorNoReadPermissions"),
                fileName);
        }
        #endregion

        #region STRINGS

        /// <summary>
        /// Reads every cached string from the bundle again. It must be called whenever the strings
        /// behind getLocalizedString change; until then the cached getters keep returning the old
        /// text.
        /// </summary>
        public void updateInternallyCachedStrings()
        {
            _cachedDestinationRAM = getLocalizedString("VideoRecordDestRAM");
            _cachedDestinationDisc = getLocalizedString("VideoRecordDestDisc");
            _cachedStatusBarRecordingTo = getLocalizedString("StatusBarRecordingTo");
            _cachedStatusBarRecordingToDisk = getLocalizedString("StatusBarRecordingToDisk");
            _cachedStatusBarRecordingStopped = getLocalizedString("StatusBarRecordingStopped");
            _cachedStatusBarPosition = getLocalizedString("StatusBarPosition");
            _cachedStatusBarBit = getLocalizedString("StatusBarBitDepth");
            _cachedSavingWithNumOfFrames = getLocalizedString("StatusBarSavingNoFrames");
            _cachedRecToolTipOff = getLocalizedString("MainToolTipRecordOffState");
            _cachedRecToolTipOn  = getLocalizedString("MainToolTipRecordOnState");
            _cachedAnalyzeToolTipOff = getLocalizedString("MainToolTipAnalyzeOffState");
            _cachedAnalyzeToolTipOn = getLocalizedString("MainToolTipAnalyzeOnState");
        }

        /// <summary>
        /// Returns one of the two destination labels. getStatusBarRecordingToText takes such a
        /// label as its dest argument.
        /// </summary>
        public string getDestinationRAMText()
        {
            return _cachedDestinationRAM;
        }

        public string getDestinationDiscText()
        {
            return _cachedDestinationDisc;
        }

        /// <summary>
        /// Fills {0} with dest and {1} with the frame count already turned into text. For example,
        /// dest "RAM" and 120 frames give the arguments "RAM" and "120". A numeric format specifier
        /// on {1} would therefore have no effect.
        /// </summary>
        public string getStatusBarRecordingToText(string dest, uint framesSaved)
        {
            // Same as the framesSaved parameter; the copy only serves the ToString call below.
            System.UInt32 toPrint = framesSaved;
            return string.Format(_cachedStatusBarRecordingTo, dest, toPrint.ToString());
        }

        public string getStatusBarRecordingToDiskText(string dest, uint framesSaved)
        {
            System.UInt32 toPrint = framesSaved;
            return string.Format(_cachedStatusBarRecordingToDisk, dest, toPrint.ToString());
        }

        /// <summary>
        /// Only the frame count is passed, so the stopped text has a single placeholder {0}.
        /// </summary>
        public string getStatusBarRecordingStopped(uint framesSaved)
        {
            System.UInt32 toPrint = framesSaved;
            return string.Format(_cachedStatusBarRecordingStopped,
                        toPrint.ToString());
        }

        public string getStatusBarPositionText(string position)
        {
            return string.Format(_cachedStatusBarPosition, position);
        }
        /// <summary>
        /// Returned as is with no arguments, unlike the position text above it.
        /// </summary>
        public string getStatusBarBitText()
        {
            return _cachedStatusBarBit;
        }

        /// <summary>
        /// Both numbers are passed unconverted, so the format string's own specifiers apply. For
        /// example, 5 and 20 fill {0} and {1}.
        /// </summary>
        public string getStatusBarSavingWithNumOfFrames(int numOfFrames, int totalNumOfFrames)
        {
            return string.Format(_cachedSavingWithNumOfFrames, numOfFrames, totalNumOfFrames);
        }

        /// <summary>
        /// The character is boxed as a ValueType and fills {0}. The format string is looked up
        /// again on each call rather than cached.
        /// </summary>
        public string getInvalidCharsInFileOrPathError(System.ValueType letter)
        {
            return string.Format(getLocalizedString("ToolTipInvalidCharsInFilename"), letter);
        }

        /// <summary>
        /// Also looked up on every call. progress fills the single placeholder as given, with no
        /// range check here.
        /// </summary>
        public string getUploadingLookUpTableWithProgress(int progress)
        {
            return string.Format(getLocalizedString("CameraUploadingLUTProgress"), progress);
        }

        /// <summary>
        /// gainMin fills {0} and gainMax fills {1}. The string is fetched fresh on each call.
        /// </summary>
        public string getCameraGainWithValidRange(int gainMin, int gainMax)
        {
            return string.Format(getLocalizedString("MainToolTipGainRange"), gainMin, gainMax);
        }

        public string getRecToolTipOff()
        {
            return _cachedRecToolTipOff;
        }

        public string getRecToolTipOn()
        {
            return _cachedRecToolTipOn;
        }

        public string getAnalyzeToolTipOff()
        {
            return _cachedAnalyzeToolTipOff;
        }

        public string getAnalyzeToolTipOn()
        {
            return _cachedAnalyzeToolTipOn;
        }
        #endregion
    }
}
