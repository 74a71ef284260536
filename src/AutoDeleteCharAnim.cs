namespace IXVAVIO
{
    // Spinner shown in the status bar while the auto-delete works
    public class AutoDeleteCharAnim
    {
        private static readonly string[] kChars = { "|", "/", "-", "\\" };
        private int _idx = 0;

        public string getNextCharInAnimation()
        {
            string c = kChars[_idx];
            // Wraps after the last character, so the spinner repeats | / - \ for as long as it is
            // called.
            _idx = (_idx + 1) % kChars.Length;
            return c;
        }

        public void reset()
        {
            _idx = 0;
        }
    }
}
