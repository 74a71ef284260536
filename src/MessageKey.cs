namespace IXVAVIO
{
    // Localization key of a message box text
    public class MessageKey : FilteredKeyValue
    {
        /// <summary>
        /// The key is kept as given. The distinct type lets the show overloads tell a message key
        /// from literal message text.
        /// </summary>
        public MessageKey(string key) : base(key)
        {
        }
    }
}
