using System.Xml.Serialization;

namespace Elnerex.UsageLog.Client
{
    /// <summary>
    /// Class to log information about the command name, Source, and context of the command, with details about the Ribbon Tab/Context Menu etc.
    /// Specific to Command event type.
    /// </summary>
    public class CommandInfo
    {
        #region Fields

        private string _id;
        private string _name;
        private string _sourceID;
        private string _sourceName;
        private string _language;
        private CommandContext _commandContext;
        private bool _keyBoardUsed;

        #endregion Fields

        #region Constructors

        public CommandInfo()
        {
            _id = null;
            _name = null;
            _sourceID = null;
            _sourceName = null;
            _commandContext = null;
            _keyBoardUsed = false;
            _language = null;
        }

        public CommandInfo(string id, string name, string sourceID,string sourceName, CommandContext context, bool keyboardUsed, string language)
        {
            _id = id;
            _name = name;
            _sourceID = sourceID;
            _sourceName = sourceName;
            _commandContext = context;
            _keyBoardUsed = keyboardUsed;
            _language = language;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets name.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }

        public string Language
        {
            get
            {
                return _language;
            }

            set
            {
                _language = value;
            }
        }

        public string SourceID
        {
            get
            {
                return _sourceID;
            }

            set
            {
                _sourceID = value;
            }
        }

        /// <summary>
        /// Description of the ribbon or command
        /// For Example: Ribbon for Application level commands has ID/Name "mmApplication.Tab"
        /// Command source name for the command event may be "Standard". Therefore command "mm.fileExit" coming from the ribon menu will have a "mmApplication.Tab"+ "" + "standard".
        /// Second for Command "mm.fileExit" coming from a context menu, or the context menu for the application logo- requires exit, so will have mmApplication.Tab + "Application logo background" 
        /// First consider the Source Description filed here (General if an issue ) "Ribbon" "Context Menu (for example: MembersPane , Node Context menu etc) ""Backstage" and for clearly identify the window, use the ribbon tab id  or the button/popout/context menu text label
        /// </summary>
        public string SourceName
        {
            get
            {
                return _sourceName;
            }

            set
            {
                _sourceName = value;
            }
        }

        public CommandContext CommandContext
        {
            get
            {
                return _commandContext;
            }

            set
            {
                _commandContext = value;
            }
        }

        /// <summary>
        /// True if command was executed via Keyboard shortcut. False for anything else.
        /// </summary>
        public bool KeyBoardUsed
        {
            get
            {
                return _keyBoardUsed;
            }

            set
            {
                _keyBoardUsed = value;
            }
        }

        #endregion Properties
    }
}
