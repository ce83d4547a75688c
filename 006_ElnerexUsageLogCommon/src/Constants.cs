namespace Elnerex.UsageLog.Common
{
    public static class Constants
    {
        #region Registry Key/Value Names

        /// <summary>
        /// The MindManager registry key name
        /// </summary>
        public const string MmKeyName = @"Software\Elnerex\MindManager\8\";

        /// <summary>
        /// The MindManager settings key name
        /// </summary>
        public const string MmSettingsKeyName = MmKeyName + @"Settings\";

        /// <summary>
        /// The MindManager installer key name
        /// </summary>
        public const string MmInstallerKeyName = MmKeyName + @"Installer\";

        /// <summary>
        /// Windows StartUp Application names
        /// </summary>
        public const string WinStartUpApplns = @"Software\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// The user GUID value name
        /// </summary>
        public const string UserGuidValueName = "UserGuid";

        /// <summary>
        /// The usage log buffer size value name
        /// </summary>
        public const string UsageLogBufferSizeValueName = "UsageLogBufferSize";

        /// <summary>
        /// The usage log file size limit value name
        /// </summary>
        public const string UsageLogFileSizeLimitValueName = "UsageLogFileSizeLimit";

        /// <summary>
        /// The usage log server URI value name
        /// </summary>
        public const string UsageLogServerUriValueName = "UsageLogServerUri";

        /// <summary>
        /// The usage log last upload timestamp value name
        /// </summary>
        public const string UsageLogLastUploadTimestampValueName = "UsageLogLastUploadTimestamp";

        /// <summary>
        /// The usage log upload interval value name
        /// </summary>
        public const string UsageLogUploadIntervalValueName = "UsageLogUploadInterval";

        /// <summary>
        /// The allow logging value name
        /// </summary>
        public const string AllowLoggingValueName = "AllowLogging";

        /// <summary>
        /// The log folder size limit value name
        /// </summary>
        public const string UsageLogFolderSizeLimitValueName = "UsageLogFolderSizeLimit";

        /// <summary>
        /// The log failed upload attmeptsvalue name
        /// </summary>
        public const string UsageLogFailedAttmeptsValueName = "UsageLogFailedAttmepts";

        /// <summary>
        /// The product version major value name
        /// </summary>
        public const string ProductVersionMajorValueName = "ProductVersionMajor";

        /// <summary>
        /// The product version minor value name
        /// </summary>
        public const string ProductVersionMinorValueName = "ProductVersionMinor";

        /// <summary>
        /// The product version build value name
        /// </summary>
        public const string ProductVersionBuildValueName = "ProductVersionBuild";

        /// <summary>
        /// The resource language value name
        /// </summary>
        public const string ResourceLanguageValueName = "ResourceLanguage";

        public const string MMInstallationPath = "MainDir";

        /// <summary>
        /// The local user data directory value name
        /// </summary>
        public const string LocalUserDataDirectoryValueName = "LocalUserDataDirectory";
        #endregion

        /// <summary>
        /// The default size of the buffer before a stream is flushed to a non-volatile store (in Bytes).
        /// </summary>
        public const int DefaultLogBufferSize = 50;

        public const int DefaultLogFolderSizeLimit = 50;

        /// <summary>
        /// The default size of a usage log (in Bytes).
        /// </summary>
        public const long DefaultLogFileSizeLimit = 524288L;

        /// <summary>
        /// Determines whether the usage log is enabled by default
        /// </summary>
        public const bool DefaultUsageLogEnabled = false;

        /// <summary>
        /// The default URI of the usage log server.
        /// </summary>
        public const string DefaultServerUri = "http://logserver.example/UsageLogServer/UsageLogServer.srf";

        public const int MaxFailedAttempts = 10;

        public const long DefaultUploadInterval = 14400000L; // 4 hours

        public const long MaxUploadInterval = 345600000L; // 4 days

        /// <summary>
        /// The number of bytes in a Kilobyte (KB).
        /// </summary>
        public const int BytesPerKilobyte = 1024;

        /// <summary>
        /// The number of bytes in a Megabyte (MB).
        /// </summary>
        public const int BytesPerMegabyte = BytesPerKilobyte * BytesPerKilobyte;

        /// <summary>
        /// The number of milliseconds per second (s or ms).
        /// </summary>
        public const int MillisecondsPerSecond = 1000;

        public const string LogSenderApplnName = "MmDesignPartner.exe";

        public const string LogSenderProcessName = "MmDesignPartner";

        public const string LogSenderWindowTitle = "MindManager DesignPartner Application";

        #region Testing Constants

        /// <summary>
        /// The default filename of the test data used for unit tests and sample code.
        /// </summary>
        public const string TestLogFileName = "TestData.xml";

        /// <summary>
        /// The default filename of the test data used for unit tests and sample code.
        /// </summary>
        public const string TestOutputLogFileName = "TestData-0000-0000-0000-000000000000";

        #endregion Testing Constants

        #region Properties

        /// <summary>
        /// Gets the default local user data directory.
        /// </summary>
        /// <value>The default local user data directory.</value>
        public static string DefaultLocalUserDataDirectory
        {
            get
            {
                return System.IO.Path.Combine(
                    System.Environment.GetFolderPath(
                        System.Environment.SpecialFolder.LocalApplicationData),
                        @"Elnerex\MindManager\8");
            }
        }

        public static string DesignPartnerFolderName
        {
            get
            {
                return "DesignPartner";
            }
        }

        #endregion
    }
}
