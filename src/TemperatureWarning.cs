using System;
using System.Globalization;

namespace IXVAVIO
{
    // A camera temperature warning : the warning limit or the stop limit was reached, or the camera reports that its
    // factory safety limit is exceeded.
    public class TemperatureWarning
    {
        /// <summary>
        /// Values index kMessageKeys and kEnglishTexts, so the order here must match both arrays.
        /// </summary>
        public enum Kind : int
        {
            kWarningLimit = 0,
            kStopLimit,
            kFactoryLimit
        }

        private static readonly string[] kMessageKeys = { "CameraTempWarningLimit", "CameraTempStopLimit", "CameraTempFactoryLimit" };
        private static readonly string[] kEnglishTexts = {
            "The camera temperature has reached the warning limit of {0} °C.",
            "The camera temperature has reached the limit of {0} °C. The camera is stopped until it has cooled down.",
            "The camera reports that its factory temperature limit is exceeded." };

        private Kind _kind;
        private double _limitCelsius;
        private UiMessages _messages;

        public TemperatureWarning(Kind kind, double limitCelsius, UiMessages messages)
        {
            _kind = kind;
            _limitCelsius = limitCelsius;
            _messages = messages;
        }

        public string getEnglishWarning()
        {
            // The limit is rounded to whole degrees in the invariant culture: 85.6 becomes "86".
            // The factory-limit text has no {0}, so the limit is left out.
            return String.Format(CultureInfo.InvariantCulture, kEnglishTexts[(int)_kind], _limitCelsius.ToString("0", CultureInfo.InvariantCulture));
        }

        public string getLocalizedWarning()
        {
            // Unlike the English text, the number is formatted in the current culture.
            return String.Format(_messages.getLocalizedString(kMessageKeys[(int)_kind]), _limitCelsius.ToString("0"));
        }
    }
}
