/*
 * Records the operating system version string for logging. Version stays null until Initialize or
 * the setter fills it.
 */
namespace Elnerex.UsageLog.Client.Environment
{
    /// <summary>
    /// Class used for getting and setting information on current operating system version.
    /// </summary>
    public class OperatingSystemInfo
    {
        #region Fields

        private string _version;

        #endregion Fields

        #region Constructors

        public OperatingSystemInfo()
            : this(null)
        {
        }

        public OperatingSystemInfo(string version)
        {
            _version = version;
        }

        #endregion Constructors

        #region Public Methods

        public void Initialize()
        {
            // The name is fully qualified because the enclosing namespace ends in Environment,
            // which would otherwise hide the System.Environment class. VersionString gives the
            // platform name together with its version numbers.
            _version = System.Environment.OSVersion.VersionString;
        }

        #endregion Public Methods

        #region Properties

        public string Version
        {
            get
            {
                return _version;
            }

            set
            {
                _version = value;
            }
        }

        #endregion Properties
    }
}
