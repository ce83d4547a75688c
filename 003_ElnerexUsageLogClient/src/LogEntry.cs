using System;
using System.Xml.Serialization;

namespace Elnerex.UsageLog.Client
{
    /// <summary>
    /// This class encapsulates the client-side information (user GUID, session GUID,
    /// timestamp, etc.) that will be used as the log entry metadata. It also contains
    /// the event data as an EventInfo object.
    /// </summary>
    public class LogEntry
    {
        #region Fields

        private string _userGuid;
        private string _sessionGuid;
        private Guid _entryGuid;
        private DateTime _timestamp;
        private EventInfo _eventInfo;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public LogEntry()
            : this(Guid.Empty, Guid.Empty, null)
        {
        }

        /// <summary>
        /// Specifies all log entry fields.
        /// </summary>
        /// <param name="userGuid"></param>
        /// <param name="sessionGuid"></param>
        /// <param name="eventInfo"></param>
        public LogEntry(Guid userGuid, Guid sessionGuid, EventInfo eventInfo)
        {
            // Some guids are unavailable right after installation, so assign them an empty string to avoid
            // being serialized (will fail otherwise).
            if (userGuid != Guid.Empty)
            {
                _userGuid = userGuid.ToString();
            }
            else
            {
                _userGuid = null;
            }

            if (sessionGuid != Guid.Empty)
            {
                _sessionGuid = sessionGuid.ToString();
            }
            else
            {
                _sessionGuid = null;
            }

            _entryGuid = Guid.NewGuid();
            _timestamp = DateTime.UtcNow;
            _eventInfo = eventInfo;
        }

        #endregion Constructors

        #region Properties

        public string ClientGuid
        {
            get
            {
                return _userGuid;
            }

            set
            {
                _userGuid = value;
            }
        }

        public string SessionGuid
        {
            get
            {
                return _sessionGuid;
            }

            set
            {
                _sessionGuid = value;
            }
        }

        public Guid EntryGuid
        {
            get
            {
                return _entryGuid;
            }

            set
            {
                _entryGuid = value;
            }
        }

        /// <summary>
        /// Time when the message was logged.
        /// </summary>
        public DateTime Timestamp
        {
            get
            {
                return _timestamp;
            }

            set
            {
                _timestamp = value;
            }
        }

        public EventInfo EntryInformation
        {
            get
            {
                return _eventInfo;
            }

            set
            {
                _eventInfo = value;
            }
        }

        #endregion Properties
    }
}
