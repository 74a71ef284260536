/*
 * Builds the camera settings dialog's localized texts and message boxes from a message bundle
 * through the UiMessages helpers.
 */
using System;
using System.Windows.Forms;

namespace IXVAVIO
{
    public class CameraSettingsMessages : UiMessages
    {
        public CameraSettingsMessages(MessageBundle pBundle)
            : base(pBundle)
        {
        }

        // roi and maxRoi are "(x0,y0)-(x1,y1)" texts; unitX and unitY the camera's ROI granularity.
        public string getRoiSetFailsErrorMessage(string roi, int unitX, int unitY, string maxRoi)
        {
            // The localized format gets {0} the ROI text, {1} and {2} the x and y units and {3}
            // the maximal ROI; the success text below takes the same four in the same order.
            return String.Format(getLocalizedString("CameraSettingsErrorRoiSetFails"), roi, unitX, unitY, maxRoi);
        }

        public string getRoiSetSuccessMessage(string roi, int unitX, int unitY, string maxRoi)
        {
            return String.Format(getLocalizedString("CameraSettingsInfoRoiSet"), roi, unitX, unitY, maxRoi);
        }

        public void showCameraShutterError(IWin32Window pParent)
        {
            showError(pParent,
                new CaptionKey("CameraSettingsErrorTitle"),
                new MessageKey("CameraSettingsErrorShutterFails"));
        }

        public DialogResult showConfirmWithoutSettingRoiQuestion(IWin32Window pParent)
        {
            // Yes/No box; the caller decides from the returned DialogResult whether to go on
            // without setting the ROI.
            return showQuestion(pParent,
                new CaptionKey("CameraSettingsQuestionTitleRoiNotSet"),
                new MessageKey("CameraSettingsQuestionRoiNotSet"),
                MessageBoxButtons.YesNo);
        }
    }
}
