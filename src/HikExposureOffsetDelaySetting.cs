using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace IXVAVIO
{
    /**
     * Wrapper object for FPN/PRNU exposure, offset delay definitions that are used to
     * acquire correct calibration data for each different: exposure, offset delay setting.
     */
    public class HikExposureOffsetDelaySetting
    {



        private double _offsetDelayUs;

        private uint _exposureUs;


        public HikExposureOffsetDelaySetting(uint exposureUs, double offsetDelayUs)
        {
            _offsetDelayUs = offsetDelayUs;
            _exposureUs = exposureUs;
        }

        /// <summary>
        /// Zero exposure and zero offset delay.
        /// </summary>
        public HikExposureOffsetDelaySetting()
        {
            _offsetDelayUs = 0;
            _exposureUs = 0;
        }


        public double getOffsetDelayUs()
        {
            return _offsetDelayUs;
        }


        public uint getExposureUs()
        {
            return _exposureUs;
        }


        public override string ToString()
        {
            // Invariant "F2" output is the form parseFromString reads back, but only to two
            // decimals: 10.127 round-trips as 10.13.
            return "(" + _exposureUs + "; " + _offsetDelayUs.ToString("F2", CultureInfo. InvariantCulture ) + ")";
        }


        public static List<HikExposureOffsetDelaySetting> parseFromString(string settings)
        {
            List<HikExposureOffsetDelaySetting> pairs = new List<HikExposureOffsetDelaySetting>();
            // Null, empty or whitespace-only input yields the default pairs below, but non-blank
            // input with no valid pair yields an empty list.
            if (!String.IsNullOrWhiteSpace(settings))
            {
                CultureInfo compTo = System.Globalization.CultureInfo.InvariantCulture;

                // Entries are split on commas first, so no comma ever reaches the number parse
                // even though AllowThousands is set.
                foreach (string pair in settings.Split(','))
                {
                    if (!String.IsNullOrWhiteSpace(pair))
                    {
                        // Always come in (x; double) pairs
                        string newPair = pair.Trim();
                        // Parentheses become spaces so "(1; 11.3)" parses as "1" and "11.3" after
                        // trimming; entries without exactly one ';' or with a bad number are
                        // dropped.
                        newPair = newPair.Replace('(', ' ').Replace(')', ' ');
                        string[] splitPairs = newPair.Split(';');
                        if (splitPairs.Length == 2)
                        {
                            uint exp = 0;
                            if (UInt32.TryParse(splitPairs[0].Trim(), out exp))
                            {
                                double dDummy = 0;
                                // Invariant culture keeps '.' as the decimal point regardless of
                                // the thread culture, matching the "F2" format from ToString.
                                if (Double.TryParse(splitPairs[1].Trim(),
                                    NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign |
                                    NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingWhite |
                                    NumberStyles.AllowThousands | NumberStyles.AllowExponent, compTo, out dDummy))
                                {
                                    HikExposureOffsetDelaySetting setting = new HikExposureOffsetDelaySetting(exp, dDummy);
                                    pairs.Add(setting);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // As above - return default backup settings
                return HikExposureOffsetDelaySetting.parseFromString("(1; 11.3), (2; 10.3), (3; 9.3)");
            }

            return pairs;
        }

        /**
         * A function that returns the currently as good as exposure time and
         * offset delay combinnations as can be determined from client tests at
         * the time of writing.
         * 
         * As such, values may vary or be subject to change at any time as new
         * information is presented and integrated into a new codebase in the
         * future.
         * 
         * @param cameraModel: Full model number of the camera on which this
         * software is currently executing.
         * @return List of exposure, offset delay setting pairs in the same
         * format as the registry setting supports ("(1; 10.0)" format)
         * 
         */
        public static List<HikExposureOffsetDelaySetting> getDefaultExposureOffsetDelaySettingsByCamera(string cameraModel)
        {
            return HikExposureOffsetDelaySetting.parseFromString(getDefaultExposureOffsetDelaySetting(cameraModel));
        }


        /**
         * As above, but with the returned exposure offset delay settings in pair format
         * where each is separated by comma.
         */
        public static string getDefaultExposureOffsetDelaySetting(string cameraModel)
        {
            // A null model, or one ending in neither suffix, gets the same values as "GM"; the
            // suffix match is case-sensitive.
            if (cameraModel != null)
            {
                if (cameraModel.EndsWith("GM"))
                {
                    return "(1; 11.3), (2; 10.3), (3; 9.3)";
                }
                else if (cameraModel.EndsWith("UM"))
                {
                    return "(1; 10.1), (2; 9.1), (3; 8.1)";
                }
            }
            return "(1; 11.3), (2; 10.3), (3; 9.3)";
        }


        public static string settingsToString(List<HikExposureOffsetDelaySetting> settings)
        {
            if (settings != null)
            {
                string ret = "";
                foreach ( HikExposureOffsetDelaySetting setting in settings)
                {
                    // The separator goes in only after the first entry, so two settings give "(1;
                    // 11.30), (2; 10.30)"; a null or empty list gives an empty string.
                    if (!String.IsNullOrWhiteSpace(ret))
                    {
                        ret += ", ";
                    }
                    ret += setting.ToString();
                }
                return ret;
            }
            return String.Empty;
        }

    }
}
