namespace IXVAVIO
{
    // Message that names the program: shown under the brand name of the installation
    public class ProgTitleMessageKey : MessageKey
    {
        public ProgTitleMessageKey(string key) : base(key)
        {
        }

        /// <summary>
        /// Every localized value passes through the brand name replacement before it is shown.
        /// </summary>
        public override string filterLocalizedValue(string localizedValue)
        {
            return Module1.ReplaceCaptureBrandName(localizedValue);
        }
    }
}
