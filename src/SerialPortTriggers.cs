namespace IXVAVIO
{
    // Trigger policies of the monitored COM -port pins: RI (RAM record trigger), DSR (camera start/stop)
    // and CTS (record on/off)
    public class SerialPortTriggers
    {
        private SerialEventTriggerPolicy _ringIndicatorPinTrigger;
        private SerialEventTriggerPolicy _dsrPinTrigger;
        private SerialEventTriggerPolicy _ctsPinTrigger;

        // All triggers disabled
        public SerialPortTriggers()
            : this(SerialEventTriggerPolicy.kDisabled, SerialEventTriggerPolicy.kDisabled, SerialEventTriggerPolicy.kDisabled)
        {
        }

        /// <summary>
        /// The order is RI, DSR, CTS. SerialPortSettings.disableAllRecordingRelatedTriggers relies
        /// on it to keep only the DSR policy.
        /// </summary>
        public SerialPortTriggers(SerialEventTriggerPolicy ringIndicatorPinTrigger,
                                  SerialEventTriggerPolicy dsrPinTrigger,
                                  SerialEventTriggerPolicy ctsPinTrigger)
        {
            _ringIndicatorPinTrigger = ringIndicatorPinTrigger;
            _dsrPinTrigger = dsrPinTrigger;
            _ctsPinTrigger = ctsPinTrigger;
        }

        public SerialEventTriggerPolicy getRingIndicatorPinTrigger()
        {
            return _ringIndicatorPinTrigger;
        }

        public SerialEventTriggerPolicy getDsrPinTrigger()
        {
            return _dsrPinTrigger;
        }

        public SerialEventTriggerPolicy getCtsPinTrigger()
        {
            return _ctsPinTrigger;
        }
    }
}
