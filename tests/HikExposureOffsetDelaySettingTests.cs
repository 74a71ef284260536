/*
 * Checks that lists of HikExposureOffsetDelaySetting format as pairs of exposure and offset delay
 * with two decimals and parse back to the same values. It also checks that empty text gives a
 * default list of three and that malformed pairs are skipped.
 */
using System.Collections.Generic;
using Xunit;

namespace IXVAVIO.Tests
{
    public class HikExposureOffsetDelaySettingTests
    {
        [Fact]
        public void settingsSurviveFormatAndParse()
        {
            List<HikExposureOffsetDelaySetting> settings = new List<HikExposureOffsetDelaySetting>
            {
                new HikExposureOffsetDelaySetting(1, 10.1),
                new HikExposureOffsetDelaySetting(250, -2.25)
            };
            string text = HikExposureOffsetDelaySetting.settingsToString(settings);
            Assert.Equal("(1; 10.10), (250; -2.25)", text);

            List<HikExposureOffsetDelaySetting> parsed = HikExposureOffsetDelaySetting.parseFromString(text);
            Assert.Equal(2, parsed.Count);
            Assert.Equal(250u, parsed[1].getExposureUs());
            Assert.Equal(-2.25, parsed[1].getOffsetDelayUs());
        }

        [Fact]
        public void emptyTextGivesDefaultsAndBrokenPairsAreSkipped()
        {
            Assert.Equal(3, HikExposureOffsetDelaySetting.parseFromString("").Count);
            // Only (3; 4.5) has both a numeric exposure and a delay, so a single setting remains.
            Assert.Single(HikExposureOffsetDelaySetting.parseFromString("(x; 1), (2), (3; 4.5)"));
        }
    }
}
