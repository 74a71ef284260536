/// <summary>
///ixvavio.binning namespace
/// </summary>
namespace IXVAVIO
{
    public class BinningAdvisoryControl
    {
        // This class is used to control images and warnings shown to the user and consists of flags to turn different notifications on or off
        // I.e. it aids communication of desires to the UI (typically a dialog) managing what gets shown to the user at next possible point

        public enum AdvisoryOptions
        {
            /// <summary>
            /// Values are combined as bits with | and &amp;, so each new option needs its own power
            /// of two; this zero value sets no bit.
            /// </summary>
            kShowDefaultAdvisory = (0),                                     // When there is a choice, what should we show?
            kAlwaysShowHighFpsRequiresBinning = (1),                    // Flag that triggers a pop-up when selecting high-speed capture command
        };


        private double _desiredTargetFps;
        private BinningAdvisoryControl.AdvisoryOptions _advisoryOptions;
        private UIMessageContext _msgContext;

        public BinningAdvisoryControl(BinningAdvisoryControl.AdvisoryOptions advisoryOptions, double desiredTgtFps, UIMessageContext uiMessages)
        {
            this._desiredTargetFps = desiredTgtFps;
            this._advisoryOptions = advisoryOptions;
            this._msgContext = uiMessages;
        }


        public BinningAdvisoryControl(double desiredTgtFps, UIMessageContext uiMessages)
        {
            this._desiredTargetFps = desiredTgtFps;
            this._advisoryOptions = AdvisoryOptions.kShowDefaultAdvisory;
            this._msgContext = uiMessages;
        }


        /// <summary>
        /// Without a rate the target fps starts at 0.0 until withFps sets one.
        /// </summary>
        public BinningAdvisoryControl(UIMessageContext uiMessages)
        {
            this._desiredTargetFps = 0.0;
            this._advisoryOptions = AdvisoryOptions.kShowDefaultAdvisory;
            this._msgContext = uiMessages;
        }


        public BinningAdvisoryControl.AdvisoryOptions getAdvisoryOptions()
        {
            return this._advisoryOptions;
        }

        public double getDesiredTargetFps()
        {
            return this._desiredTargetFps;
        }

        public UIMessageContext getUiMessageContext()
        {
            return this._msgContext;
        }

        /// <summary>
        /// Throws NullReferenceException if this instance was built with a null message context.
        /// </summary>
        public IXVAVIO.MessageBundle getMessageBundle()
        {
            return this._msgContext.getMessageApi().getMessageBundle();
        }

        public System.Windows.Forms.IWin32Window getParentWindow()
        {
            return this._msgContext.getParentWindow();
        }

        /// <summary>
        /// Pass one nonzero bit: testing kShowDefaultAdvisory, which is 0, always gives false here
        /// and true in isAdvisoryOptionNotSelected.
        /// </summary>
        public bool isAdvisoryOptionSelected(BinningAdvisoryControl.AdvisoryOptions singleAdvisoryOptionBit)
        {
            return (this._advisoryOptions & singleAdvisoryOptionBit) != 0;
        }

        public bool isAdvisoryOptionNotSelected(BinningAdvisoryControl.AdvisoryOptions singleAdvisoryOptionBit)
        {
            return (this._advisoryOptions & singleAdvisoryOptionBit) == 0;
        }


        /// <summary>
        /// Adds the bit to the ones already set and never clears any; changes this instance and
        /// returns it for chaining.
        /// </summary>
        public BinningAdvisoryControl withOption(BinningAdvisoryControl.AdvisoryOptions advisoryOption)
        {
            this._advisoryOptions = this._advisoryOptions | advisoryOption;
            return this;
        }

        /// <summary>
        /// Overwrites the target rate and returns this instance for chaining.
        /// </summary>
        public BinningAdvisoryControl withFps(double fps)
        {
            this._desiredTargetFps = fps;
            return this;
        }

        public bool isAlwaysShowHighFpsRequiresBinning()
        {
            return ((this._advisoryOptions & (AdvisoryOptions.kAlwaysShowHighFpsRequiresBinning)) != (AdvisoryOptions)0);
        }

    }
}
