using System;

namespace IXVAVIO
{
    // A text shown to the user and the camera value it stands for.
    public class StringStringPair
    {
        private string _key;
        private string _value;

        public StringStringPair(string key, string value)
        {
            _key = key;
            _value = value;
        }

        public bool valueEqualTo(string value)
        {
            return String.Equals(_value, value);
        }
    }
}
