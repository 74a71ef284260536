/*
 * Checks the localized string resources against the source code. The test walks up from the test's
 * base folder to the folder that holds src/Capture.csproj. It collects the literal keys passed to
 * the lookup methods in every source file, adds keys built from enum names and locale codes, and
 * requires a non-blank English text for each. Each non-English supported locale must then have
 * exactly the same keys as the invariant resource set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using Xunit;

namespace IXVAVIO.Tests
{
    public class DranoRioStringsTests
    {
        // Every key that the program's sources look up, literally or built from an enum, has an English text
        [Fact]
        public void everyKeyTheCodeLooksUpHasAText()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "src", "Capture.csproj")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            // Captures the first string literal argument of a lookup call, and also the second one
            // when two literals come first; calls whose first argument is not a literal are not
            // matched.
            Regex lookup = new Regex("(?:getLocalizedString|localize|CaptionKey|MessageKey|ShowConfigErrorDialog)\\(\\s*\"(\\w+)\"\\s*(?:\\)|,\\s*\"(\\w+)\"|,)");
            List<string> keys = new List<string>();
            foreach (string file in Directory.GetFiles(Path.Combine(dir, "src"), "*.cs", SearchOption.AllDirectories))
            {
                foreach (Match m in lookup.Matches(File.ReadAllText(file)))
                {
                    keys.Add(m.Groups[1].Value);
                    if (m.Groups[2].Success)
                    {
                        keys.Add(m.Groups[2].Value);
                    }
                }
            }
            foreach (string name in Enum.GetNames(typeof(GridLine.NameRenderPos))) keys.Add("NameRenderPos" + name);
            foreach (string name in Enum.GetNames(typeof(GridHudSettings.Position))) keys.Add("Position" + name);
            foreach (string name in Enum.GetNames(typeof(SerialEventTriggerPolicy))) keys.Add("SerialTrigger" + name);
            foreach (LocaleName locale in ActiveLocale.getSupportedLocales()) keys.Add("Locale_" + locale.getCultureCode());

            ResourceManager strings = new ActiveLocale().getLocalizedResources();
            // With 250 keys or fewer the test fails, so a pattern that matches nothing cannot pass
            // with an empty list.
            Assert.True(keys.Count > 250);
            Assert.Empty(keys.FindAll(key => string.IsNullOrWhiteSpace(strings.GetString(key))));

            // Each language that the program offers has a translation of every English text, under the same keys
            Func<CultureInfo, string[]> keysOf = culture => strings.GetResourceSet(culture, true, false).Cast<DictionaryEntry>().Select(entry => (string)entry.Key).OrderBy(key => key).ToArray();
            foreach (LocaleName locale in ActiveLocale.getSupportedLocales())
            {
                if (!new ActiveLocale(locale.getCultureCode()).isEnglishLocale())
                {
                    Assert.Equal(keysOf(CultureInfo.InvariantCulture), keysOf(new CultureInfo(locale.getCultureCode())));
                }
            }
        }
    }
}
