/*
 * Gathers installed-product details from the registry: version, installation date, color scheme
 * and trial data. The parameterless constructor sets placeholders: null, DateTime.MinValue,
 * MmColorScheme.Unknown and null. Initialize then overwrites each value in its own try block. A
 * failed read keeps that field's earlier value, and the remaining reads still run. The properties
 * let callers read or replace each value directly.
 */
using System;
using Elnerex.UsageLog.Common;
using Elnerex.UsageLog.Common.Utilities;

namespace Elnerex.UsageLog.Client.Environment
{
    public class MindManagerInfo
    {
        #region Fields

        private string _version;
        private DateTime _installationDate;
        private MmColorScheme _colorScheme;
        private TrialInfo _trialInfo;

        #endregion Fields

        #region Constructors

        public MindManagerInfo()
            : this(null, DateTime.MinValue, MmColorScheme.Unknown, null)
        {
        }

        public MindManagerInfo(string version, DateTime installationDate, MmColorScheme colorScheme, TrialInfo trialInfo)
        {
            _version = version;
            _installationDate = installationDate;
            _colorScheme = colorScheme;
            _trialInfo = trialInfo;
        }

        #endregion Constructors

        #region Public Methods
        public void Initialize()
        {
            // Acquire version, installationdate and colorscheme.
            try
            {
                string productVersionMajor = Convert.ToString(RegistryUtils.ReadHklmRegistryValue(Constants.MmSettingsKeyName, Constants.ProductVersionMajorValueName));
                string productVersionMinor = Convert.ToString(RegistryUtils.ReadHklmRegistryValue(Constants.MmSettingsKeyName, Constants.ProductVersionMinorValueName));
                string productVersionBuild = Convert.ToString(RegistryUtils.ReadHklmRegistryValue(Constants.MmSettingsKeyName, Constants.ProductVersionBuildValueName));

                // Joins the three registry parts with dots, so 8, 1 and 345 give "8.1.345". If a
                // read yields null, Convert.ToString turns it into an empty string, and that part
                // is left blank.
                _version = string.Format("{0}.{1}.{2}", productVersionMajor, productVersionMinor, productVersionBuild);
            }
            catch
            {
                // no worry, not fatal
            }

            try
            {
                // The install time is read from a fixed key path rather than the Constants key
                // used above. The cast to string throws when the stored value is some other type,
                // and the catch then keeps the earlier date.
                string installTime = (string)RegistryUtils.ReadHklmRegistryValue("Software\\Elnerex\\MindManager\\8\\Installer\\", "InstallTime");
                _installationDate = Utils.ParseMmRegistryDateTime(installTime);
            }
            catch
            {
                // no worry, not fatal
            }

            try
            {
                // The cast unboxes the registry object into MmColorScheme. It succeeds only when
                // the object is of the enum's underlying type, and otherwise the previous scheme
                // stays.
                _colorScheme = (MmColorScheme)RegistryUtils.ReadHkcuRegistryValue(Constants.MmSettingsKeyName, "ColorScheme");
            }
            catch
            {
                // no worry, not fatal
            }

            try
            {
                // The new TrialInfo is assigned before Initialize runs. If Initialize throws,
                // Trial still returns this partly set-up object rather than the earlier one.
                _trialInfo = new TrialInfo();
                _trialInfo.Initialize();
            }
            catch
            {
                // no worry, not fatal
            }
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

        public DateTime InstallationDate
        {
            get
            {
                return _installationDate;
            }

            set
            {
                _installationDate = value;
            }
        }

        public MmColorScheme ColorScheme
        {
            get
            {
                return _colorScheme;
            }

            set
            {
                _colorScheme = value;
            }
        }

        public TrialInfo Trial
        {
            get
            {
                return _trialInfo;
            }

            set
            {
                _trialInfo = value;
            }
        }

        #endregion Properties
    }
}
