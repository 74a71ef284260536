using System;
using System.Collections.Generic;

namespace IXVAVIO
{
    // Combo box item of a pin trigger policy; its text is the localized string "SerialTrigger" + policy name
    public class SerialEventTriggerPolicyOption
    {
        private SerialEventTriggerPolicy _policy;
        private string _text;

        public SerialEventTriggerPolicyOption(SerialEventTriggerPolicy policy, string text)
        {
            _policy = policy;
            _text = text;
        }

        // One option for each policy
        public static Dictionary<SerialEventTriggerPolicy, SerialEventTriggerPolicyOption> getOptionsMap(MessageBundle messages)
        {
            Dictionary<SerialEventTriggerPolicy, SerialEventTriggerPolicyOption> map =
                        new Dictionary<SerialEventTriggerPolicy, SerialEventTriggerPolicyOption>();
            foreach (SerialEventTriggerPolicy policy in Enum.GetValues(typeof(SerialEventTriggerPolicy)))
            {
                map[policy] = new SerialEventTriggerPolicyOption(policy, messages.getLocalizedString("SerialTrigger" + policy));
            }
            return map;
        }

        public SerialEventTriggerPolicy getPolicy()
        {
            return _policy;
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
