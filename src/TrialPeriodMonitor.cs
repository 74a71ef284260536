/*
 * Enforces a time-limited trial by keeping a TrialPeriodInfo encrypted and signed in a
 * machine-wide isolated storage file. At startup checkAndMemorizeStartOfTrialPeriod creates the
 * file when it is missing, or writes a fresh state when the running major/minor version is higher
 * than the saved one. loadTrialPeriodState then reads the file into _periodInfo, rejects a clock
 * set back, applies the configured length and updates the elapsed time. saveTrialPeriodState
 * writes the advanced state on exit unless the program is registered. Any failure to read or
 * verify the file sets _bDataPoisoned, after which the trial counts as expired with 0 days left
 * and nothing is saved.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace IXVAVIO
{
    public partial class TrialPeriodMonitor
    {

        /// <summary>
        /// Its UTF-8 bytes are the salt for key derivation; changing it makes every existing data
        /// file fail verification.
        /// </summary>
        private static string kMessage      = "DranoRio";
        /// <summary>
        /// Folder and file names inside isolated storage; renaming either means the old file is no
        /// longer found and loading starts a new trial file.
        /// </summary>
        private static string kFolderPath   = "Beeph8ahvaehohgu";
        private static string kDataFileName = "Ohw5chasharupiej.dat";

        // The lesser known Unix '/' is more likely to work than '\\' (or IO.Path.PathSeparator)
        private static string kDataFilePathName =
            kFolderPath + @"/" +
            kDataFileName;


        private MessageBundle        _messages;
        private TrialPeriodInfo      _periodInfo;
        /// <summary>
        /// Message of the exception caught while reading the file; stays empty until a read fails.
        /// </summary>
        private String               _osLastErrorMessage;
        /// <summary>
        /// When true, isOnTrialPeriod reports false and saveTrialPeriodState writes nothing.
        /// </summary>
        private Boolean              _bRegistered;
        /// <summary>
        /// Set only by decryptTrialStateFrom on failure and never cleared here; afterwards the
        /// trial counts as expired, days left is 0 and saving is skipped.
        /// </summary>
        private Boolean              _bDataPoisoned;


        public TrialPeriodMonitor(MessageBundle pBundle)
        {
            _messages           = pBundle;
            // Zero-length placeholder until loadTrialPeriodState replaces it, so queries before
            // loading report no trial.
            _periodInfo         = new TrialPeriodInfo(0);
            _osLastErrorMessage = String.Empty;
            _bRegistered        = false;
            _bDataPoisoned      = false;
        }


        // Run on program startup. Write state file if does not exist.
        public void checkAndMemorizeStartOfTrialPeriod(
            AppConfig                    config,
            ValueType                    startTimeOverride) {

            IsolatedStorageFile   isoFile;
            int                   allowedTrialLengthDays;
            string                trialPeriodSecretKey;

            // A length of 0 or less disables the trial, and then storage is not touched at all.
            allowedTrialLengthDays = config.getTrialPeriodLengthInDays();

            if(allowedTrialLengthDays > 0) {

                trialPeriodSecretKey = config.getTrialPeriodSecretKey();  

                // Without a key nothing can be encrypted or verified, so the method throws before
                // opening storage.
                if (String.IsNullOrWhiteSpace(trialPeriodSecretKey)) {                    

                    String msg10 = "TrialPeriodErrorIntegrityBroken";
                    throw new SecurityException(_messages.getLocalizedString(msg10));
                }
            


                // Store is scoped to the machine and assembly, so all users of this assembly on
                // the machine share one file.
                isoFile = IsolatedStorageFile.GetMachineStoreForAssembly();                

                try {
                    if(!isoFile.DirectoryExists(kFolderPath)) { 
                        isoFile.CreateDirectory(kFolderPath);
                    }

                    // Not yet created. -> New trial period to start.
                    if(!isoFile.FileExists(kDataFilePathName)) {
                        // Side effect: Truncates, if file exists, no need to delete the old one.
                        var dataFileStream = isoFile.CreateFile(kDataFilePathName);
                        // Fresh state for the configured length; encryptTrialStateTo closes the
                        // new stream.
                        var periodInfoNew  = new TrialPeriodInfo(allowedTrialLengthDays);
                        encryptTrialStateTo(periodInfoNew, trialPeriodSecretKey, dataFileStream);
                    } else {
                        // If the file cannot be verified, this throws a SecurityException and
                        // poisons the monitor, so an altered file is never overwritten here.
                        var periodInfo = decryptTrialStateFrom(isoFile, trialPeriodSecretKey);

                        // Only a strictly higher major/minor number resets the countdown; the same
                        // version or a downgrade keeps the saved state.
                        if (shouldResetTrialCountdown(periodInfo)) {
                            Log.log("Detected SW version number change...");
                            var periodInfoNew  = new TrialPeriodInfo(allowedTrialLengthDays);
                            // Opens the existing file; encryptTrialStateTo truncates it to zero
                            // length before writing.
                            encryptTrialStateTo(periodInfoNew, trialPeriodSecretKey, isoFile.OpenFile(kDataFilePathName, FileMode.Open));
                        }
                    }
                    

                } finally {
                    // Closes the store on every path, including when decryption throws.
                    isoFile.Close();
                }
            }
        }


        // Returns object only on success.
        // Set '_periodInfo' on successful trial data read.
        public TrialPeriodInfo loadTrialPeriodState(AppConfig config) {
            // Throws a SecurityException when the key is blank, the file cannot be created or
            // verified, or the clock has gone backwards.
            IsolatedStorageFile     isoFile;
            int                     allowedDuration;
            string                  trialPeriodSecretKey;
            TrialPeriodInfo         periodInfo;

            allowedDuration = config.getTrialPeriodLengthInDays();
            // Trial disabled: a zero-length state replaces _periodInfo without any storage access,
            // so isOnTrialPeriod reports false.
            if (allowedDuration <= 0) {
                periodInfo = new TrialPeriodInfo(0);
                _periodInfo = periodInfo;
                return periodInfo;
            }
            
            isoFile  = IsolatedStorageFile.GetMachineStoreForAssembly();

            if (isoFile.FileExists(kDataFilePathName) == false) {
                // Creates the first state file through its own store handle; this throws if the
                // key is blank.
                checkAndMemorizeStartOfTrialPeriod(config, null);
            }

            try {

                trialPeriodSecretKey = config.getTrialPeriodSecretKey();
                // The second FileExists check covers the case where creation did not produce a
                // file; a blank key or a missing file both lead to the integrity error below.
                if(!string.IsNullOrWhiteSpace(trialPeriodSecretKey) && isoFile.FileExists(kDataFilePathName)) {
                    _periodInfo = decryptTrialStateFrom(isoFile, trialPeriodSecretKey);
                    
                    // Set allowed period length and test for clock if passes tests.
                    var timeNow             = DateTime.Now;


                    var progLastCloseTime = _periodInfo.getProgLastCloseTime();


                    // Allows up to two hours of backward drift. Example: closed at 10:00 and now
                    // 07:30 gives -2.5 h and is rejected; now 08:30 gives -1.5 h and is accepted.
                    if( isClockRunningBackwards(progLastCloseTime, timeNow) ) {
                        // The loaded state stays in _periodInfo but is invalidated before the
                        // exception reaches the caller.
                        _periodInfo.invalidate();
                        throw getLocalizedException("TrialPeriodErrorClockRunsBackwards");                        
                    }

                    // The configured length overrides whatever length was stored in the file.
                    _periodInfo.setAllowedTrialLengthDays(allowedDuration); 

                    var timeAsOfNow = DateTime.Now;
                    _periodInfo.updateElapsedTrialTime(timeAsOfNow);

                    return _periodInfo;
                    
                } else {
                    // Tell caller that deserialization failed in case of mistrust.

                    _periodInfo = new TrialPeriodInfo(0);   // Initialize to throw

                    // Reached when the key is blank or no file exists even after the creation
                    // attempt.
                    throw getLocalizedException("TrialPeriodErrorIntegrityBroken");                    
                }

            } finally {
                isoFile.Close();
            }
        }


        // Run when program is exiting. Update time_elapsed, write to untrusted storage.
        public void saveTrialPeriodState(AppConfig config) {
            // Writes nothing when the data is poisoned, config is null, the state was not read
            // successfully, or the program is registered.
            IsolatedStorageFile isoFile;
            var periodInfo = _periodInfo;

            if (!_bDataPoisoned && config != null) {

                if (periodInfo != null && periodInfo.wasDeserializationSuccess()) {
                    string trialPeriodSecretKey;
                    DateTime currentTime;

                    if (!_bRegistered) {
                        updateCachedLengthOfTrialPeriodInDays(config);
                        
                        currentTime = DateTime.Now;
                        // Advances the elapsed time to the exit moment, so the next load continues
                        // from there.
                        _periodInfo.updateElapsedTrialTime(currentTime);

                        // Records the running version, so the next startup's version comparison is
                        // made against it.
                        _periodInfo.updateProgramVersion();

                        trialPeriodSecretKey = config.getTrialPeriodSecretKey();
                        isoFile = IsolatedStorageFile.GetMachineStoreForAssembly();

                        try {
                            // FileMode.Open fails if the file has disappeared; the store is still
                            // closed and the exception reaches the caller.
                            encryptTrialStateTo(_periodInfo, trialPeriodSecretKey, isoFile.OpenFile(kDataFilePathName, FileMode.Open));
                        } finally {
                            isoFile.Close();
                        }
                    }
                }
            }
        }


        // Expired if there was an error: '_bDataPoisoned' is true or (used)days > (allowed)length
        public Boolean isTrialPeriodExpired() {
            TrialPeriodInfo periodInfo = _periodInfo;
            
            if (periodInfo != null && !_bDataPoisoned) {
                int        allowedDuration;
                TimeSpan   trialPeriodElapsed;

                allowedDuration      = periodInfo.getAllowedTrialLengthDays();
                trialPeriodElapsed   = getTimeElapsedOfTrialPeriod();

                // Example: with 30 allowed days, 30.2 elapsed is expired while exactly 30.0 is
                // not. The call above also advances the stored elapsed time.
                return trialPeriodElapsed.TotalDays > allowedDuration; 

            } else {
                return true;
            }
        }


        public Boolean isOnTrialPeriod() {
            // Does not read the file; true only when not registered and the allowed length is
            // greater than 0.
            return !_bRegistered && (_periodInfo != null && _periodInfo.getAllowedTrialLengthDays() > 0);
        }


        public TimeSpan getTimeElapsedOfTrialPeriod() {
            if(_periodInfo != null) {                
                var time                    = DateTime.Now;
                // Side effect: every query moves the state's elapsed time forward to now.
                _periodInfo.updateElapsedTrialTime(time);

                return _periodInfo.getTimeElapsedOfTrialPeriod();
            } else {
                return new TimeSpan();
            }
        }


        /// <summary>
        /// A null config sets the length to 0, which turns the trial off; the value stored
        /// afterwards is returned.
        /// </summary>
        public int updateCachedLengthOfTrialPeriodInDays(AppConfig config) {
            if(config != null && _periodInfo != null) {
                _periodInfo.setAllowedTrialLengthDays(
                    config.getTrialPeriodLengthInDays()
                );
                return _periodInfo.getAllowedTrialLengthDays();
            } else if (_periodInfo != null) {
                _periodInfo.setAllowedTrialLengthDays(0);
                return _periodInfo.getAllowedTrialLengthDays();
            } else {
                return 0;
            }
        }
        public int getLengthOfTrialPeriodInDays() {
            if(_periodInfo != null) { 
                return _periodInfo.getAllowedTrialLengthDays();
            } else {
                return 0;
            }
        }
        /// <summary>
        /// Used after registration to copy the configured length into the state.
        /// </summary>
        public void setLengthOfTrialPeriodInDays(int lengthInDays) {
            if (_periodInfo != null) {
                _periodInfo.setAllowedTrialLengthDays(lengthInDays);
            }
        }
        public int getDaysLeftOfTrialPeriod() {
            if(_periodInfo != null && !_bDataPoisoned) {
                var trialAllowedInDays = _periodInfo.getAllowedTrialLengthDays();

                int trialPeriodUsedInDays;
                {
                    var trialPeriodElapsedSpan = getTimeElapsedOfTrialPeriod();
                    // Partial days do not count as used.
                    trialPeriodUsedInDays = 
			(int)Math.Floor(trialPeriodElapsedSpan.TotalDays);
                }
                    
                // Example: 30 allowed and 12.9 elapsed gives floor 12, so 18 left; 45 elapsed
                // would give -15, clamped to 0. At exactly 30.0 elapsed this returns 0 while
                // isTrialPeriodExpired is still false.
                return Math.Max(trialAllowedInDays - trialPeriodUsedInDays, 0);

            } else {
                return 0;
            }
        }


        /// <summary>
        /// Unlike the days-left query, this ignores _bDataPoisoned.
        /// </summary>
        public int getDaysUsedOfTrialPeriod() {
            if (_periodInfo != null) {
                var trialPeriodElapsedSpan = getTimeElapsedOfTrialPeriod();
                return (int)Math.Floor(trialPeriodElapsedSpan.TotalDays);
            } else {
                return 0;
            }
        }


        public void updateElapsedTrialTime(DateTime time) {
            if (_periodInfo != null) {
                _periodInfo.updateElapsedTrialTime( time );
            }
        }


        // Getter and setter of private state
        public Boolean isRegistered() {
            return _bRegistered;
        }
        public void setRegistered(Boolean bRegistered) {
            _bRegistered    = bRegistered;
        }
        public String getTrialPeriodNotice() {
            // The localized text receives the days left as its {0} argument.
            return String.Format( _messages.getLocalizedString("MainTrialPeriodNote"),
                getDaysLeftOfTrialPeriod());
        }
        public String getTrialPeriodExpiredNotice() {
            return _messages.getLocalizedString("MainTrialPeriodExpired");
        }
        public Boolean isDataPoisoned() {
            return _bDataPoisoned;
        }
        public String getOsLastErrorMessage() {
            if(_osLastErrorMessage != null) {
                return _osLastErrorMessage;
            } else {
                return String.Empty;
            }
        }



        // Private methods


        private Boolean shouldResetTrialCountdown(TrialPeriodInfo savedState) {
            // Compares the running version with the version stored in the saved state.
            var runningProgramVersion = Version.getRunningProgramVersion();

            var lastVersionMajorMinor = savedState.getProgFullVersion();

            var savedNumber           = lastVersionMajorMinor.getMajorMinorVersionAsInt();

            // Reset only at upgrades.
            return runningProgramVersion.getMajorMinorVersionAsInt() > savedNumber;
        }
        
        /// <summary>
        /// Only more than two hours of backward movement counts.
        /// </summary>
        private Boolean isClockRunningBackwards (
            DateTime lastProgCloseTime,
            DateTime timeNow) {
            TimeSpan timeElapsed = timeNow - lastProgCloseTime;
            return timeElapsed.TotalHours < -2.0;
        }

        // Writes the state to the stream, encrypted and signed with the secret key; truncates and closes the stream.
        private void encryptTrialStateTo(TrialPeriodInfo info, string secretKey, Stream stream) {
            // Writes a 16-byte IV, then the ciphertext, then a 32-byte HMAC-SHA256;
            // decryptTrialStateFrom depends on exactly these offsets.
            try {
                byte[] data = Encoding.UTF8.GetBytes(info.serialize());
                using (Aes aes = Aes.Create()) {
                    aes.Key = deriveKey(secretKey, "aes");
                    // A new random IV on each write makes identical states encrypt differently;
                    // the IV is stored unencrypted at the front of the file.
                    aes.GenerateIV();
                    byte[] encrypted = aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
                    // The MAC covers both IV and ciphertext, so changing either one fails
                    // verification on read.
                    byte[] signature = sign(secretKey, aes.IV, encrypted);
                    // Truncating first stops a shorter new content from leaving an old tail, which
                    // would otherwise be read as part of the signature.
                    stream.SetLength(0);
                    stream.Write(aes.IV, 0, aes.IV.Length);
                    stream.Write(encrypted, 0, encrypted.Length);
                    stream.Write(signature, 0, signature.Length);
                }
            } finally {
                // The caller hands over the stream, which is closed here even when writing fails.
                stream.Close();
            }
        }

        // Reads the state; unreadable or altered data poisons the trial and throws.
        private TrialPeriodInfo decryptTrialStateFrom(IsolatedStorageFile isoFile, string secretKey) {
            try {
                byte[] content;
                using (Stream stream = isoFile.OpenFile(kDataFilePathName, FileMode.Open, FileAccess.Read)) {
                    content = new byte[stream.Length];
                    stream.Read(content, 0, content.Length);
                }
                byte[] iv = new byte[16];
                // Example: a 96-byte file splits into 16 bytes of IV, 48 of ciphertext and the
                // final 32 as signature.
                byte[] encrypted = new byte[Math.Max(content.Length - 16 - 32, 0)];
                Array.Copy(content, iv, Math.Min(16, content.Length));
                Array.Copy(content, 16, encrypted, 0, encrypted.Length);
                byte[] signature = new byte[content.Length - 16 - encrypted.Length];
                Array.Copy(content, 16 + encrypted.Length, signature, 0, signature.Length);
                // Verification happens before decryption, so altered bytes or a different key
                // never reach the decryptor; comparing the Base64 forms compares both bytes and
                // length, and empty ciphertext is rejected.
                if (encrypted.Length == 0 || Convert.ToBase64String(sign(secretKey, iv, encrypted)) != Convert.ToBase64String(signature)) {
                    throw new CryptographicException("Trial state signature mismatch");
                }
                using (Aes aes = Aes.Create()) {
                    // Same derived AES key as for writing.
                    aes.Key = deriveKey(secretKey, "aes");
                    aes.IV = iv;
                    byte[] data = aes.CreateDecryptor().TransformFinalBlock(encrypted, 0, encrypted.Length);
                    return TrialPeriodInfo.deserialize(Encoding.UTF8.GetString(data));
                }
            } catch (Exception e) {
                // Every failure, such as a missing file, short data, MAC mismatch, bad padding or
                // failed deserialization, poisons the monitor, keeps the original message and is
                // rethrown as a localized SecurityException.
                _bDataPoisoned = true;
                _osLastErrorMessage = e.Message;
                throw getLocalizedException("TrialPeriodErrorIntegrityBroken");
            }
        }

        private static byte[] deriveKey(string secretKey, string purpose) {
            // PBKDF2 with 1000 iterations; the purpose suffix yields separate 32-byte keys for
            // AES-256 and for the MAC from one secret.
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(secretKey + purpose, Encoding.UTF8.GetBytes(kMessage), 1000)) {
                return derive.GetBytes(32);
            }
        }

        private static byte[] sign(string secretKey, byte[] iv, byte[] encrypted) {
            // Keyed with the "mac" purpose key, so it is independent of the encryption key.
            using (HMACSHA256 hmac = new HMACSHA256(deriveKey(secretKey, "mac"))) {
                hmac.TransformBlock(iv, 0, iv.Length, null, 0);
                hmac.TransformFinalBlock(encrypted, 0, encrypted.Length);
                return hmac.Hash;
            }
        }

        /// <summary>
        /// Looks up the message text in the bundle by key.
        /// </summary>
        private SecurityException getLocalizedException(String messageKey) {
            return new SecurityException(  _messages.getLocalizedString(messageKey) );
        }

    }
}
