using System;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
    /// <summary>
    /// This class represents simplefied multi-value variable.
    /// One can set values for certain index and then get the value for the index.
    /// The value ordering must be from small to large with the index order and the caller
    /// must keep this order. Setting a new value is done so that the previous value at the
    /// index is replaced with a new value.
    /// Deleting does not exists, but instead invalidate function resets the whole array.
    /// 
    /// NumberLine could be used as 1D range backet where only change is the distance between
    /// steps.
    /// </summary>
    public class NumberLine
    {
        /// <summary>
        /// Capacity is fixed by the array length. Only the first _numValuesInUse slots are in use;
        /// the rest hold _invalidValue after invalidateValues. _minValue and _maxValue are the
        /// outer bounds beyond the first and last values.
        /// </summary>
        private int[] _values;
        private int _invalidValue;
        private int _minValue;
        private int _maxValue;
        private int _numValuesInUse;
        private bool _bSorted;

        /// <summary>
        /// Copy constructor: clones everything from other to this
        /// </summary>
        /// <param name="other">Object template to clone</param>
        public NumberLine(NumberLine other)
        {
            // Clone everything from other and don't use the copy method.
            _values = new int[other._values.Length];
            // The array is copied element by element, so the new object and the original never
            // share storage.
            _invalidValue = other._invalidValue;
            _minValue = other._minValue;
            _maxValue = other._maxValue;
            _numValuesInUse = other._numValuesInUse;
            _bSorted = other._bSorted;
            for (int i = 0; i < _values.Length; i++)
                _values[i] = other._values[i];
        }

        /// <summary>
        /// Constructor to create new instance.
        /// </summary>
        /// <param name="maxNumOfValues">Maximum capasity of values (or allocable values).</param>
        /// <param name="bSorted">True if values are sorted from small to large. False requires user care.</param>
        /// <param name="invalidValue">Invalid value represents invalid item in the list.</param>
        public NumberLine(int maxNumOfValues, [MarshalAs(UnmanagedType.U1)] bool bSorted, int invalidValue)
        {
            // A negative capacity throws. With zero capacity any append or two-point range throws.
            // The bounds start as the full int range.
            _values = new int[maxNumOfValues];
            _invalidValue = invalidValue;
            _minValue = int.MinValue;
            _maxValue = int.MaxValue;
            _numValuesInUse = 0;
            _bSorted = bSorted;

            // Fills every slot with the invalid value and sets the count to zero.
            invalidateValues();
        }

        /// <summary>
        /// Create shallow copy of this item
        /// </summary>
        /// <returns>Shallow copy of this</returns>
        public NumberLine clone()
        {
            // Create copy of this item by applying copy contructor to clone all items.
            NumberLine copy = new NumberLine(this);
            // The result has its own array, so changing it never changes this object.
            return copy;
        }

        /// <summary>
        /// Copy values from another fixedNumberLine to this.
        /// </summary>
        /// <param name="other">Template object to copy values.</param>
        /// <returns>This object, or null if other is null.</returns>
        public NumberLine copyValues(NumberLine other)
        {
            // Null returns null and leaves this object unchanged.
            if (other == null)
                return other;

            // Refresh internal array and copy other arrays items
            _values = new int[other._values.Length];
            // The array was replaced, so the capacity becomes that of other.
            _invalidValue = other._invalidValue;
            _minValue = other._minValue;
            _maxValue = other._maxValue;
            _numValuesInUse = other._numValuesInUse;
            _bSorted = other._bSorted;
            for (int i = 0; i < _values.Length; i++)
                _values[i] = other._values[i];
            return this;
        }

        /// <summary>
        /// Set value for a given item index
        /// </summary>
        /// <param name="idx">Item index</param>
        /// <param name="value">value to store</param>
        public void setValue(int idx, int value)
        {
            // No order check, no count change and no sorting. idx only has to lie inside the
            // array.
            _values[idx] = value;
        }

        /// <summary>
        /// This method gets the value for a given index.
        /// </summary>
        /// <param name="idx">Index to get the value</param>
        /// <returns>Stored value, invalid value of this instance.</returns>
        public int getValue(int idx)
        {
            return _values[idx];
        }

        /// <summary>
        /// Tests is the value at certain index is invalid.
        /// </summary>
        /// <param name="idx">Array index to tests.</param>
        /// <returns>True if the value of an index is invalid value. False othewise.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isPosHavingInvalidValue(int idx)
        {
            return _values[idx] == _invalidValue;
        }

        /// <summary>
        /// Stores value for a given index as long as index order is preserved.
        /// </summary>
        /// <param name="idx">Index</param>
        /// <param name="value">New  value for an index.</param>
        /// <returns>True if stored successfully. False otherwise.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool setValueButKeepValueOrder(int idx, int value)
        {
            // A value must stay strictly between its neighbours; the first may equal _minValue and
            // the last may equal _maxValue. Example: values 10,20,30 with bounds 0..100. Index 0
            // takes 0..19, index 1 takes 21..29, and index 2 takes 21..100.
            if ((idx <= 0 ? value >= _minValue : value > getLimitBefore(idx)) &&
                (idx >= _numValuesInUse - 1 ? value <= _maxValue : value < getLimitAfter(idx)))
            {
                _values[idx] = value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Append new value at the end of the used array and make it sorted.
        /// </summary>
        /// <param name="value">Value to append</param>
        public void appendNewValue(int value)
        {
            // Append new value
            _values[_numValuesInUse] = value;
            // Reached only if the store above fit. A full line throws before the count changes.
            // The value is not checked against the bounds.
            _numValuesInUse += 1;

            // Keep values sorted
            sort();
        }

        /// <summary>
        /// Remove current value from the list
        /// </summary>
        /// <returns></returns>
        public int removeLastValue()
        {
            int newNumOfValues;

            // If there is at least one value? otherwise
            // do nothing.
            int oldNumOfValues = _numValuesInUse;
            // On an empty line nothing changes and 0 is returned. Otherwise the new count is
            // returned.
            if (oldNumOfValues > 0)
            {
                // Remove last item by shortening array length
                // by one and then make the value invalid.
                newNumOfValues = oldNumOfValues - 1;
                _numValuesInUse = newNumOfValues;
                // The freed slot gets the invalid value so it matches the state after
                // invalidateValues.
                _values[newNumOfValues] = _invalidValue;

                // Keep values sorted
                sort();
            }

            return _numValuesInUse;
        }

        /// <summary>
        /// Create evenly spreaded integer lines of numOfValues from first to last.
        /// If the current numer is two then compute equally spreaded value ranges.
        /// If the current number is more than at most two values are used (keeps min
        /// and max in both ends). Because of integer arithmetic's result could be
        /// that all values length are not similar thought.
        /// </summary>
        /// <param name="numOfValues">Number of values to create.</param>
        public void createEquallySpacedValueLine(int numOfValues)
        {
            // numOfValues must not exceed the capacity. Zero leaves the line empty.
            int minVal, maxVal, newMaxVal, diff, i, off;

            // Read from existing values, min and max of the range
            int currentNumOfValues = _numValuesInUse;
            // The ends come from the first and last used slots, not from a scan for the smallest
            // and largest.
            if (currentNumOfValues >= 2)
            {
                // Use minVal and maxVal from the existing values if
                // result is not same value for all values.
                int[] valueArray = _values;
                minVal = valueArray[0];
                maxVal = valueArray[currentNumOfValues - 1];
                // If the step would be 2 or less, the bounds are used instead. Example: ends 0 and
                // 10 with 5 values give 10/4 = 2, so the bounds are used; with 3 values the step
                // is 5 and 0..10 is kept.
                if (numOfValues > 1 && (maxVal - minVal) / (numOfValues - 1) <= 2)
                {
                    minVal = _minValue;
                    maxVal = _maxValue;
                }
            }
            else // else use limits
            {
                minVal = _minValue;
                maxVal = _maxValue;
            }

            // Allow 2 - numOfValues 
            invalidateValues();
            // invalidateValues above set the count to zero and filled every slot, so slots past
            // the new count hold the invalid value. The count is set again at the end.
            if (numOfValues == 1)
            {
                // long keeps the sum from overflowing. With the default bounds it is -2147483648 +
                // 2147483647 = -1, and -1 / 2 gives 0.
                _values[0] = (int)(((long)minVal + maxVal) / 2);
            }
            else
            {
                if (numOfValues >= 2)
                {
                    _values[0] = minVal;
                    _values[numOfValues - 1] = maxVal;
                }
                if (numOfValues > 2) // if three or more
                {
                    newMaxVal = numOfValues - 1;
                    // long keeps max - min from overflowing. The step is truncated, so the last
                    // gap absorbs the remainder. Example: 0..10 with 4 values gives a step of 3
                    // and values 0,3,6,10.
                    diff = (int)(((long)maxVal - minVal) / newMaxVal);
                    off = diff + minVal;
                    i = 1;
                    while (i < newMaxVal)
                    {
                        _values[i] = off;
                        i += 1;
                        off += diff;
                    }
                }
            }
            // The result is ascending only when minVal <= maxVal; sort is not applied here.
            _numValuesInUse = numOfValues;
        }

        /// <summary>
        /// Invalidates all values and resets number of user values to zero.
        /// </summary>
        /// <returns></returns>
        public NumberLine invalidateValues()
        {
            // The bounds are left as they are.
            for (int i = 0; i < _values.Length; i++)
                _values[i] = _invalidValue;

            _numValuesInUse = 0;
            return this;
        }

        /// <summary>
        /// Get current number of values in use.
        /// </summary>
        /// <returns>Number of actually using items.</returns>
        public int getCurrentNumOfValues()
        {
            return _numValuesInUse;
        }

        /// <summary>
        /// Gets max capasity of values.
        /// </summary>
        /// <returns></returns>
        public int getMaxNumOfValues()
        {
            // Array length could be used instead of integer variable.
            return _values.Length;
        }

        /// <summary>
        /// Sets two point range by min and max bounds
        /// </summary>
        /// <param name="minVal">Minimum value of the range</param>
        /// <param name="maxVal">Maximum value of the range</param>
        public void makeTwoPointRangeByMinMax(int minVal, int maxVal)
        {
            // Invalidate first all existing values and set the range to the
            // minVal and maxVal.
            invalidateValues();
            // Needs a capacity of at least 2. The bounds are also replaced, so both values sit
            // exactly on the bounds.
            _minValue = minVal;
            _maxValue = maxVal;
            _values[0] = minVal;
            _values[1] = maxVal;

            // Set two value range be in use
            _numValuesInUse = 2;
        }

        /// <summary>
        /// Store new bounds for the number line. 
        /// </summary>
        /// <param name="minVal">Minimum bound</param>
        /// <param name="maxVal">Maximum bound</param>
        public void setMinMaxValues(int minVal, int maxVal)
        {
            // Values already stored are not checked and may now lie outside the new bounds.
            _minValue = minVal;
            _maxValue = maxVal;
        }

        /// <summary>
        /// Restore two value point range from the stored min and
        /// max values.
        /// </summary>
        public void restoreDefaultTwoPointRange()
        {
            // Discards all current values.
            makeTwoPointRangeByMinMax(_minValue, _maxValue);
        }

        /// <summary>
        /// Tests if there are any values that can be used.
        /// </summary>
        /// <returns>True if there are one or more values. False if number lines has invalid state.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isDefined()
        {
            return _numValuesInUse > 0;
        }

        /// <summary>
        /// Compares does this object equal other
        /// </summary>
        /// <param name="other">Other class object to compare with</param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isEqual(NumberLine other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            // The invalid value, bounds and count must match first.
            if (_invalidValue == other._invalidValue &&
                _minValue == other._minValue &&
                _maxValue == other._maxValue &&
                _numValuesInUse == other._numValuesInUse)
            {
                int[] otherValues = other._values;
                int[] thisValues = _values;
                int len = thisValues.Length;

                // If sizes of arrays differ both are not equal
                if (len != otherValues.Length)
                    return false;

                // If both are not similarily sorted then they are not equal
                if (_bSorted != other._bSorted)
                    return false;

                // The whole array is compared, unused slots included, so values written past the
                // count by setValue affect the result.
                for (int i = 0; i < len; i++)
                {
                    if (thisValues[i] != otherValues[i])
                        return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Get sorting status of this number line. True if sorted, false
        /// if not.
        /// </summary>
        /// <returns>True if sorted - false if not.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isSorted()
        {
            return _bSorted;
        }

        public void setSorted([MarshalAs(UnmanagedType.U1)] bool bSorted)
        {
            _bSorted = bSorted;
        }

        /// <summary>
        /// Gets current maximum and minimum values in use.
        /// </summary>
        /// <param name="rng">If null creates new then return if not null user given</param>
        /// <returns></returns>
        public ValueRange getMinMaxValueRange(ValueRange rng)
        {
            // On an empty line a new range is returned and any given rng is left untouched.
            // Otherwise the values are scanned, so unsorted lines work too.
            if (rng == null || _numValuesInUse <= 0)
                rng = new ValueRange();

            int minVal = int.MaxValue;
            int maxVal = int.MinValue;
            for (int i = 0; i < _numValuesInUse; i++)
            {
                int value = _values[i];
                if (value < minVal)
                    minVal = value;
                if (value > maxVal)
                    maxVal = value;
            }
            if (_numValuesInUse > 0)
                rng.set(minVal, maxVal);
            return rng;
        }

        /// <summary>
        /// Gets minimum and maximum values from the number line
        /// </summary>
        /// <returns></returns>
        public ValueRange getMinMaxValueRange()
        {
            return getMinMaxValueRange(null);
        }

        /// <summary>
        /// Gets interpolate range by given segment index.
        /// </summary>
        /// <param name="idxSegment">Index segment to get interpolate range.</param>
        /// <param name="rng">Existing range to use instead of new.</param>
        /// <returns>ValueRange of interpolated values with given index.</returns>
        public ValueRange getInterpolateRangeByIdx(int idxSegment, ValueRange rng)
        {
            // If given index is not in range throw exception
            if (idxSegment >= 0 && idxSegment <= _numValuesInUse)
            {
                // If needed, build new range
                if (rng == null)
                    rng = new ValueRange();

                // Set range values depending on segment
                if (idxSegment == 0)
                    rng.set(_minValue, _values[0]);
                else if (idxSegment == _numValuesInUse)
                    rng.set(_values[_numValuesInUse - 1], _maxValue);
                else
                {
                    // There are count+1 segments; the first starts at _minValue and the last ends
                    // at _maxValue. Example: values 10,20 with bounds 0..100 give segment 0 =
                    // 0..10, 1 = 10..20 and 2 = 20..100. Any other index throws.
                    int[] a = _values;
                    rng.set(a[idxSegment - 1], a[idxSegment]);
                }

                return rng;
            }

            // Exception: given segment is out of range.
            throw new System.ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Gets interpolate range without reusing existing range object
        /// </summary>
        /// <param name="idxSegment">Index segment</param>
        /// <returns>ValueRange with given index of the segment</returns>
        public ValueRange getInterpolateRangeByIdx(int idxSegment)
        {
            return getInterpolateRangeByIdx(idxSegment, null);
        }

        /// <summary>
        /// Convert current object state into a readable string.
        /// </summary>
        /// <returns>Current object readable state as an converstion string.</returns>
        public override string ToString()
        {
            // Brief start
            string str = "[";

            // Collect object values. Use commas between items.
            // Use '|' as a separator between number line values
            // and other values.
            str += _numValuesInUse + ",";
            // The layout is "[count,min,max,invalid,capacity|v0,v1,...]", for example
            // "[2,0,100,-1,4|10,20]". Only the used values are written.
            str += _minValue + ",";
            str += _maxValue + ",";
            str += _invalidValue + ",";
            str += _values.Length + "|";
            for (int i = 0; i < _numValuesInUse; i++)
            {
                int value = _values[i];
                str += value;
                if (i != _numValuesInUse - 1) str += ",";
            }

            // End with bracets
            return str + "]";
        }

        /// <summary>
        /// Parse string into a new NumberLine object.
        /// </summary>
        /// <param name="txt">String expression</param>
        /// <returns>Parsed NumberLine</returns>
        public static NumberLine parseFromString(string txt)
        {
            // Null or empty text returns null. Malformed input returns null, except for
            // non-numeric tokens, where int.Parse throws FormatException.
            if (txt != null && txt.Length > 0)
            {
                // Find starting bracets
                int startIdx = txt.IndexOf("[");
                if (startIdx < 0)
                    return null;

                // Move starting pos forward to start [ char
                if (startIdx > 0)
                    txt = txt.Substring(startIdx);

                // Remove  bracets
                string empty = "";
                // Text before the first '[' was already cut off. Every bracket is removed,
                // wherever it appears.
                txt = txt.Replace("[", empty).Replace("]", empty);

                // Split numberline and values. Search '|'
                int sepIdx = txt.IndexOf("|");
                // A separator at position 0 means no header fields, which is rejected.
                if (sepIdx <= 0)
                    return null;

                string valuesPart = "";
                string numberLinePart = txt.Substring(0, sepIdx);
                int idxNextAfter = sepIdx + 1;
                if (idxNextAfter < txt.Length)
                    valuesPart = txt.Substring(idxNextAfter);

                // Then split by comma
                char[] separators = { ',' };
                string[] numberLineTokens = numberLinePart.Split(separators);
                string[] valuesTokens = valuesPart.Length > 0 ? valuesPart.Split(separators) : new string[0];
                // The header must have exactly count, min, max, invalid and capacity.
                if (numberLineTokens.Length != 5)
                    return null;

                // Parse values
                int numOfValues = int.Parse(numberLineTokens[0].Trim());
                // The count must equal the number of value tokens, and that count must fit the
                // stated capacity.
                if (numOfValues < 0 || numOfValues != valuesTokens.Length)
                    return null;

                int minVal = int.Parse(numberLineTokens[1].Trim());
                int maxVal = int.Parse(numberLineTokens[2].Trim());
                int maxNumOfValues = int.Parse(numberLineTokens[4].Trim());
                if (numOfValues > maxNumOfValues)
                    return null;

                // Build return value and fill values
                NumberLine nline = new NumberLine(maxNumOfValues, false, -1);
                // The stored invalid value and the sorted flag are not restored: the result always
                // uses -1 and is unsorted.
                nline._numValuesInUse = numOfValues;
                nline._minValue = minVal;
                nline._maxValue = maxVal;
                int min = Math.Min(maxNumOfValues, numOfValues);
                for (int i = 0; i < min; i++)
                    nline._values[i] = int.Parse(valuesTokens[i].Trim());
                return nline;
            }

            // Exception: can not parse number line
            return null;
        }

        /// <summary>
        /// Check is string expression includes NumberLine
        /// </summary>
        /// <param name="txt">String expression to check.</param>
        /// <returns>True if given string includes NumberLine. False if not</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool isStringIncludesNumberLine(string txt)
        {
            // Checks only that '[', '|' and ']' appear in that order. parseFromString may still
            // return null or throw on the text.
            if (txt != null)
            {
                int startIdx = txt.IndexOf("[");
                if (startIdx >= 0)
                {
                    int sepIdx = txt.IndexOf("|", startIdx);
                    if (sepIdx > startIdx)
                    {
                        return txt.IndexOf("]", sepIdx) > sepIdx;
                    }
                }
            }

            return false;
        }

        // ------------------------
        // Internal methods
        // ------------------------

        /// <summary>
        /// Sort values if array sorting is enabled and there are
        /// more than currently than one item in use.
        /// </summary>
        private void sort()
        {
            // Sorts the used prefix ascending; unused slots are never moved.
            if (_bSorted)
            {
                int len = _numValuesInUse;
                if (len > 1) Array.Sort(_values, 0, len);
            }
        }

        /// <summary>
        /// Gets value limit which is before the given index. Use min limit for
        /// value if the given index is first index.
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        private int getLimitBefore(int idx)
        {
            // At the ends the bound is moved by one so that a strict comparison still admits the
            // bound itself.
            if (idx <= 0) return _minValue - 1;
            return _values[idx - 1];
        }

        /// <summary>
        /// Gets value limit which is after the given index. Use max limit for
        /// value if the given index is last index.
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        private int getLimitAfter(int idx)
        {
            if (idx >= _numValuesInUse - 1) return _maxValue + 1;
            return _values[idx + 1];
        }
    }
}
