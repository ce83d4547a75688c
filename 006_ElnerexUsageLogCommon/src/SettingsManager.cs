/*
 * Lazily loads the usage-log settings from the registry, caches them on one shared instance and
 * builds the log file and folder paths from them. Most getters treat the field's default (zero,
 * null, empty or Guid.Empty) as "not loaded yet". They then read the value through RegistryUtils
 * and write a default back when the stored value is missing or zero, so later runs read the same
 * value. Per-user values live in the current-user hive, while the server address and installation
 * path come from the local-machine hive. The log file name is built from the user GUID, so
 * GetLogFilePath and GetLogArchiveFilename both create and persist that GUID on first use.
 */
using System;
using System.IO;
using Elnerex.UsageLog.Common.Utilities;
using Microsoft.Win32;
using System.Management;

namespace Elnerex.UsageLog.Common
{
    #region
    /// <summary>
    /// Single shared holder of the settings, reached only through GetSettings because the
    /// constructor is private.
    /// </summary>
    public sealed class SettingsManager
    {
        private SettingsManager()
        {

        }

        #region Instance Variables

        /// <summary>
        /// Extension shared by the active log file name and by archive names.
        /// </summary>
        private const string LogFileExtension = "txt";

        /// <summary>
        /// Seventeen fixed-width digits in year-first order, so archive names sort alphabetically
        /// in time order.
        /// </summary>
        private const string TimestampFormat = "yyyyMMddHHmmssfff";

        /// <summary>
        /// Archive name pattern: log base name, UTC timestamp, extension.
        /// </summary>
        private const string ArchiveNameFormat = "{0}.{1}.{2}";

        private static SettingsManager _instance;

        /// <summary>
        /// Guid.Empty marks the GUID as not yet read or created.
        /// </summary>
        private Guid _userGuid;

        /// <summary>
        /// Zero marks this and the two size fields below as not yet loaded.
        /// </summary>
        private int _logBufferSize;

        private int _logFolderSizeLimit;

        private long _logFileSizeLimit;

        private string _logFilename;

        private string _logFolderPath;

        private string _installationPath;

        private Uri _serverUri;

        private DateTime _lastUploadTimestamp;

        /// <summary>
        /// Refilled from the registry on every GetUploadInterval call, so it is never used as a
        /// cache.
        /// </summary>
        private long _uploadInterval;

        #endregion Instance Variables

        #region Public Methods

        public static SettingsManager GetSettings()
        {
            // Created on the first call and returned to every later caller, so each cached value
            // is read from the registry once per process.
            if (_instance == null)
            {
                _instance = new SettingsManager();
            }
            return _instance;
        }

        public string GetLogFileExtension()
        {
            return LogFileExtension;
        }

        public string GetLogFolderPath()
        {
            // Resolved once, then reused; an empty registry value falls back to
            // LocalApplicationData\Elnerex\MindManager\8, and either base gets the DesignPartner
            // subfolder.
            if (string.IsNullOrEmpty(_logFolderPath))
            {
                string localUserDataDirectory = (string)RegistryUtils.ReadHkcuRegistryValue(Constants.MmSettingsKeyName, Constants.LocalUserDataDirectoryValueName);
                if (String.IsNullOrEmpty(localUserDataDirectory))
                {
                    _logFolderPath = Path.Combine(Constants.DefaultLocalUserDataDirectory, Constants.DesignPartnerFolderName);
                }
                else
                {
                    _logFolderPath = Path.Combine(localUserDataDirectory, Constants.DesignPartnerFolderName);
                }
            }
            return _logFolderPath;
        }

        public string GetLogFilename()
        {
            if (string.IsNullOrEmpty(_logFilename))
            {
                // Gives "<guid>.txt"; because the GUID is persisted, the same user gets the same
                // file name on every run.
                _logFilename = string.Format("{0}.{1}", GetUserGuid().ToString(), LogFileExtension);
            }
            return _logFilename;
        }

        public string GetLogFilePath()
        {
            return Path.Combine(GetLogFolderPath(), GetLogFilename());
        }

        public string GetLogArchiveFilename()
        {
            // Gives "<guid>.<17-digit UTC timestamp>.txt"; two calls within the same millisecond
            // produce the same name.
            return string.Format(ArchiveNameFormat,
                Path.GetFileNameWithoutExtension(GetLogFilename()),
                DateTime.UtcNow.ToString(TimestampFormat), LogFileExtension);
        }

        public Guid GetUserGuid()
        {
            if (_userGuid == Guid.Empty)
            {
                string userGuidString = (string)RegistryUtils.ReadHkcuRegistryValue(
                    Constants.MmSettingsKeyName, Constants.UserGuidValueName);
                // No stored GUID for this user: generate one and persist it so later runs reuse
                // the same identity.
                if (string.IsNullOrEmpty(userGuidString))
                {
                    _userGuid = Guid.NewGuid();
                    RegistryUtils.WriteHkcuRegistryValue(Constants.MmSettingsKeyName,
                        Constants.UserGuidValueName, _userGuid.ToString(), RegistryValueKind.String);
                }
                else
                {
                    // A stored string that is not a valid GUID makes this constructor throw
                    // FormatException.
                    _userGuid = new Guid(userGuidString);
                }
            }
            return _userGuid;
        }

        public int GetLogBufferSize()
        {
            if (_logBufferSize == 0)
            {
                // InitializeHkcuRegistryValue returns the stored value, or writes the default and
                // returns it when nothing is stored.
                _logBufferSize = (int)RegistryUtils.InitializeHkcuRegistryValue(Constants.MmSettingsKeyName,
                    Constants.UsageLogBufferSizeValueName, Constants.DefaultLogBufferSize, RegistryValueKind.DWord);
                // A stored zero is overwritten with the default, so callers never receive zero and
                // zero stays usable as the "not loaded" marker.
                if (_logBufferSize == 0)
                {
                    _logBufferSize = Constants.DefaultLogBufferSize;
                    RegistryUtils.WriteHkcuRegistryValue(Constants.MmSettingsKeyName,
                        Constants.UsageLogBufferSizeValueName, Constants.DefaultLogBufferSize, RegistryValueKind.DWord);
                }
            }
            return _logBufferSize;
        }

        public int GetLogFolderSizeLimit()
        {
            if (_logFolderSizeLimit == 0)
            {
                // Same load-and-repair steps as the buffer size, using the folder limit default of
                // 50.
                _logFolderSizeLimit = (int)RegistryUtils.InitializeHkcuRegistryValue(Constants.MmSettingsKeyName,
                    Constants.UsageLogFolderSizeLimitValueName, Constants.DefaultLogFolderSizeLimit, RegistryValueKind.DWord);
                if (_logFolderSizeLimit == 0)
                {
                    _logFolderSizeLimit = Constants.DefaultLogFolderSizeLimit;
                    RegistryUtils.WriteHkcuRegistryValue(Constants.MmSettingsKeyName,
                        Constants.UsageLogFolderSizeLimitValueName, Constants.DefaultLogFolderSizeLimit, RegistryValueKind.DWord);
                }
            }
            return _logFolderSizeLimit;
        }

        public long GetLogFileSizeLimit()
        {
            if (_logFileSizeLimit == 0L)
            {
                // A DWord comes back as a boxed int and a QWord as a boxed long, and both are
                // accepted; any other stored type, such as a string, falls back to the default
                // without being rewritten.
                object obj = RegistryUtils.InitializeHkcuRegistryValue(Constants.MmSettingsKeyName,
                    Constants.UsageLogFileSizeLimitValueName, Constants.DefaultLogFileSizeLimit, RegistryValueKind.QWord);
                if (obj != null && (obj is int))
                {
                    _logFileSizeLimit = (int)obj;
                }
                else if (obj != null && (obj is long))
                {
                    _logFileSizeLimit = (long)obj;
                }
                else
                {
                    _logFileSizeLimit = Constants.DefaultLogFileSizeLimit;
                }

                if (_logFileSizeLimit == 0L)
                {
                    _logFileSizeLimit = Constants.DefaultLogFileSizeLimit;
                    RegistryUtils.WriteHkcuRegistryValue(Constants.MmSettingsKeyName,
                        Constants.UsageLogFileSizeLimitValueName, Constants.DefaultLogFileSizeLimit, RegistryValueKind.QWord);
                }
            }
            return _logFileSizeLimit;
        }

        public Uri GetServerUri()
        {
            if (_serverUri == null)
            {
                // Read from the local-machine hive, unlike the per-user settings above.
                string hklmUriString = (string)RegistryUtils.ReadHklmRegistryValue(
                    Constants.MmSettingsKeyName, Constants.UsageLogServerUriValueName);
                if (string.IsNullOrEmpty(hklmUriString))
                {
                    _serverUri = new Uri(Constants.DefaultServerUri);
                    // The result of this write is not checked; if it fails, for example without
                    // write access to that hive, the default is still cached and returned.
                    RegistryUtils.WriteHklmRegistryValue(Constants.MmSettingsKeyName,
                        Constants.UsageLogServerUriValueName, Constants.DefaultServerUri, RegistryValueKind.String);
                }
                else
                {
                    // The Uri constructor throws UriFormatException when the stored text is not a
                    // valid absolute URI.
                    _serverUri = new Uri(hklmUriString);
                }
            }
            return _serverUri;
        }

        public DateTime GetLastUploadTimestamp()
        {
            if (_lastUploadTimestamp == DateTime.MinValue)
            {
                object timestampObject = RegistryUtils.ReadHkcuRegistryValue(Constants.MmSettingsKeyName,
                    Constants.UsageLogLastUploadTimestampValueName);
                // A missing or zero value returns MinValue without caching it, so the next call
                // reads the registry again.
                if (timestampObject == null)
                {
                    return DateTime.MinValue;
                }

                // The stored value must be a QWord (boxed long) holding DateTime ticks; any other
                // type makes this cast throw.
                long timestampValue = (long)timestampObject;
                if (timestampValue == 0L)
                {
                    return DateTime.MinValue;
                }

                _lastUploadTimestamp = new DateTime(timestampValue);
            }
            return _lastUploadTimestamp;
        }

        public long GetUploadInterval()
        {
            // Read on every call with no cache, so a value stored by SetUploadInterval is seen on
            // the next call; the default is 14,400,000 ms.
            _uploadInterval = (long)RegistryUtils.InitializeHkcuRegistryValue(Constants.MmSettingsKeyName,
                Constants.UsageLogUploadIntervalValueName, Constants.DefaultUploadInterval, RegistryValueKind.QWord);
            if (_uploadInterval == 0L)
            {
                _uploadInterval = Constants.DefaultUploadInterval;
                RegistryUtils.WriteHkcuRegistryValue(Constants.MmSettingsKeyName,
                    Constants.UsageLogUploadIntervalValueName, Constants.DefaultUploadInterval, RegistryValueKind.QWord);

            }
            return _uploadInterval;
        }

        public void SetUploadInterval(long uploadInterval)
        {
            // Zero or negative intervals are ignored and leave the stored value as it was.
            if (uploadInterval > 0)
            {
                RegistryUtils.WriteHkcuRegistryValue(Constants.MmSettingsKeyName,
                    Constants.UsageLogUploadIntervalValueName, uploadInterval, RegistryValueKind.QWord);
            }
        }

        public int GetFailedAttempts()
        {
            object obj = RegistryUtils.ReadHkcuRegistryValue(Constants.MmSettingsKeyName,
                    Constants.UsageLogFailedAttmeptsValueName);
            if (obj != null)
            {
                // Converted through its text form, so a DWord, a QWord or numeric text all parse;
                // non-numeric text throws FormatException, and a missing value gives 0.
                return int.Parse(obj.ToString());
            }

            return 0;
        }

        public void SetFailedAttempts(int failedAttempts)
        {
            RegistryUtils.WriteHkcuRegistryValue(Constants.MmSettingsKeyName,
                Constants.UsageLogFailedAttmeptsValueName, failedAttempts, RegistryValueKind.QWord);
        }

        public bool GetAllowLogging()
        {
            bool allowLogging = false;
            object obj = RegistryUtils.ReadHkcuRegistryValue(Constants.MmSettingsKeyName,
                    Constants.AllowLoggingValueName);
            // Logging is enabled only by a stored value that parses to exactly 1; a missing value
            // means false, and non-numeric text throws.
            if( obj != null && int.Parse(obj.ToString()) == 1)
            {
                allowLogging = true;
            }

            return allowLogging;
        }

        public string GetInstallationPath()
        {
            if (string.IsNullOrEmpty(_installationPath) )
            {
                // A missing value leaves the field null, so the next call reads the registry
                // again.
                _installationPath = RegistryUtils.ReadHklmRegistryValue(Constants.MmInstallerKeyName,
                    Constants.MMInstallationPath) as string;
            }
            return _installationPath;
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Returns the first non-empty Username reported by the WMI Win32_ComputerSystem instances,
        /// with any domain prefix removed.
        /// </summary>
        private string GetCurrentUsername()
        {
            string username = null;

            // WMI : Root\CIMv2 
            //      Class : Win32_ComputerSystem
            using (ManagementClass managementClass = new ManagementClass("Win32_ComputerSystem"))
            using (ManagementObjectCollection managementObjColl = managementClass.GetInstances())
            {
                foreach (ManagementObject managementObject in managementObjColl)
                {
                    string fullname = (string)managementObject["Username"];
                    if (!string.IsNullOrEmpty(fullname))
                    {
                        username = fullname;
                        break;
                    }
                }
            }

            // No instance reported a user name.
            if (username == null)
            {
                return null;
            }

            // Keeps only the text after the last backslash: "DOMAIN\name" becomes "name", and a
            // name without a backslash is unchanged.
            int index = username.LastIndexOf(@"\");
            if (index != -1)
            {
                username = username.Substring(index + 1);
            }
            return username;
        }
        #endregion Private Methods
    }
    #endregion
}
