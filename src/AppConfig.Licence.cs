using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace IXVAVIO
{
    // Trial period and registration data of the installation. The trial's secret key is the vendor's RSA signature of
    // the trial length of the installation, and a registration code the vendor's signature of this machine's system
    // id and the registration fields; the program holds only the vendor's public key.
    public partial class AppConfig
    {
        public static readonly string REGISTER_CODE = "REGISTER_CODE";

        private static readonly string kVendorPublicKey =
            "<RSAKeyValue><Modulus>1CHHzwdMfT1SGSMFlHu0NBbgPpwY5uT9tx5v0nQwblUdtm0OJeJ/eKusCw2BSB9h812ejbKEGYiYYOE97Y/lyL5bJqHxc8I0OV7TUg9Vri/uQgfPPoTsN/gj" +
            "v5nLYLbxC6opDX5r3GiC244xBMFIyTX8Wq5bsRc4qRm8o4WcaxEXpF1tU8LxMnt/IR5huxyWv39rQ6DmhD1HFuy9OrOLkXePD1GiaKf2jSbL+/AyoS2WglsK" +
            "+oZzGkYDW9i0Z75JIRSUNKLfLUyGEwC8EmOoOFlfpSRjNb8WMGIfQ6j3zKRIK+oNyFU+Qedd9h/smmYAtXLFHrOaYyAL+ldYi7+LMw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        // SHA-256 of the vendor's service password
        private static readonly string kServicePasswordHash = "3b3204dc22fbb5b7ee624d3b3d9123cffaaa8ed2eb9dcbf18e578b0a85f84ff4";

        // Length of the trial period in days; 0 means no trial
        public int getTrialPeriodLengthInDays()
        {
            // A missing or negative length counts as 0, i.e. no trial.
            return Math.Max(readInt("TRIAL_PERIOD_LENGTH_DAYS", 0), 0);
        }

        // Key of the trial state: the vendor's signature of the trial length; empty when it is missing or does not
        // match the length, i.e. the installation's integrity is broken
        public string getTrialPeriodSecretKey()
        {
            string key = readString("TRIAL_PERIOD_SECRET_KEY", string.Empty);
            // The signed text is "TRIAL_PERIOD_LENGTH_DAYS=<days>", e.g.
            // "TRIAL_PERIOD_LENGTH_DAYS=30". Changing the length in the configuration invalidates
            // the existing key.
            return isSignedByVendor("TRIAL_PERIOD_LENGTH_DAYS=" + getTrialPeriodLengthInDays(), key) ? key : string.Empty;
        }

        // 0 registered; 1 no registration code; 2 the installation's licence data is broken;
        // 3 the system id of this machine is unknown; 4 the registration code does not match
        public int CheckSysID()
        {
            // Broken trial data is checked first. It gives 2 even when a valid registration code
            // is present.
            if (getTrialPeriodLengthInDays() > 0 && string.IsNullOrWhiteSpace(getTrialPeriodSecretKey()))
            {
                return 2;
            }
            string sysId = getSystemId();
            if (string.IsNullOrWhiteSpace(sysId))
            {
                return 3;
            }
            string code = ReadSetting(REGISTER_CODE, null, true);
            if (string.IsNullOrWhiteSpace(code))
            {
                return 1;
            }
            return isSignedByVendor(getRegistrationData(sysId), code) ? 0 : 4;
        }

        private static bool isSignedByVendor(string data, string signature)
        {
            try
            {
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(kVendorPublicKey);
                    // The signature is stored as base64. A malformed signature or a failed
                    // verification counts as not signed rather than throwing.
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(data), CryptoConfig.MapNameToOID("SHA256"), Convert.FromBase64String(signature.Trim()));
                }
            }
            catch (FormatException)
            {
                return false;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        // True when this machine's system id can be read
        public bool checkSysIdExe()
        {
            return !string.IsNullOrWhiteSpace(getSystemId());
        }

        // The service password of the hidden service functions
        public bool CheckAccess(string password)
        {
            using (SHA256 sha = SHA256.Create())
            {
                // A null password is hashed as the empty string.
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? ""));
                // Compared as hex without dashes, ignoring case.
                return BitConverter.ToString(hash).Replace("-", "").Equals(kServicePasswordHash, StringComparison.OrdinalIgnoreCase);
            }
        }

        // Identifier of this machine, given to the vendor to get a registration code
        public string getSystemId()
        {
            string machineIdFile = "/etc/machine-id";
            // Falls back to the machine name where /etc/machine-id does not exist.
            string id = File.Exists(machineIdFile) ? File.ReadAllText(machineIdFile).Trim() : Environment.MachineName;
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(id));
                // Only the first 10 hash bytes are used, giving 20 uppercase hex characters.
                return BitConverter.ToString(hash, 0, 10).Replace("-", "");
            }
        }

        // What the registration code signs: the system id and the registration fields
        private string getRegistrationData(string sysId)
        {
            // The system id and the fields are joined by '\n' in this fixed order, with missing
            // fields as empty lines. Changing the order or any field invalidates existing codes.
            StringBuilder sb = new StringBuilder(sysId);
            foreach (string key in new string[] { REGISTER_FIRSTNAME, REGISTER_LASTNAME, REGISTER_EMAIL, REGISTER_PHONE, REGISTER_COMPANY, REGISTER_INFO })
            {
                sb.Append('\n').Append(ReadSetting(key, null, true) ?? "");
            }
            return sb.ToString();
        }
    }
}
