using System;
using System.Diagnostics;

namespace IXVAVIO
{
    /// <summary>
    /// Input levels (_ranges) mapped to output levels (_mappedRanges) at one bit depth, plus gamma
    /// ×100 and a software gain. toString and parseFromString carry these, but not the config id.
    /// </summary>
    public class LUTSettings
    {
        /// <summary>
        /// The LUTSettings copy constructor.
        /// 
        /// </summary>
        /// <param name="other">A LUTSettings to copy from.
        /// </param>
        public LUTSettings(LUTSettings other)
        {
            // A null config id becomes empty. The cached gain function is not copied;
            // getGainFunction makes a new one.
            string configId;
            if (other._configId != null)
            {
                string text = other._configId;
                configId = string.Copy(text);
            }
            else
            {
                configId = string.Empty;
            }
            this._configId   = configId;
            this._ranges     = other._ranges.clone();
            this._mappedRanges = other._mappedRanges.clone();
            this._bitsPerPixel = other._bitsPerPixel;
            this._gamma      = other._gamma;
            this._softwareGain = other._softwareGain;
        }
        
        /// <summary>
        /// Construct a LUTSettings instance with given bits per pixel and identifier tag.
        /// @param  bitsPerPixel   The bit resolution per single pixel.
        /// @param  configId       The associated configuration id number.
        /// </summary>
        public LUTSettings(int bitsPerPixel, string configId)
        {
            this._configId = configId;
            this._ranges = new NumberLine(4, true, -1);
            this._mappedRanges = new NumberLine(4, false, -1);
            this._bitsPerPixel = bitsPerPixel;
            this._gamma = kGammaOne;
            this._softwareGain = GainFunction.kGainNominalValue;
            // The defaults span the full level range on both sides: 12 bits gives 0..4095 mapped
            // to 0..4095.
            int maxCounts = (1 << bitsPerPixel) - 1;
            this._ranges.makeTwoPointRangeByMinMax(0, maxCounts);
            this._mappedRanges.makeTwoPointRangeByMinMax(0, maxCounts);
        }
        
        /// <summary>
        /// Construct a LUTSettings instance with given bits per pixel,
        /// but without an associated identifier tag argument.
        /// @param bitsPerPixel  The bit resolution per single pixel.
        /// </summary>
        public LUTSettings(int bitsPerPixel)
        {
            // Same as the two-argument constructor with an empty config id.
            this._configId = string.Empty;
            this._ranges = new NumberLine(4, true, -1);
            this._mappedRanges = new NumberLine(4, false, -1);
            this._bitsPerPixel = bitsPerPixel;
            this._gamma = kGammaOne;
            this._softwareGain = GainFunction.kGainNominalValue;
            int maxCounts = (1 << bitsPerPixel) - 1;
            this._ranges.makeTwoPointRangeByMinMax(0, maxCounts);
            this._mappedRanges.makeTwoPointRangeByMinMax(0, maxCounts);
        }
        
        /// <summary>
        /// Clone and create a copy of this LUTSettings instance.
        /// @return A new instance of LUTSettings with same contents.
        /// </summary>
        public LUTSettings clone()
        {
            // The ranges are cloned, so the copy can change without touching this instance.
            return new LUTSettings(this);
        }
        
        /// <summary>
        /// Return the associated configuration identifier number. 
        /// This is used for identifying to which configuration was this LUTSettings created for.
        /// @return The configuration id number.
        /// </summary>
        public string getConfigId()  { return _configId; }
        
        /// <summary>
        /// Set a new configuration id number.
        /// @param  id  The new identifier number
        /// </summary>
        public void setConfigId(string id)  { _configId = id; }
        
        /// <summary>
        /// Check if configurationId has length greater than 0
        /// @return true if the configuration id has length > 0, otherwise false.
        /// </summary>
        public bool isHavingConfigId()  { return !string.IsNullOrWhiteSpace(this._configId); }
        
        /// <summary>
        /// Return the bit resolution per camera image pixel.
        /// @return The bit resolution per pixel
        /// </summary>
        public int getBitsPerPixel()  { return _bitsPerPixel; }
        
        /// <summary>
        /// Return the number of entires in this LUT (Look-Up-Table) table. 
        /// This number depends on the image pixel bit resolution.
        /// @return The number of LUT table entries calculated by (1 << getBitsPerPixel()).
        /// </summary>
        public int getNumOfEntriesInLUT()  { return 1 << _bitsPerPixel; }
        
        /// <summary>
        /// Return the gamma exponential value X100.
        /// @return The gamma exponential value.
        /// </summary>
        public int getGamma()  { return _gamma; }
        
        /// <summary>
        /// Set a new gamma exponential value X100.
        /// @param gamma  The new gamma exponential value.
        /// </summary>
        public void setGamma(int gamma)  { _gamma = gamma; }

        /// <summary>
        /// Returns the current software gain
        /// </summary>
        public int getSoftwareGain()
        {
            return this._softwareGain;
        }
        
        /// <summary>
        /// Sets the software gain
        /// </summary>
        public void setSoftwareGain(int gain)
        {
            // Not clamped here; only the range-format parser lifts the gain to at least
            // kGainNominalValue.
            this._softwareGain = gain;
        }

        /// <summary>
        /// Check if camera gamma exponential is defined on this LUT table.
        /// If gamma value is other than 1.00 aka 100, the gamma is defined and returns true,
        /// otherwise false if gamma = 1.00;
        /// @return  True if the gamma value is defined, or false if gamma is linear.
        /// </summary>
        public bool isGammaDefined()
        {
            int num;
            // Only exactly 100 counts as linear, because gamma is stored ×100: 220 means 2.20.
            if (_gamma == kGammaOne)
            {
                num = 0;
            }
            else
            {
                num = 1;
            }
            return num != 0;
        }
        
        /// <summary>
        /// Return unscaled/floating-point gamma exponential value that normally ranges from 0.300 to 3.000.
        /// @return The unsigned floating-point gamma exponential value.
        /// </summary>
        public double getUnscaledGamma()
        {
            // Clamped to kGammaMin..kGammaMax before scaling: 450 gives 3.0, 10 gives 0.3 and 150
            // gives 1.5.
            int num = _gamma;
            num = Math.Min(num, kGammaMax);
            return (double)Math.Max(num, kGammaMin) / kGammaScale;
        }
        
        /// <summary>
        /// Check equality with input parameter LUT and this LUT. 
        /// Check if both LUT settings parameters are have the same contents.
        /// @param other  The input LUT settings to compare from.
        /// @return true if both LUTs have equal settings, otherwise false.
        /// </summary>
        public bool isEqual(LUTSettings other)
        {
            int num;
            if (other == null)
            {
                return false;
            }
            if (object.ReferenceEquals(this, other))
            {
                return true;
            }
            // The config id and the cached gain function are left out, so settings for different
            // configs can compare equal.
            if (_ranges.isEqual(other._ranges) && _mappedRanges.isEqual(other._mappedRanges) 
                && _bitsPerPixel == other._bitsPerPixel && _gamma == other._gamma 
                && _softwareGain == other._softwareGain)
            {
                num = 1;
            }
            else
            {
                num = 0;
            }
            return num != 0;
        }

        /// <summary>
        /// Check if this LUTSettings has default settings or not.
        /// Returns true if gamma is 'one' (100) and ranges are formed 
        /// from 0 to maximum input and same to output values.
        /// @return True if this LUTSettings has default linear unity values.
        /// </summary>
        public bool isDefaultLinearMappedTableSettings()
        {
            // A gain at or below nominal still counts as default. Both lines must hold exactly two
            // points spanning 0..max.
            if (_gamma == LUTSettings.kGammaOne && this._softwareGain <= GainFunction.kGainNominalValue)
            {
                int numOfValues = _ranges.getCurrentNumOfValues();
                int numOfMappedValues = _mappedRanges.getCurrentNumOfValues();
                if (numOfValues == 2 && numOfMappedValues == 2)
                {
                    int maxCounts = (1 << _bitsPerPixel) - 1;
                    int inputMinimumValue = _ranges.getValue(0);
                    int inputMaximumValue = _ranges.getValue(1);
                    int mappedMinimumValue = _mappedRanges.getValue(0);
                    int mappedMaximumValue = _mappedRanges.getValue(1);
                    int num;
                    if (inputMinimumValue == 0 && mappedMinimumValue == 0 && inputMaximumValue == maxCounts && mappedMaximumValue == maxCounts)
                    {
                        num = 1;
                    }
                    else
                    {
                        num = 0;
                    }
                    return num != 0;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Field settings to defaults, with ranges from input to mapped set to be same.
        /// </summary>
        public void makeThisTheDefaultLinearMapping()
        {
            // Bit depth and config id are kept; only the points, gamma and gain reset.
            _ranges.restoreDefaultTwoPointRange();
            _mappedRanges.restoreDefaultTwoPointRange();
            _gamma = kGammaOne;
            _softwareGain = GainFunction.kGainNominalValue;
        }

        /// <summary>
        /// Convert input and mapped ranges values to a higher or lower bit depth resolution.
        /// @param newBitsPerPxl New bit resolution per pixel.
        /// @param origSettings Original LUT setting object instance either for initial
        ///                     conversion from low to high bit depth if needed,
        ///                     otherwise null used only when converting from high to low bit depth.
        /// </summary>
        public void convertRangesToDifferentBitDepth(int newBitsPerPxl, LUTSettings origSettings)
        {
            int num;
            int bitsPerPixel = this._bitsPerPixel;

            // When the target is deeper than origSettings' depth, the values are read at
            // origSettings' depth, not this instance's. Every other case, including a null
            // origSettings, goes through rangeToLowerBitDepth from the current depth.
            if (newBitsPerPxl != bitsPerPixel)
            {
                if (origSettings != null && origSettings._bitsPerPixel < newBitsPerPxl)
                {
                    num = origSettings._bitsPerPixel;
                    rangeToHigherBitDepth(num, newBitsPerPxl, _ranges);
                    rangeToHigherBitDepth(num, newBitsPerPxl, _mappedRanges);
                }
                else
                {
                    rangeToLowerBitDepth(bitsPerPixel, newBitsPerPxl, _ranges);
                    rangeToLowerBitDepth(_bitsPerPixel, newBitsPerPxl, _mappedRanges);
                }
                // Must come after the conversions, which read _bitsPerPixel as the old depth.
                _bitsPerPixel = newBitsPerPxl;
            }
        }

        /// <summary>
        /// Return the unmapped (original) bar range
        /// @return The unmapped original NumberLine bar
        /// </summary>
        public NumberLine getRanges()
        {
            return _ranges;
        }

        /// <summary>
        /// The mapped (new) bar range
        /// @return The mapped (new) NumberLine bar
        /// </summary>
        public NumberLine getMappedRanges()
        {
            return _mappedRanges;
        }
        
        /// <summary>
        /// Construct an array of LUTSegment(s) interpolated from this LUT bar ranges.
        /// Each of the segments represents one of the inner range until the outer sides of LUT bars.
        /// @return An array of interpolated LUTSegments.
        /// </summary>
        public LUTSegment[] getLUTSegments()
        {
            int i;
            LUTSegment newSegment;
            ValueRange newRange;
            ValueRange loopRange;

            byte eqRangeSizes = (_ranges.getCurrentNumOfValues() == _mappedRanges.getCurrentNumOfValues()) ? (byte)1 : (byte)0;
            // Debug.Assert only runs in debug builds; release builds go on with mismatched or
            // short lines.
            Debug.Assert(eqRangeSizes != 0);

            byte atLeastTwoValues = (_ranges.getCurrentNumOfValues() < 2) ? (byte)0 : (byte)1;
            Debug.Assert(atLeastTwoValues != 0);

            // One table serves all segments; 12 bits gives 4096 entries.
            ushort[] LUT = new ushort[1 << _bitsPerPixel];
            // n points give n + 1 segments, so two points give three.
            LUTSegment[] segments = new LUTSegment[_ranges.getCurrentNumOfValues() + 1];
            
            for (i = 0; i < segments.Length; i += 1)
            {
                newSegment = new LUTSegment(LUT);
                _ranges.getInterpolateRangeByIdx(i, newSegment.getLoopRange());
                _mappedRanges.getInterpolateRangeByIdx(i, newSegment.getNewRange());

                if (i == 0)
                {
                    // The first segment's output range collapses to its upper value, and the last
                    // segment's output range to its lower value.
                    loopRange = newSegment.getNewRange();
                    loopRange.set(loopRange.getMaxValue(), loopRange.getMaxValue());
                }
                else if (i == (segments.Length - 1))
                {
                    newRange = newSegment.getNewRange();
                    newRange.set(newRange.getMinValue(), newRange.getMinValue());
                }
                segments[i] = newSegment;
            }
            return segments;
        }
        
        /// <summary>
        /// Return the GainFunction instance with the current settings and parameters.
        /// @return The GainFunction instance.
        /// </summary>
        public GainFunction getGainFunction()
        {
            // Created once, then reused. The gain is refreshed on every call, so an object already
            // returned picks up a new gain on the next call.
            GainFunction func = this._gainFunction;
            if (func == null)
            {
                GainFunction newFunc = new GainFunction(this._softwareGain);
                this._gainFunction = newFunc;
                return newFunc;
            }
            func.setGain(this._softwareGain);
            return this._gainFunction;
        }

        /// <summary>
        /// Construct the serialized string representing all settings 
        /// of this LUTSettings instance.
        /// @return The serialized settings of this instance.
        /// </summary>
        public string toString()
        {
            // Writes {bits,gamma,ranges,mappedRanges,gain}, which the range branch of
            // parseFromString reads back. The config id is not written.
            string str = "{";
            int bpp, gamma, gain;

            bpp = this._bitsPerPixel;
            str = str + bpp.ToString() + ",";
            gamma = this._gamma;
            str = str + gamma.ToString() + ",";
            str = str + this._ranges.ToString() + ",";
            str = str + this._mappedRanges.ToString() + ",";
            gain = this._softwareGain;
            str = str + gain.ToString() + "}";
            return str;
        }
        
        /// <summary>
        /// Construct an instance of LUTSettings and initialize it with the 
        /// contents of serialized settings values input.
        /// @param values  The serialized values of LUTSettings.
        /// @param configId  The config id, or subject tag.
        /// @return A new instance of LUTSettings.
        /// </summary>
        public static LUTSettings parseFromString(string values, string configId)
        {
            LUTSettings result;

            // Null or empty input throws, and malformed numbers throw from Int32.Parse.
            if (values == null || values.Length == 0)
            {
                throw new Exception("LUTSettings::parseFromString:: Error: Invalid input parameter.");
            }
            
            // Two formats: the toString layout with bar lines, or six comma-separated integers.
            bool isRange = NumberLine.isStringIncludesNumberLine(values);
            if (isRange)
            {
                string replacement = "";
                values = values.Replace("{", replacement).Replace("}", replacement);
                int firstEntryIdx = values.IndexOf("[");
                // firstEntryIdx - 1 drops the comma before the first '[': "12,100,[..." gives
                // "12,100".
                string rangeDataLine = values.Substring(0, firstEntryIdx - 1);
                string loopLineStr = values.Substring(firstEntryIdx);
                int earliestEnding = loopLineStr.IndexOf("]");
                string inputString = loopLineStr.Substring(0, earliestEnding + 1);
                // The mapped text runs from the second '[' to the end and still carries any
                // trailing gain.
                string mappedString = loopLineStr.Substring(loopLineStr.IndexOf("[", earliestEnding));
                int oldGain = GainFunction.kGainNominalValue;
                int lastEnding = values.LastIndexOf("]");

                int numOfCharsInGain;
                // Text after the last ']' is the gain: ",150" gives 150, and its 4 characters are
                // cut from mappedString. A missing or lower gain becomes kGainNominalValue.
                if (lastEnding < (values.Length - 1))
                {
                    string last = values.Substring(lastEnding + 1);
                    numOfCharsInGain = last.Length;
                    oldGain = Math.Max(Int32.Parse(last.Replace(",", "")), GainFunction.kGainNominalValue);
                    mappedString = mappedString.Substring(0, mappedString.Length - numOfCharsInGain);
                }

                char[] splitter = {','};
                string[] rangeDataEntries = rangeDataLine.Split(splitter);
                // Exactly two leading fields are expected: bits per pixel and gamma.
                if (rangeDataEntries == null || rangeDataEntries.Length != 2)
                {
                    throw new Exception("LUTSettings::parseFromString: Invalid LUT data format.");
                }

                int bitsPerPxl = Int32.Parse(rangeDataEntries[0].Trim());
                int gamma = Int32.Parse(rangeDataEntries[1].Trim());
                NumberLine originalRanges = NumberLine.parseFromString(inputString);
                NumberLine mappedRanges = NumberLine.parseFromString(mappedString);
                if (originalRanges != null && mappedRanges != null)
                {
                    if (originalRanges.getCurrentNumOfValues() != mappedRanges.getCurrentNumOfValues())
                    {
                        throw new Exception("NumberLine::parseFromString: Number of visible bars mismatch.");
                    }
                    // More than 4 points is rejected, matching the 4 that the constructors pass to
                    // NumberLine.
                    if (originalRanges.getMaxNumOfValues() > 4)
                    {
                        throw new Exception("NumberLine::parseFromString: Number of max. num values exceeded.");
                    }
                    
                    // Gamma is taken as written, without clamping to kGammaMin..kGammaMax.
                    LUTSettings newInstance = new LUTSettings(bitsPerPxl, configId);
                    newInstance._gamma = gamma;
                    newInstance._ranges.copyValues(originalRanges);
                    newInstance._mappedRanges.copyValues(mappedRanges);
                    newInstance._ranges.setSorted(true);
                    newInstance._mappedRanges.setSorted(false);
                    newInstance._softwareGain = oldGain;
                    return newInstance;
                }
                throw new Exception("NumberLine::parseFromString: Invalid LUT bar ranges.");
            }
            string replacement2 = "";
            values = values.Replace("{", replacement2).Replace("}", replacement2);
            char[] separator = {','};
            string[] entries = values.Split(separator);
            
            // Six fields: bits, input min and max, output min and max, then gamma.
            // "{8,10,240,0,255,100}" maps input 10..240 to 0..255 at gamma 1.00, and the gain is
            // nominal.
            if (entries != null && entries.Length == 6)
            {
                int bitsPerPxl = Int32.Parse(entries[0].Trim());
                int rangeLeftMin = Int32.Parse(entries[1].Trim());
                int rangeLeftMax = Int32.Parse(entries[2].Trim());
                int mappedRangeLeftMin = Int32.Parse(entries[3].Trim());
                int mappedRangeLeftMax = Int32.Parse(entries[4].Trim());
                int gamma = Int32.Parse(entries[5].Trim());
                LUTSettings newSettings = new LUTSettings(bitsPerPxl, configId);
                newSettings._gamma = gamma;
                int maxCounts = (1 << bitsPerPxl) - 1;
                // Existing values are invalidated, then the bounds are set to 0..maxCounts and the
                // two parsed points are appended in order.
                newSettings._ranges.invalidateValues();
                newSettings._ranges.setMinMaxValues(0, maxCounts);
                newSettings._ranges.appendNewValue(rangeLeftMin);
                newSettings._ranges.appendNewValue(rangeLeftMax);
                newSettings._mappedRanges.invalidateValues();
                newSettings._mappedRanges.setMinMaxValues(0, maxCounts);
                newSettings._mappedRanges.appendNewValue(mappedRangeLeftMin);
                newSettings._mappedRanges.appendNewValue(mappedRangeLeftMax);
                newSettings._ranges.setSorted(true);
                newSettings._mappedRanges.setSorted(false);
                newSettings._softwareGain = GainFunction.kGainNominalValue;
                result = newSettings;
            }
            else
            {
                throw new Exception("LUTSettings::parseFromString: Error: Invalid number of values.");
            }

            return result;
        }
        
        /// <summary>
        /// Given initial bit resolution and a new target bit resolution, convert all 
        /// input values of the number line from old bit resolution to the new bit resolution
        /// and return a new instance of the NumberLine with the converted values.
        /// @param range The number line to convert.
        /// @param oldBitsPerPxl The input old bit resolution.
        /// @param newBitsPerPxl The target new bit resolution to convert to.
        /// @return A new NumberLine instance with bit converted range values.
        /// </summary>
        public static NumberLine toNewBitDepth(NumberLine range, int oldBitsPerPxl, int newBitsPerPxl)
        {
            int i;
            // Works on a clone; the given line is left unchanged.
            NumberLine newNumberLine = range.clone();
            
            for (i = 0; i < range.getCurrentNumOfValues(); i += 1)
            {
                int val = LUTSettings.toNewBitDepth(range.getValue(i), oldBitsPerPxl, newBitsPerPxl);
                newNumberLine.setValue(i, val);
            }
            return newNumberLine;
        }
        
        /// <summary>
        /// Given initial bit resolution and a new target bit resolution, convert the input count value
        /// presented with an initial bit resolution and return the converted count value presented with a
        /// new target bit resolution.
        /// @param value The input value to convert from
        /// @param oldBitsPerPxl The initial original bit resolution
        /// @param newBitsPerPxl the target bit resolution to convert the input value to
        /// @return The converted count value presented with a new target bit resolution.
        /// </summary>
        public static int toNewBitDepth(int value, int oldBitsPerPxl, int newBitsPerPxl)
        {
            // Same bit resolution, no changes
            if (oldBitsPerPxl == newBitsPerPxl)
            {
                return value;
            }
        
            int newCounts = (1 << newBitsPerPxl) - 1;
            int oldBitsMax = (1 << oldBitsPerPxl) - 1;
            // Use doubles for simplifying math expressions
            double ratio = newCounts / ((double)oldBitsMax);
            // Going from 8 to 10 bits, the ratio is 1023/255 ≈ 4.012, so 128 gives floor(513.5) =
            // 513.
            int newBitsBasedVal = Math.Min(Math.Max((int)Math.Floor(value * ratio), 0), newCounts);
            
            // Due to the fact that we use integer values, i.e. no decimal parts, this will cause
            // the original value and the converted value to mismatch by one step value. This inacqurency is
            // compensated by post processing, shifting the value to an optimum valid range where the value
            // sits closer to the original value.
            double oldEquiv = oldBitsMax / ((double)newCounts) * newBitsBasedVal;
            int oldESuccVal = (int)Math.Floor(oldEquiv);
            
            // Only when going up and the result maps back below the input: 513 maps back to
            // 127.87, floored to 127 < 128, so floor(4.012 × 0.5) = 2 is added, giving 515.
            if (newBitsPerPxl > oldBitsPerPxl && oldESuccVal < value)
            {
                return Math.Min(Math.Max((int)Math.Floor(ratio * 0.5) + newBitsBasedVal, 0), newCounts);
            }
            // No optimal changes, return immediately
            return newBitsBasedVal;
        }

        private int mulAndRound(int value, double multiplier)
        {
            // Floors rather than rounds: 2.9 gives 2 and -0.5 gives -1.
            return (int)Math.Floor(value * multiplier);
        }

        private int clampToMaxRange(int value, int bitsPerPxl)
        {
            // Keeps the value in 0..2^bitsPerPxl - 1; 8 bits gives 0..255.
            return Math.Min(Math.Max(0, value), (1 << bitsPerPxl) - 1);
        }

        /// <summary>
        /// Returns the first level in a small window around the scaled value that
        /// Module1.RescaleLevel maps back to expectedLo. If none does, it returns the scaled value
        /// itself.
        /// </summary>
        private int toExactHighBitDepth(int expectedLo, int loBpp, int highBpp)
        {
            uint i;
            int loVal1, loVal2, loVal3;
            double loRatio;
            double dHiMax, dLoMax;
            dLoMax = (1 << loBpp) - 1;
            loRatio = 1.0 / dLoMax;
            
            int hiMax = (1 << highBpp) - 1;
            dHiMax = hiMax;
            
            // From 8 to 10 bits with expectedLo 128, the window is 509..517 around 513.
            loVal1 = (int)((expectedLo - 1) * loRatio * dHiMax);
            loVal2 = (int)((expectedLo + 0) * loRatio * dHiMax);
            loVal3 = (int)((expectedLo + 1) * loRatio * dHiMax);

            // Clamping keeps the window inside 0..hiMax, so expectedLo 0 starts the scan at 0.
            loVal1 = Math.Min(Math.Max(0, loVal1), hiMax);
            loVal2 = Math.Min(Math.Max(0, loVal2), hiMax);
            loVal3 = Math.Min(Math.Max(0, loVal3), hiMax);

            uint qx = (uint)loVal1;
            Module1.RescaleLevel(qx, highBpp, loBpp);
            Module1.RescaleLevel((uint)loVal2, highBpp, loBpp);
            Module1.RescaleLevel((uint)loVal3, highBpp, loBpp);

            for (i = (uint)loVal1; i <= (uint)loVal3; i += 1)
            {
                if ((int)Module1.RescaleLevel(i, highBpp, loBpp) == expectedLo)
                {
                    return (int)i;
                }
            }
            return loVal2;
        }

        private void rangeToHigherBitDepth(int loBpp, int hiBpp, NumberLine range)
        {
            int i;
            for (i = 0; i < range.getCurrentNumOfValues(); i += 1)
            {
                range.setValue(i, toExactHighBitDepth(range.getValue(i), loBpp, hiBpp));
            }
            // The bounds move to the new depth's full range after the values are converted.
            range.setMinMaxValues(0, (1 << hiBpp) - 1);
        }

        private void rangeToLowerBitDepth(int oldBpp, int newBpp, NumberLine range)
        {
            int i;
            int newMax = (1 << newBpp) - 1;
            int newVal; double f;
            // Floors without the nudge used when going up: from 10 to 8 bits, 512 maps to 127 and
            // 4 maps to 0.
            double multi = ((double) newMax) / (((double) (1 << oldBpp)) - 1);
            
            for (i = 0; i < range.getCurrentNumOfValues(); i += 1)
            {
                f = Math.Floor(range.getValue(i) * multi);
                newVal = Math.Min(Math.Max(0, (int)f), newMax);
                range.setValue(i, newVal);
            }
            range.setMinMaxValues(0, newMax);
        }

        private ushort[] allocateLUT()
        {
            return new ushort[1 << this._bitsPerPixel];
        }

        /// <summary>
        /// The gain function is only a cache of _softwareGain, which getGainFunction builds or
        /// updates.
        /// </summary>
        private string _configId;
        private GainFunction _gainFunction;
        private NumberLine _ranges;
        private NumberLine _mappedRanges;
        private int _bitsPerPixel;
        private int _gamma;
        private int _softwareGain;

        public static int kGammaScale;
        public static int kGammaMin;
        public static int kGammaMax;
        public static int kGammaOne;
        public static int kInvalidGain;
        public static string kSwSettingsTag;

        /// <summary>
        /// Gamma is stored ×100, so 30..300 is 0.30..3.00 and 100 is linear. These statics are
        /// public and writable.
        /// </summary>
        static LUTSettings()
        {
            kInvalidGain = -1;
            kGammaMax = 300;
            kGammaMin = 30;
            kGammaScale = 100;
            kGammaOne = 100;
            kSwSettingsTag = "IMGS";
        }
    }
}
