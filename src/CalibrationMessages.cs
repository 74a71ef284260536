using System;

namespace IXVAVIO
{
    /// <summary>
    /// Dialog text for camera calibration (Kamerakalibrierung).
    /// </summary>
    public class CalibrationMessages : UiMessages
    {
        /// <summary>
        /// Creates the calibration dialog texts with an external message source.
        /// </summary>
        public CalibrationMessages(MessageBundle pBundle)
            : base (pBundle)
        {
        }

        // =====================================================================
        // Calibration Messages
        // =====================================================================

        /// <summary>
        /// Info text: no base path is set for the calibration log.
        /// </summary>
        public string getDefaultLogPathNotSetInfoText()
        {
            // The text is looked up each time this is called, so it always reflects the bundle's
            // current content for this key.
            return getLocalizedString("CalibrationInfoNoPathSet");
        }

        /// <summary>
        /// Yes/No question: overwrite the previous calibration log?
        /// </summary>
        public System.Windows.Forms.DialogResult showOverwritePreviousFileQuestion(System.Windows.Forms.IWin32Window pParent)
        {
            // The caller receives the DialogResult and decides from it whether the previous log is
            // overwritten.
            return showQuestion(pParent, new CaptionKey("CalibrationTitleQuestionOverwrite"), new MessageKey("CalibrationQuestionOverwritePreviousLog"), System.Windows.Forms.MessageBoxButtons.YesNo);
        }

        /// <summary>
        /// Error: saving the calibration log failed with the given exception.
        /// </summary>
        public void showCalibrationLogSaveFailsError(System.Windows.Forms.IWin32Window pParent, Exception ex)
        {
            // The exception is passed to showError together with the message key. All three errors
            // here share the CalibrationErrorTitle caption.
            showError(pParent, new CaptionKey("CalibrationErrorTitle"), new MessageKey("CalibrationErrorSaveException"), ex);
        }

        /// <summary>
        /// Error: the calibration log path is not defined.
        /// </summary>
        public void showCalibrationLogPathUndefinedError(System.Windows.Forms.IWin32Window pParent)
        {
            showError(pParent, new CaptionKey("CalibrationErrorTitle"), new MessageKey("CalibrationErrorLogPathMissing"));
        }

        /// <summary>
        /// Error: no guidelines have been defined.
        /// </summary>
        public void showCalibrationGuidelinessNotSetError(System.Windows.Forms.IWin32Window pParent)
        {
            // Keys are matched literally, so the bundle must contain
            // CalibrationErrorNoGuidelinessSet with this exact spelling.
            showError(pParent, new CaptionKey("CalibrationErrorTitle"), new MessageKey("CalibrationErrorNoGuidelinessSet"));
        }
    }
}
