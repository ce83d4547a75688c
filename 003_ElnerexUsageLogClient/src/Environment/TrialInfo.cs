/*
 * Works out whether a 30-day trial has run out, counting from an install time that is read from
 * the local machine registry and parsed by Utils.ParseMmRegistryDateTime.
 */
using System;
using Elnerex.UsageLog.Common.Utilities;

namespace Elnerex.UsageLog.Client.Environment
{
    public class TrialInfo
    {
        #region Fields

        private bool _expired;
        private int _daysRemaining;

        #endregion Fields

        #region Constructors

        public TrialInfo()
            : this(false, 0)
        {
        }

        public TrialInfo(bool expired, int daysRemaining)
        {
            _expired = expired;
            _daysRemaining = daysRemaining;
        }

        #endregion Constructors

        #region Public Methods

        public void Initialize()
        {
            // Any failure in the read or the parse is swallowed. Expired and DaysRemaining then
            // keep their prior values, which are false and 0 for a default instance.
            try
            {
                string installTime = (string)RegistryUtils.ReadHklmRegistryValue("Software\\Elnerex\\MindManager\\8\\Installer\\", "InstallTime");

                DateTime installationDate = Utils.ParseMmRegistryDateTime(installTime);
                TimeSpan trialDuration = new TimeSpan(30, 0, 0, 0);
                // Example: an install 10.5 days before now leaves 19.5 days, whose Days part is
                // 19, so the trial has not expired. An install 29.5 days back leaves 0.5 days;
                // Days is 0, so the trial already counts as expired with 0 remaining.
                TimeSpan remaining = trialDuration - (DateTime.UtcNow - installationDate);

                _expired = remaining.Days <= 0;
                _daysRemaining = _expired ? 0 : remaining.Days;
            }
            catch
            {
                // No worry, not fatal.
            }
        }

        #endregion Public Methods

        #region Properties

        public bool Expired
        {
            get
            {
                return _expired;
            }

            set
            {
                _expired = value;
            }
        }

        public int DaysRemaining
        {
            get
            {
                return _daysRemaining;
            }

            set
            {
                _daysRemaining = value;
            }
        }

        #endregion Properties
    }
}
