namespace IXVAVIO
{
    // A localization key; its localized text may be filtered before it is shown
    public class FilteredKeyValue
    {
        private string _key;

        public FilteredKeyValue(string key)
        {
            _key = key;
        }

        public string getLocalizationKey()
        {
            return _key;
        }

        /// <summary>
        /// The default returns the localized text unchanged; subclasses override this to alter it
        /// before it is shown.
        /// </summary>
        public virtual string filterLocalizedValue(string localizedValue)
        {
            return localizedValue;
        }
    }
}
