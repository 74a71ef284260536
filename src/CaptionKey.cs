namespace IXVAVIO
{
    // Localization key of a message box caption
    public class CaptionKey : FilteredKeyValue
    {
        /// <summary>
        /// A separate key type lets showError take caption and message keys in a fixed order that
        /// the compiler checks.
        /// </summary>
        public CaptionKey(string key) : base(key)
        {
        }
    }
}
