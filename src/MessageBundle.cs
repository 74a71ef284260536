/*
 * Looks up localized messages by key in a ResourceManager. The ActiveLocale given to the
 * constructor is only stored and handed back by getLocale; each lookup takes its culture from its
 * argument or the current culture instead. Both the ActiveLocale and CultureInfo overloads end in
 * the same lookup, and a key with no entry yields a visible placeholder string rather than null.
 */
using System.Dynamic;
using System.Globalization;
using System.Resources;

/// <summary>
/// ixvavio.commons.utilities namespace
/// </summary>
namespace IXVAVIO
{
    public class MessageBundle
    {
        private ActiveLocale _locale;
        private ResourceManager _localizedResources;

        public MessageBundle(ActiveLocale locale, ResourceManager messageResource)
        {
            this._locale = locale;
            this._localizedResources = messageResource;
        }

        public ActiveLocale getLocale()
        {
            return this._locale;
        }

        public ResourceManager getLocalizedResources()
        {
            return this._localizedResources;
        }

        /**
         * Returns localized message based on provided {@code key}.
         */
        public string getLocalizedString(string messageKey, ActiveLocale locale)
        {
            // Turns the ActiveLocale into its UI culture, so this overload behaves exactly like
            // the CultureInfo one, including the placeholder for missing keys.
            return this.getLocalizedString(messageKey, locale.getActiveUiCulture());
        }

        /**
         * Returns localized message based on provided {@code key}.
         */
        public string getLocalizedString(string messageKey, CultureInfo locale)
        {
            string msg = _localizedResources.GetString(messageKey, locale);
            // GetString returns null when the key has no entry for that culture or its fallbacks,
            // so callers never receive null from here.
            if (msg == null) { return returnMissingLocalization(messageKey, locale); } else { return msg; }
        }

        /**
         * Returns localized message based on provided {@code key}.
         */
        public string getLocalizedString(string messageKey)
        {
            // With no culture argument GetString resolves against the calling thread's UI culture.
            string msg = _localizedResources.GetString(messageKey);
            if (msg == null) { return returnMissingLocalization(messageKey, CultureInfo.CurrentCulture); } else { return msg; }
        }


        /**
         * Returns placeholder text for a message missing from the resources.
         */
        private string returnMissingLocalization(string key, CultureInfo forLocale)
        {
            string localeName = forLocale.ToString();

            string keyName;
            if (key != null) { keyName = key; } else { keyName = "null-key"; }

            // For example, key "Title" missing under "en-US" gives "!Missing (en-US): Title!"; a
            // null key is shown as "null-key".
            return ("!Missing (" + localeName + "): " + keyName + "!");
        }



    }

}
