/*
 * Wraps a value of any type with an optional standard name and an optional localized name, and
 * chooses the display text in ToString: the localized name first, then the standard name, then the
 * value itself.
 */
using System;

namespace IXVAVIO
{
    public class LocalizedSelectItem<ItemType>
    {
        /// <summary>
        /// Leaves the localized name null, so isLocalized is false and ToString shows the standard
        /// name.
        /// </summary>
        public LocalizedSelectItem(ItemType item, string stdName)
        {
            _itemValue = item;
            _stdName = stdName;
            _localizedName = null;
        }
        public LocalizedSelectItem(ItemType item, string stdName, string localizedName)
        {
            _itemValue = item;
            _stdName = stdName;
            _localizedName = localizedName;
        }

        public void setStdName(string stdName) { _stdName = stdName; }
        public string getStdName() { return _stdName; }

        public void setItemValue(ItemType item) { _itemValue = item; }
        public ItemType getItemValue() { return _itemValue; }

        public void setLocalizedName(string localizedName) { _localizedName = localizedName; }
        public string getLocalizedName() { return _localizedName; }

        /// <summary>
        /// Checks only for null, the same test ToString uses to prefer the localized name.
        /// </summary>
        public bool isLocalized() { return _localizedName != null; }

        public override string ToString()
        {
            if (_localizedName != null) return _localizedName;
            if (_stdName != null) return _stdName;
            // Used when both names are null; for example, an int item 5 with no names displays as
            // "5".
            return Convert.ToString(_itemValue);
        }

        private ItemType _itemValue;
        private string _stdName;
        private string _localizedName;
    }
}
