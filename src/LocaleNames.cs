/*
 * Describes the locales the application offers and tracks the culture it runs under. LocaleName
 * pairs a culture code with an English name and a display name. ActiveLocale keeps a fixed static
 * table of three supported locales and, per instance, a UI culture, a number-format culture and a
 * lazily loaded resource manager. Static helpers look codes up in that table and fall back to
 * "en-US" when nothing matches, while instance methods apply the UI culture to a thread under one
 * lock.
 */
using System;
using System.Resources;
using System.Threading;
using System.Globalization;

namespace IXVAVIO
{
    /// <summary>
    /// Holds its values without changing them; the copy constructor keeps the code and English name
    /// of an entry and swaps only the display name, which is how the localized list is built from
    /// the static table.
    /// </summary>
    public class LocaleName
    {
        private string _cultureCode;
        private string _englishName;
        private string _displayName;


        public LocaleName(LocaleName localeName, string displayName)
        {
            _cultureCode = localeName._cultureCode;
            _englishName = localeName._englishName;
            _displayName = displayName;
        }


        public LocaleName(string cultureCode, string englishName, string displayName)
        {
            _cultureCode = cultureCode;
            _englishName = englishName;
            _displayName = displayName;
        }


        public LocaleName(CultureInfo culture, string displayName)
        {
            _cultureCode = culture.ToString();
            _englishName = culture.EnglishName;
            _displayName = displayName;
        }


        public string getCultureCode()
        {
            return _cultureCode;
        }


        public string getEnglishName()
        {
            return _englishName;
        }


        public string getDisplayName()
        {
            return _displayName;
        }


        /// <summary>
        /// Takes the text before the first hyphen, so "zh-Hans" yields "zh" and "en-US" yields
        /// "en"; a code with no hyphen, or one starting with a hyphen, yields an empty string
        /// rather than the whole code.
        /// </summary>
        public string getIsoTwoLetterLangCode()
        {
            int sepPos = _cultureCode.IndexOf("-");
            if (sepPos > 0)
            {
                return _cultureCode.Substring(0, sepPos);
            }
            else
            {
                return string.Empty;
            }
        }


        public override string ToString()
        {
            return _displayName;
        }
    }


    /**
     * Literally - *THE* predominant Class for everything that is related to all
     *             activity that is related to changing our application's presentation
     *             language.
     */
    public class ActiveLocale
    {
        private static LocaleName[] kSupportedLocales = null;

        /// <summary>
        /// Serves as the lock object; every constructor assigns the same string literal, and
        /// literals are interned, so all ActiveLocale instances share one lock.
        /// </summary>
        private string _mutex;

        private ResourceManager _localizedResources;

        private CultureInfo _activeUiCulture;
        private CultureInfo _activeNumberFormatCulture;


        static ActiveLocale()
        {
            kSupportedLocales = null;
            kSupportedLocales = new LocaleName[] {

                new LocaleName("en-US",  "English",   "English"   ),
                new LocaleName("ja-JP",  "Japanese",  "Japanese"  ),
                new LocaleName("zh-Hans","Chinese",   "Chinese"   ),
            };
        }


        public ActiveLocale(string uiCulture, string numberFormatCulture)
        {

            _mutex = "ActiveLocaleMutex";
            _localizedResources = null;
            // Passing false for useUserOverride makes each culture ignore the user's own regional
            // overrides; the constructor throws if a name is not a culture the runtime knows.
            _activeUiCulture = new CultureInfo(uiCulture, false);
            _activeNumberFormatCulture = new CultureInfo(numberFormatCulture, false);
        }


        public ActiveLocale(string uiCulture)
        {
            _mutex = "ActiveLocaleMutex";
            _localizedResources = null;
            _activeUiCulture = new CultureInfo(uiCulture, false);
            _activeNumberFormatCulture = new CultureInfo("en-US", false);
        }


        public ActiveLocale()
        {
            _mutex = "ActiveLocaleMutex";
            _localizedResources = null;
            _activeUiCulture = new CultureInfo("en-US", false);
            _activeNumberFormatCulture = new CultureInfo("en-US", false);
        }


        public CultureInfo getActiveUiCulture()
        {
            lock (_mutex)
            {
                return _activeUiCulture;
            }
        }


        
        public CultureInfo getActiveNumberFormatCulture()
        {
            lock (_mutex)
            {
                return _activeNumberFormatCulture;
            }
        }


        /// <summary>
        /// Created on the first call and cached, so later calls on this instance return the same
        /// manager; the lock stops two threads from each creating one.
        /// </summary>
        public ResourceManager getLocalizedResources()
        {
            lock (_mutex)
            {
                if ( _localizedResources == null)
                {
                    _localizedResources = new ResourceManager("IXVAVIO.DranoRioStrings", GetType().Assembly);
                }
                return _localizedResources;
            }
        }


        /// <summary>
        /// Setting CultureInfo.CurrentCulture and CurrentUICulture affects only the calling thread.
        /// Both get the UI culture; the number-format culture is not applied. Returns this so calls
        /// can be chained.
        /// </summary>
        public ActiveLocale changeProgramUiCultureToActiveCulture()
        {
            lock (_mutex)
            {
                CultureInfo.CurrentCulture = _activeUiCulture;
                CultureInfo.CurrentUICulture = _activeUiCulture;
            }
            return this;
        }


        public ActiveLocale changeThreadCultureToActiveCulture(Thread pThread)
        {
            lock (_mutex)
            {
                pThread.CurrentCulture = _activeUiCulture;
                pThread.CurrentUICulture = _activeUiCulture;
            }

            return this;
        }


        public bool isEnglishLocale()
        {
            lock (_mutex)
            {
                // Matches on the three-letter ISO language name, so any English culture counts,
                // not only "en-US".
                return _activeUiCulture.ThreeLetterISOLanguageName.Equals("eng");
            }
        }


        public override string ToString() {
            return _activeUiCulture.ToString();
        }


        public static LocaleName[] getSupportedLocales()
        {
            return kSupportedLocales;
        }


        /// <summary>
        /// Returns an array parallel to the static table, same order, each display name looked up
        /// in messages under a key such as "Locale_ja-JP".
        /// </summary>
        public static LocaleName[] getSupportedLocalesWithLocalizedNames( MessageBundle messages)
        {
            LocaleName[] localized = new LocaleName[kSupportedLocales.Length];
            int i = 0;
            foreach( LocaleName local in kSupportedLocales)
            {
                string localeCultureKey = "Locale_" + local.getCultureCode();
                string translatedDisplayName = messages.getLocalizedString(localeCultureKey);

                // In a non-English UI, English entries get " (English)" appended to their
                // translated name; in an English UI no suffix is added.
                if (!messages.getLocale().isEnglishLocale())
                {
                    if (local.getCultureCode().StartsWith("en-"))
                    {
                        translatedDisplayName += " (English)";
                    }
                }

                localized[i] = new LocaleName(local, translatedDisplayName);
                i++;
            }
            return localized;
        }


        public static ActiveLocale createJapaneseLocale()
        {
            return new ActiveLocale("ja-JP");
        }


        public static ActiveLocale createEnglishLocale()
        {
            return new ActiveLocale("en-US");
        }


        public static ActiveLocale createChineseLocale()
        {
            return new ActiveLocale("zh-Hans");
        }

        public static ActiveLocale createDefaultLocale()
        {
            return new ActiveLocale("en-US");
        }


        public static string getDefaultLocaleCultureCode()
        {
            return "en-US";
        }


        /// <summary>
        /// Compares case-sensitively against each entry's prefix: "ja" returns "ja-JP" and "zh"
        /// returns "zh-Hans", while "JA", null or an unlisted code returns "en-US".
        /// </summary>
        public static string getLangCultureCodeByIsoLetterCodeOrDefault( string twoLetterCode)
        {
            foreach (LocaleName l in kSupportedLocales) {
                if (l.getIsoTwoLetterLangCode().Equals(twoLetterCode))
                {
                    return l.getCultureCode();
                }
            }
            return "en-US";
        }

        /// <summary>
        /// Requires an exact, case-sensitive match with a table entry, so "zh-Hans" passes but
        /// "zh-CN" or "en-us" does not; blank input is rejected first.
        /// </summary>
        public static bool isLangCultureCodeSupported( string langCultureCode )
        {
            if (string.IsNullOrWhiteSpace( langCultureCode))
            {
                return false;
            }

            foreach ( LocaleName l in kSupportedLocales)
            {
                if (l.getCultureCode().Equals(langCultureCode))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 1041 gives a Japanese locale, the five listed Chinese LCIDs all collapse to "zh-Hans",
        /// and every other value gives "en-US".
        /// </summary>
        private static ActiveLocale getLocaleOrDefaultByLocalesLCID(int lcid)
        {
            switch (lcid)
            {
                case 1041: // ja-JP
                    return new ActiveLocale("ja-JP");
                case 1028:
                case 2052:
                case 3076:
                case 4100:
                case 5124: // Chinese locales.
                    return new ActiveLocale("zh-Hans");
                default:
                    break;
            }

            // If all else fails, fallback to secure default locale setting.
            return new ActiveLocale("en-US");
        }

    }


}
