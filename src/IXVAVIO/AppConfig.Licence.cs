using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace IXVAVIO
{
    // Trial period and registration data of the installation. A registration code is the vendor's RSA signature
    // of this machine's system id and the registration fields; the program holds only the vendor's public key.
    public partial class AppConfig
    {
        public static readonly string REGISTER_CODE = "REGISTER_CODE";

        private static readonly string kVendorPublicKey =
            "<RSAKeyValue><Modulus>mGV6Cv2CJasQWjwO5x+18kD2xapIM9a/4wONmPKmWHYd0zY/OGdHIHRzFG9X2QbEsRaW18byUtbBL0JQXCRi5b5r4Ze3YNfvQq3RR/Dbk0mIlntQe" +
            "ge9YTBB/SkuCJXiNgptr8uxkhaX6CkxfHAr87iRK3L/LfjmISjXdXnD3SUoIpuszw3q1CKZNfufOvjcJY7HqD4RkO8Kkvr6qwvlM+SjXwWtsM/4L2rgLNJTynqSaFLhPQYsn" +
            "BL2uZJCq685T8VAY8XMYe7o8dQ7cbVOaP7qgjF7r9LCll3I+yKWOABthM+7KnGTeN9i5R+6q8L9yCHZhA3OgObSedHlx4bRCQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        // SHA-256 of the vendor's service password
        private static readonly string kServicePasswordHash = "3b3c109b060af36e20ca6f875fa44feeb0fa5af5e5bffc53ecf5c2cb495ec72b";

        // Length of the trial period in days; 0 means no trial
        public int getTrialPeriodLengthInDays()
        {
            return Math.Max(readInt("TRIAL_PERIOD_LENGTH_DAYS", 0), 0);
        }

        // Key of the trial state; empty means the installation's integrity is broken
        public string getTrialPeriodSecretKey()
        {
            return readString("TRIAL_PERIOD_SECRET_KEY", string.Empty);
        }

        // 0 registered; 1 no registration code; 2 the installation's licence data is broken;
        // 3 the system id of this machine is unknown; 4 the registration code does not match
        public int CheckSysID()
        {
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
            try
            {
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(kVendorPublicKey);
                    byte[] data = Encoding.UTF8.GetBytes(getRegistrationData(sysId));
                    return rsa.VerifyData(data, CryptoConfig.MapNameToOID("SHA256"), Convert.FromBase64String(code.Trim())) ? 0 : 4;
                }
            }
            catch (FormatException)
            {
                return 4;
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
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? ""));
                return BitConverter.ToString(hash).Replace("-", "").Equals(kServicePasswordHash, StringComparison.OrdinalIgnoreCase);
            }
        }

        // Identifier of this machine, given to the vendor to get a registration code
        public string getSystemId()
        {
            string machineIdFile = "/etc/machine-id";
            string id = File.Exists(machineIdFile) ? File.ReadAllText(machineIdFile).Trim() : Environment.MachineName;
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(id));
                return BitConverter.ToString(hash, 0, 10).Replace("-", "");
            }
        }

        // What the registration code signs: the system id and the registration fields
        private string getRegistrationData(string sysId)
        {
            StringBuilder sb = new StringBuilder(sysId);
            foreach (string key in new string[] { REGISTER_FIRSTNAME, REGISTER_LASTNAME, REGISTER_EMAIL, REGISTER_PHONE, REGISTER_COMPANY, REGISTER_INFO })
            {
                sb.Append('\n').Append(ReadSetting(key, null, true) ?? "");
            }
            return sb.ToString();
        }
    }
}
