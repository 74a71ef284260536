using System;
using System.Diagnostics;
using System.Reflection;

namespace IXVAVIO
{
    // Version of the program: major.minor.build.revision, read from the program's file version
    public class Version
    {
        private int[] _numbers;

        public Version(string version)
        {
            _numbers = new int[4];
            string[] parts = (version ?? "").Split('.');
            for (int i = 0; i < _numbers.Length && i < parts.Length; i++)
            {
                int.TryParse(parts[i].Trim(), out _numbers[i]);
            }
        }

        public static Version getRunningProgramVersion()
        {
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            return new Version(versionInfo.FileVersion);
        }

        // The version written to the settings
        public static string getAppConfigSwVersionString()
        {
            return getRunningProgramVersion().ToString();
        }

        // Start of the software version lines of the diagnostic log (has no lower case 'v')
        public static string getSoftwarePrefix()
        {
            // This prefix is used both to write and to recognize log lines. It must contain no
            // lower-case 'v', because parseFromLine takes the first 'v' as the version marker.
            return "Capture-H SW ";
        }

        public string getMajorMinorProgramVersion()
        {
            return _numbers[0] + "." + _numbers[1];
        }

        // Grows with every major or minor upgrade
        public int getMajorMinorVersionAsInt()
        {
            // 2.5 gives 2005. A minor of 1000 or more would collide with the next major: 1.1000
            // equals 2.0.
            return _numbers[0] * 1000 + _numbers[1];
        }

        public override string ToString()
        {
            return string.Join(".", _numbers);
        }
    }
}
