using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using Elnerex.UsageLog.Common;
using Elnerex.UsageLog.Common.Utilities;
using Elnerex.UsageLog.Client.Environment;

namespace Elnerex.UsageLog.Client
{
    /// <summary>
    /// Main Interface used by clients to communicate with the logging library. 
    /// To log any statistics, create the environment and command objects in .NET and pass them to this library via logging methods for logging/saving.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ProgId("MmUsageLogger.1")]
    [Guid("4DFC7C6B-F298-4289-85CE-236476F1C72A")]
    public class UsageLog :IDisposable, ILogger
    {
        #region Constants
            
            /// <summary>
            /// Fixed command ID, name and source description for the startup and shutdown events.
            /// </summary>
            private const string Startup = "Startup";
            private const string Shutdown = "Shutdown";
            private const string Application = "Application";

            private const string ApplicationStartup = "Application Startup";
            private const string ApplicationShutdown = "Application Shutdown";

        #endregion Constants

        #region Fields

            private Logger _logger;
            private int _logBufferSize;
            private bool _isInitialized;
            private string _language;
            /// <summary>
            /// Static, so every instance in the process shares one user guid and one session guid.
            /// </summary>
            private static Guid __userGuid;
            private static Guid __sessionGuid;

        #endregion Fields

        #region Construction

        /// <summary>
        /// Default constructor for the interface.</summary>
        public UsageLog()
        {
            // Initialize fields.
            this._logger = null;
            this._logBufferSize = 0;
            this._isInitialized = false;
            this._language = String.Empty;
        }

        /// <summary>
        /// Reads settings when the type is first used. If GetUserGuid throws, type initialization
        /// fails and every later use of UsageLog throws TypeInitializationException.
        /// </summary>
        static UsageLog()
        {
            InitializeGuids();
        }

        #endregion Construction

        #region ILogger Members

        /// <summary>
        /// Frees up files used by the logger. Equivalent to destructor. 
        /// This functionality is not going to be exposed to any client interfaces outside of the dll.
        /// </summary>
        public void Dispose()
        {
            // Can be called repeatedly. Afterwards Log drops events until Start creates a new
            // logger.
            if (_logger != null)
            {
                _logger.Dispose();
            }
            _logger = null;
            _isInitialized = false;
        }

        /// <summary>
        /// Inits logging component and logs Application Startup event.
        /// </summary>
        public void Start()
        {
            // Initialize must run first, because Log discards everything while not initialized.
            // The startup command is logged before the environment.
            this.Initialize();
            this.LogStartupCommandInformation();
            this.LogStartupEnvironmentInformation();
        }

        /// <summary>
        /// Logs Application shutDown event.
        /// </summary>
        public void ShutDown()
        {
            // Does not flush or dispose. Buffered entries reach disk only when the buffer fills,
            // on archive or on Dispose.
            this.LogShutdownCommandInformation();
        }

        /// <summary>
        /// Logs an event whose command Id, CommandInfo, CommandType and Trigger Type [Keboard/Mouse(as defined in EventType)] is known like existing commmand events (Exit/Open/etc).
        /// </summary>
        /// <param name="eventType"> Information about the type of the event (Command or Environment etc).</param>
        /// <param name="commandInfo">Information about the command. This Includes:
        /// 1. Command Name.
        /// 2. Language.
        /// 3. Command UI: Command Ribbon/context menu etc.
        /// 4. Ribbon tab ID.
        /// 5. Ribbon tab ID of the Tab from which the command was executed.
        /// 6. Context menu text: for which context menu it was executed (For Example. "node").
        /// 7. The Task Pane tab Id of the Taskpane tab from which this command is executed.
        /// 8. The previous Task Pane tab Id of the TaskPane tab for which this command is executed</param>
        public void LogEvent(EventType eventType, CommandInfo commandInfo)
        {
            //Stop logging if event type is unknown
            if (eventType == EventType.General)
            {
                // Events of type General are dropped without logging.
                return;
            }

            EventInfo eventInfo = new EventInfo(eventType, commandInfo);
            this.Log(eventInfo);
        }

        /// <summary>
        /// Logs a command event from MindMapper(Details Method).
        /// </summary>
        /// <param name="commandID">Ribbon cntrol id/ command ID in case of non-ribbon controls</param>
        /// <param name="commandName">Command name: Example Save, Open</param>
        /// <param name="sourceID">Set as null.Will be used to differentiate between start ups commands done from outside the app, Commands via service hook in the future.</param>
        /// <param name="sourceDesc">Description of the source of the command</param>
        /// <param name="contextUI">Csource from where the commmand is executed Ribbon/context menu etc.</param>
        /// <param name="RibbonTabID">Ribbon Tab ID of the Ribbon Tab which contains the ribbon command control - Example Ribbon Tab Home is "mmHome.Tab"</param>
        /// <param name="RibbonTabURI">If an .xml template was provided to customize ribbon tab, then this can be determined using the URI of the Ribbon tab</param>
        /// <param name="previousRibbonTabId">When different Ribbon tabs are selected, the tab Id of the previously selected ribbon tab</param>
        /// <param name="TaskPaneId">Task pane context in which the command is executed - Taskpan tab id Example "TaskPaneTabReference"</param>
        /// <param name="PreviousTaskPaneId">While navigating between the different tasks panes, the tab Id of the Taskpane tab previously selected</param>
        /// <param name="contextMenu">Context Menu - Text of the element on which context menu is triggered - Example node, General,Map,Tab</param>
        /// <param name="keyBoardUsed">True for shortcut based command firing by triggering a keyboard shortcut</param>
        /// <param name="language">User Interface language</param>
        public void LogCommandEvent(string commandID, string commandName, string sourceID, string sourceDesc, CommandContextUI contextUI, string RibbonTabID, string RibbonTabURI,
                                string previousRibbonTabId, string TaskPaneId, string PreviousTaskPaneId, string contextMenu, bool keyBoardUsed, string language)
        {
            //Command EventHandlerContext. This includes (for example) The RibbonID from which the event was fired.
            CommandContext commandContext = new CommandContext(contextUI, previousRibbonTabId, RibbonTabURI, RibbonTabID, TaskPaneId, PreviousTaskPaneId, contextMenu);
            CommandInfo commandInfo = new CommandInfo(commandID, commandName, sourceID, sourceDesc, commandContext, keyBoardUsed, language);
            EventInfo eventInfo = new EventInfo(EventType.Command, commandInfo);
            this.Log(eventInfo);
        }

        /// <summary>
        /// Logs environment information about Client,Operating System and hardware.
        /// </summary>
        /// <param name="environmentInfo"></param>
        public void LogEnvironment(IEnvironmentInfo environmentInfo)
        {
            // The as cast yields null for any IEnvironmentInfo that is not an EnvironmentInfo, and
            // that null is passed on to EventInfo.
            EventInfo eventInfo = new EventInfo(EventType.Environment, environmentInfo as EnvironmentInfo);
            this.Log(eventInfo);
        }

        public void StartLogService()
        {
            try
            {
                // Errors are ignored. Callers get no sign that the service did not start.
                Utils.StartLogSenderService();
            }
            // Fail silently, sender will request.
            catch
            {
            }
        }

        public void StopLogService()
        {
            try
            {
                // Errors are ignored, as with starting.
                Utils.StopLogSenderService();
            }
            // Fail silently.
            catch
            {
            }
        }

        #endregion ILogger Members

        #region internal methods and properties
        /// <summary>
        /// Flush and add the logs specific to the current session to the archive file.
        /// </summary>
        /// <remarks>
        /// This method is called, when the log service asks this application. Wether this Application should delete its complete log or only flush its logs to the archive file which will be uploaded.
        /// </remarks>
        internal void Archive()
        {
            // Throws NullReferenceException if called before Start or after Dispose, because no
            // logger exists then.
            _logger.Archive();
        }

        internal static Guid UserGuid
        {
            get { return UsageLog.__userGuid; }
            private set { UsageLog.__userGuid = value; }
        }

        internal static Guid SessionGuid
        {
            get { return UsageLog.__sessionGuid; }
            private set { UsageLog.__sessionGuid = value; }
        }

        #endregion internal methods and properties

        #region Protected Methods

        /// <summary>
        /// Initializes env. info.
        /// </summary>
        private void Initialize()
        {
            // Load settings
            this._language = Convert.ToString(RegistryUtils.ReadHklmRegistryValue(Constants.MmSettingsKeyName, Constants.ResourceLanguageValueName));

            // Initialize Logger Context
            this.InitializeLogger();
        }


        /// <summary>
        /// Logs an event synchronously.
        /// </summary>
        /// <param name="info">Info to be logged.</param>
        private void Log(EventInfo info)
        {
            // Events before a successful Start, after a failed initialization or after Dispose are
            // dropped silently.
            if (!_isInitialized)
            {
                return;
            }

            // Every entry is stamped with the process-wide user and session guids.
            _logger.Log(new LogEntry(UsageLog.__userGuid, UsageLog.__sessionGuid, info));
        }

        #endregion Protected Methods

        #region Private Methods
        /// <summary>
        /// Reads the user guid from the settings and creates a new session guid.
        /// </summary>
        private static void InitializeGuids()
        {
            __userGuid = SettingsManager.GetSettings().GetUserGuid();
            // A new session guid is made once per process when the type loads, not on each Start.
            __sessionGuid = Guid.NewGuid();
        }

        /// <summary>
        /// Creates a log context for the current session.
        /// </summary>
        private void InitializeLogger()
        {
            // Any failure here, such as creating the log folder or opening the file, leaves
            // logging off without surfacing an exception.
            try
            {
                this._logBufferSize = SettingsManager.GetSettings().GetLogBufferSize();

                // A repeated Start reuses the existing logger. The newly read buffer size then has
                // no effect.
                if (this._logger == null)
                {
                    this._logger = new Logger(__userGuid.ToString(), this._logBufferSize);
                }
                this._isInitialized = true;
            }
            catch
            {
                this._isInitialized = false;
            }
        }

        #region Private Log Methods

        /// <summary>
        /// Log startup command info.
        /// </summary>
        private void LogStartupCommandInformation()
        {
            // Application-level events carry no ribbon, task pane or context menu details.
            CommandContext commandContext = new CommandContext(CommandContextUI.Application, null, null, null, null, null, null);
            CommandInfo commandInfo = new CommandInfo(Startup, ApplicationStartup, null, Application, commandContext, false, this._language);
            EventInfo eventInfo = new EventInfo(EventType.Command, commandInfo);
            Log(eventInfo);
        }

        /// <summary>
        /// Log shutdown startup info.
        /// </summary>
        private void LogShutdownCommandInformation()
        {
            CommandContext commandContext = new CommandContext(CommandContextUI.Application, null, null, null, null, null, null);
            CommandInfo commandInfo = new CommandInfo(Shutdown, ApplicationShutdown, null, Application, commandContext, false, this._language);
            EventInfo eventInfo = new EventInfo(EventType.Command, commandInfo);
            Log(eventInfo);
        }

        /// <summary>
        /// Log startup environment info.
        /// </summary>
        private void LogStartupEnvironmentInformation()
        {
            // Environment details are gathered synchronously inside Start.
            EnvironmentInfo environmentInfo = new EnvironmentInfo();
            // Initialize current environment info
            environmentInfo.Initialize();
            EventInfo eventInfo = new EventInfo(EventType.Environment, environmentInfo);
            Log(eventInfo);
        }

        #endregion Private Log Methods

        #endregion Private Methods

    }
}
