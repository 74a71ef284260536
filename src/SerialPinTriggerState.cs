using System.Linq;
using System.Threading;

namespace IXVAVIO
{
    // Controls pin policies, pin signal state and writes actual pin events to a log window
    // Provides methods to mark current signal state(controls records and ram) and to be
    // used with new record events to mark next record, stop condition(usually DSR)
    // NOTE Requires locks for multithreaded access
    //
    public class SerialPinTriggerState
    {
        // Current pin states
        public static readonly int PIN_LOW = 0;  // 0V
        /// <summary>
        /// Only PIN_LOW is tested directly, so any nonzero reading counts as high, and a negative
        /// reading is ignored by the update and sync methods.
        /// </summary>
        public static readonly int PIN_HIGH = 1; // +5V

        // New signal state meaning to associated instrument
        public enum Signal
        {
            /// <summary>
            /// kNoAction is also the reset state, and the toggle logic treats it like kSignalOff.
            /// </summary>
            kNoAction, kSignalOff, kSignalOn
        }

        // Pin name used in log messages
        private string _pinId;

        // Pin levels and their meaning to tool(IXVAVIO software)
        private SerialEventTriggerPolicy
            _triggerPolicy;

        // Previous "tool's signal state" is required to toggle
        // high->low or low->high signals
        private Signal
            _prevSignalState;

        // This is updated to current pin state too, because current
        // pin state could be different than the state waited by _triggerPolicy
        private int _pinState;

        /// <summary>
        /// The pin is assumed low at start, so if the pin is already high, the first update reports
        /// a rising edge unless syncToActualPinState runs first.
        /// </summary>
        public SerialPinTriggerState(string pinId, SerialEventTriggerPolicy triggerPolicy)
        {
            _pinId = pinId;
            _triggerPolicy = triggerPolicy;
            _prevSignalState = Signal.kNoAction;
            _pinState = PIN_LOW;
        }

        // Default policy is disabled
        public SerialPinTriggerState(string pinId)
        {
            _pinId          = pinId;
            _triggerPolicy  = SerialEventTriggerPolicy.kDisabled;
            _prevSignalState = Signal.kNoAction;
            _pinState       = PIN_LOW;
        }

        // Basic accessors

        public SerialEventTriggerPolicy getTriggerPolicy()
        {
            return _triggerPolicy;
        }

        public void setTriggerPolicy(SerialEventTriggerPolicy policy)
        {
            _triggerPolicy = policy;
        }

        public void disableTrigger()
        {
            _triggerPolicy = SerialEventTriggerPolicy.kDisabled;
        }

        // Sync actual pin state from hardware to method trigger handling too
        // Mark signal state(records and stop) were marked based on actual pin state
        // Makes no sense to sync pin state if _triggerPolicy(kSignalHighIsOn or kSignalLowIsOn) is disabled
        public void syncToActualPinState(int pinCurrentState)
        {
            // A negative reading leaves both the pin state and the signal state untouched.
            if (pinCurrentState >= PIN_LOW)
            {
                // Sync current pin state
                Interlocked.Exchange(ref _pinState, pinCurrentState);

                // kDisabled has no case here, so a disabled pin keeps its previous signal state.
                switch (_triggerPolicy)
                {
                    case SerialEventTriggerPolicy.kSignalHighIsOn:
                        _prevSignalState = (pinCurrentState != PIN_LOW)
                                ? Signal.kSignalOn : Signal.kSignalOff;
                        break;

                    case SerialEventTriggerPolicy.kSignalLowIsOn:
                        _prevSignalState = (pinCurrentState == PIN_LOW)
                                ? Signal.kSignalOn : Signal.kSignalOff;
                        break;

                    // Edge policies start from signal off state
                    case SerialEventTriggerPolicy.kRisingEdge:
                    case SerialEventTriggerPolicy.kRisingEdgeToggles:
                    case SerialEventTriggerPolicy.kFallingEdge:
                    case SerialEventTriggerPolicy.kFallingEdgeToggles:
                        // Resetting to off makes the next toggling edge produce kSignalOn.
                        _prevSignalState = Signal.kSignalOff;
                        break;
                }
            }
        }

        public int getCurrentPinState()
        {
            return _pinState;
        }

        /// <summary>
        /// Any nonzero level counts as high, for example 2.
        /// </summary>
        public bool isPinInHighState()  {
            return (_pinState != PIN_LOW);
        }

        public bool isPinInLowState() {
            return (_pinState == PIN_LOW);
        }

        /// <summary>
        /// The trigger policy is kept; only the tracked states go back to their start values.
        /// </summary>
        public void resetPinStateToDefaults()
        {
            _prevSignalState = Signal.kNoAction;
            _pinState = PIN_LOW;
        }

        public void disableAndResetPinTrigger()
        {
            _triggerPolicy = SerialEventTriggerPolicy.kDisabled;
            _prevSignalState = Signal.kNoAction;
            _pinState = PIN_LOW;
        }

        // Main function that reports new signal state to caller
        // kNoAction result means "no action"
        public Signal updateAndGenerateTrigger(int pinCurrentState, LogWindow logWin)
        {
            // An unchanged or negative reading returns kNoAction before any state is touched, so
            // only real changes are logged and passed to the policy.
            int prevState = _pinState;

            // Post-check
            if (pinCurrentState != prevState && pinCurrentState >= PIN_LOW)
            {
                if (logWin != null)
                {
                    // For example, pinId "DSR", p=0 and c=1 give "DSR: p=0, c=1: Rising edge".
                    string event_name = _pinId + ": p=" + _pinState + ", c=" + pinCurrentState + ": ";
                    event_name += getPinSignalChangeEventName(prevState, pinCurrentState);
                    if (event_name != null)
                    {
                        logWin.logMsg(event_name);
                    }
                }
            }
            else
            {
                return Signal.kNoAction;
            }

            //
            // React to "pin changed" events that met criterial from _triggerPolicy
            // by generating and returning right signal type to caller(caller decides what to do with that then)
            // other events are blocked and "no action" is returned
            //
            switch (_triggerPolicy)
            {
                case SerialEventTriggerPolicy.kSignalHighIsOn:
                    Signal signal = Signal.kNoAction;
                    // The check above guarantees a change, so the kNoAction result here only comes
                    // from one nonzero level moving to another, for example 1 to 2.
                    prevState = _pinState;

                    if ((prevState == PIN_LOW) && (pinCurrentState != PIN_LOW))
                    {
                        signal = Signal.kSignalOn;
                    }
                    else if (prevState != PIN_LOW)
                    {
                        signal = (pinCurrentState == PIN_LOW)
                                ? Signal.kSignalOff : Signal.kNoAction;
                    }
                    // Sync current pin state
                    Interlocked.Exchange(ref _pinState, pinCurrentState);

                    // Remember new state
                    _prevSignalState = signal;
                    return signal;

                case SerialEventTriggerPolicy.kSignalLowIsOn:
                    signal = Signal.kNoAction;
                    prevState = _pinState;

                    // This is the inverse of kSignalHighIsOn: low to high turns the signal off,
                    // and high to low turns it on.
                    if ((prevState == PIN_LOW) && (pinCurrentState != PIN_LOW))
                    {
                        signal = Signal.kSignalOff;
                    }
                    else if (prevState != PIN_LOW)
                    {
                        signal = (pinCurrentState == PIN_LOW)
                                ? Signal.kSignalOn : Signal.kNoAction;
                    }
                    // Sync current pin state
                    Interlocked.Exchange(ref _pinState, pinCurrentState);

                    // Remember new state
                    _prevSignalState = signal;
                    return signal;

                case SerialEventTriggerPolicy.kRisingEdgeToggles:
                case SerialEventTriggerPolicy.kRisingEdge:
                    prevState = _pinState;
                    // Sync current pin state
                    Interlocked.Exchange(ref _pinState, pinCurrentState);

                    // Only a change from 0 to nonzero is an edge. The pin state is still synced on
                    // other changes, so the next edge is measured from the latest level.
                    // kRisingEdge reports kSignalOn on every edge, while the toggle variant
                    // alternates On, Off, On.
                    if ((prevState == PIN_LOW) && (pinCurrentState != PIN_LOW))
                    {
                        // Take transition trigger pulse, pin changes from 0V to 5V
                        Signal signal2 = _triggerPolicy == SerialEventTriggerPolicy.kRisingEdgeToggles
                                ? generateRisingFallingEdgeSignal(_prevSignalState) : Signal.kSignalOn;

                        // Remember new state
                        _prevSignalState = signal2;
                        return signal2;
                    }
                    else
                    {
                        return Signal.kNoAction;
                    }

                case SerialEventTriggerPolicy.kFallingEdgeToggles:
                case SerialEventTriggerPolicy.kFallingEdge:
                    prevState = _pinState;
                    // Sync current pin state
                    Interlocked.Exchange(ref _pinState, pinCurrentState);

                    // A change from nonzero to 0 is the edge here, and the non-toggle variant
                    // still reports kSignalOn.
                    if ((prevState != PIN_LOW) && (pinCurrentState == PIN_LOW))
                    {
                        // Take transition trigger pulse, pin changes from 5V to 0V
                        Signal signal3 = (_triggerPolicy == SerialEventTriggerPolicy.kFallingEdgeToggles)
                                ? generateRisingFallingEdgeSignal(_prevSignalState) : Signal.kSignalOn;

                        // Remember new state
                        _prevSignalState = signal3;
                        return signal3;
                    }
                    else
                    {
                        return Signal.kNoAction;
                    }

                //Nothing
                case SerialEventTriggerPolicy.kDisabled:
                // The pin level is tracked even while disabled, so a policy enabled later compares
                // against the real level.
                default:
                    // Sync current pin state
                    Interlocked.Exchange(ref _pinState, pinCurrentState);

                    // Remember new state
                    _prevSignalState = Signal.kNoAction;
                    return Signal.kNoAction;
            }
        }

        // No log
        public Signal updateAndGenerateTrigger(int pinCurrentState)
        {
            return updateAndGenerateTrigger(pinCurrentState, null);
        }

        public static bool signalToBool(Signal signal)
        {
            // kNoAction maps to false just like kSignalOff, so callers must filter kNoAction first
            // if they need to tell the two apart.
            bool stopOrStart = (signal == Signal.kSignalOn);
            return stopOrStart;
        }

        //
        // Internal
        //
        Signal generateRisingFallingEdgeSignal(Signal prevSignalState)
        {
            // kNoAction counts as off, so the first edge after a reset or sync always starts with
            // kSignalOn.
            switch (prevSignalState)
            {
                case Signal.kNoAction:
                case Signal.kSignalOff:
                    return Signal.kSignalOn;

                case Signal.kSignalOn:
                    return Signal.kSignalOff;
            }
            return Signal.kNoAction;
        }

        private void log(string msg, LogWindow logWin)
        {
            if (msg != null && logWin != null)
            {
                logWin.logMsg(msg);
            }
        }

        // new=old, no edge change
        private string getPinSignalChangeEventName(int pinPrevState, int pinCurrState)
        {
            if (pinPrevState == PIN_LOW)
            {
                if (pinCurrState == PIN_LOW)
                {
                    return "Low state";
                }
                else
                {
                    return "Rising edge";
                }
            }
            else if (pinCurrState == PIN_LOW)
            {
                return "Falling edge";
            }
            else
            {
                // This is also returned for a change between two nonzero levels, for example 1 to
                // 2.
                return "High state";
            }
        }
    }  // class
}  // namespace
