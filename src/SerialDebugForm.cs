/*
 * Simulates three serial input pins (RI, DSR, CTS) with check boxes, so trigger handling can be
 * exercised without hardware. Each box's level is stored in a bool and fed through the matching
 * SerialPinTriggerState, which produces a signal under that pin's policy. That signal is passed on
 * as a bool to the ISerialPortEvents handler. connectToPins must be called before any box is
 * toggled, because the handlers use the pin objects directly; it also aligns those objects with
 * the current box levels.
 */
using System;
using System.Windows.Forms;

namespace IXVAVIO
{
    public partial class SerialDebugForm : Form
    {
        protected SerialPinTriggerState _pinRi = null;
        protected SerialPinTriggerState _pinDsr = null;
        protected SerialPinTriggerState _pinCts = null;

        private ISerialPortEvents _eventHandler;

        private bool _bRingIndicatorState;
        private bool _bDsrState;
        private bool _bCtsState;

        public SerialDebugForm(ISerialPortEvents eventHandler)
        {
            // If InitializeComponent throws, the finally block disposes the half-built form before
            // the exception propagates.
            bool initSuccess = false;

            try
            {
                InitializeComponent();
                _bRingIndicatorState = false;
                _bDsrState = false;
                _bCtsState = false;
                _eventHandler = eventHandler;

                initSuccess = true;
            }
            finally
            {
                if (!initSuccess)
                {
                    Dispose();
                }
            }
        }

        //
        // Public
        //
        public void connectToPins(SerialPinTriggerState pinRi,
                                SerialPinTriggerState pinDsr,
                                SerialPinTriggerState pinCts)
        {
            _pinRi = pinRi;
            _pinDsr = pinDsr;
            _pinCts = pinCts;

            // Pushing the remembered box levels into the pin objects makes the next toggle
            // register as a real change, instead of being compared with the pin's default low
            // state.
            pinRi.syncToActualPinState(_bRingIndicatorState
                ? SerialPinTriggerState.PIN_HIGH : SerialPinTriggerState.PIN_LOW);

            _pinDsr.syncToActualPinState(
                _bDsrState
                ? SerialPinTriggerState.PIN_HIGH : SerialPinTriggerState.PIN_LOW);

            _pinCts.syncToActualPinState(
                _bCtsState
                ? SerialPinTriggerState.PIN_HIGH : SerialPinTriggerState.PIN_LOW);

        }

        // Port is enabled and ring indiction is enabled      
        public void syncBoxesEnableDisableToSerialPortSettingState(SerialPortSettings settings)
        {
            bool bPortIsOn = settings.isComPortEnabled();
            // Each box is enabled only when both the port itself and that pin are enabled in the
            // settings.
            bool bRiSetOn = bPortIsOn && settings.isRingIndicatorEnabled();
            bool bDsrSetOn = bPortIsOn && settings.isDsrPinEnabled();
            bool bCtsSetOn = bPortIsOn && settings.isCtsPinEnabled();

            checkBoxRiRamTrigger.Enabled    = bRiSetOn;
            checkBoxDsrStartStop.Enabled    = bDsrSetOn;
            checkBoxCstRecOnOff.Enabled     = bCtsSetOn;
        }

        public bool isRingIndicatorPinInActiveState()
        {
            return _bRingIndicatorState;
        }

        public bool isDsrPinInActiveState()
        {
            return _bDsrState;
        }

        public bool isCtsPinInActiveState()
        {
            return _bCtsState;
        }

        private void checkBoxRiRamTrigger_CheckedChanged(object sender, EventArgs e)
        {
            // Checked maps to PIN_HIGH and unchecked to PIN_LOW; the bool kept below is what
            // isRingIndicatorPinInActiveState reports.
            int pinState
                = checkBoxRiRamTrigger.Checked
                ? SerialPinTriggerState.PIN_HIGH : SerialPinTriggerState.PIN_LOW;

            _bRingIndicatorState = pinState == SerialPinTriggerState.PIN_HIGH;

            SerialPinTriggerState.Signal signal
                = _pinRi.updateAndGenerateTrigger(pinState);

            // signalToBool gives true only for kSignalOn, so kSignalOff and kNoAction both reach
            // the handler as false. For example, under a rising-edge policy, unticking returns
            // kNoAction, yet the handler is still called with false.
            bool bSignalIsOn = SerialPinTriggerState.signalToBool(signal);
            _eventHandler.serialPortRingIndicatorEventTriggered(bSignalIsOn);
        }

        private void checkBoxDsrStartStop_CheckedChanged(object sender, EventArgs e)
        {
            int pinState
                = checkBoxDsrStartStop.Checked
                ? SerialPinTriggerState.PIN_HIGH : SerialPinTriggerState.PIN_LOW;

            _bDsrState = pinState == SerialPinTriggerState.PIN_HIGH;

            SerialPinTriggerState.Signal signal
                = _pinDsr.updateAndGenerateTrigger(pinState);

            // Same mapping as the RI box, and the handler is called on every change, whatever
            // signal results.
            bool bSignalIsOn = SerialPinTriggerState.signalToBool(signal);
            _eventHandler.serialPortDsrEventTriggered(bSignalIsOn);
        }

        private void checkBoxCstRecOnOff_CheckedChanged(object sender, EventArgs e)
        {
            int pinState
                = checkBoxCstRecOnOff.Checked
                ? SerialPinTriggerState.PIN_HIGH : SerialPinTriggerState.PIN_LOW;

            _bCtsState = pinState == SerialPinTriggerState.PIN_HIGH;

            SerialPinTriggerState.Signal signal
                = _pinCts.updateAndGenerateTrigger(pinState);

            bool bSignalIsOn = SerialPinTriggerState.signalToBool(signal);
            _eventHandler.serialPortCtsEventTriggered(bSignalIsOn);
        }
    } //class
} //ns
