/*
 * Wraps one logged event: an EventType plus a payload that holds either command details or
 * environment details. Each constructor fills at most one payload and nulls the other, and the
 * default constructor gives a General event with neither. The setters impose no such rule, so both
 * payloads can be set.
 */
using System.Xml.Serialization;
using Elnerex.UsageLog.Client.Environment;

namespace Elnerex.UsageLog.Client
{
    public class EventInfo
    {
        #region Fields

        private EventType _eventType;
        private CommandInfo _commandInfo;
        private EnvironmentInfo _environmentInfo;

        #endregion Fields

        #region Constructors

        public EventInfo()
        {
            _eventType = EventType.General;
            _commandInfo = null;
            _environmentInfo = null;
        }

        /// <summary>
        /// Sets the command payload only and leaves EnvironmentInformation null. The constructor
        /// below does the reverse for environment data, so the non-null property shows which kind
        /// was given.
        /// </summary>
        public EventInfo(EventType eventType, CommandInfo commandInfo)
        {
            _eventType = eventType;
            _commandInfo = commandInfo;
            _environmentInfo = null;
        }

        public EventInfo(EventType eventType, EnvironmentInfo environmentInfo)
        {
            _eventType = eventType;
            _commandInfo = null;
            _environmentInfo = environmentInfo;
        }

        #endregion Constructors

        #region Properties

        public EventType EventType
        {
            get
            {
                return _eventType;
            }

            set
            {
                _eventType = value;
            }
        }

        public CommandInfo CommandInformation
        {
            get
            {
                return _commandInfo;
            }

            set
            {
                _commandInfo = value;
            }
        }

        public EnvironmentInfo EnvironmentInformation
        {
            get
            {
                return _environmentInfo;
            }

            set
            {
                _environmentInfo = value;
            }
        }

        #endregion Properties
    }
}
