using System;
using System.Xml.Serialization;

namespace Elnerex.UsageLog.Client
{
    /// <summary>
    /// Context in which the command was invoked.The Context menu text as well the ribbon id & previous Ribbon Id if any.
    /// </summary>
    public class CommandContext
    {
        #region Fields

        private CommandContextUI _commandContextUI;
        private RibbonTab _ribbonTab;
        private TaskPaneTab _taskPaneTab;
        private string _contextMenu;

        #endregion Fields

        #region Constructors

        public CommandContext()
        {
            _commandContextUI = CommandContextUI.Unknown;
            _ribbonTab = null;
            _taskPaneTab = null;
        }

        /// <summary>
        /// Initliaze a CommandContext object
        /// </summary>
        /// <param name="contextUI">Identifies wether the command context is ribbon or a context menu</param>
        /// <param name="ribbonTabURI">If an .xml template was provided to customize ribbon tab, then this can be determined using the URI of the Ribbon tab</param>
        /// <param name="previousTabId">When different Ribbon tabs are selected, the tab Id of the previously selected ribbon tab</param>
        /// <param name="ribbonTabID">Ribbon Tab ID of the Ribbon Tab which contains the ribbon command control - Example Ribbon Tab Home is "mmHome.Tab"</param>
        /// <param name="contextMenu"> Context Menu - Text of the element on which context menu is triggered - Example node, General,Map,Tab</param>
        /// <param name="PreviousTaskPaneTabId">While navigating between the different tasks panes, the tab Id of the Taskpane tab previously selected</param>
        /// <param name="TaskPaneTabId">Task pane context in which the command is executed - Taskpan tab id Example "TaskPaneTabReference"</param>
        public CommandContext(CommandContextUI contextUI, string previousTabId, string ribbonTabURI,  string ribbonTabID, string TaskPaneTabId, string PreviousTaskPaneTabId, string contextMenu)
        {
            _commandContextUI = contextUI;
            if (!String.IsNullOrEmpty(ribbonTabID)|| !String.IsNullOrEmpty(ribbonTabURI))
            {
                _ribbonTab = new RibbonTab(ribbonTabID, ribbonTabURI, previousTabId);
            }
            else
            {
                _ribbonTab = null;
            }

            if (!string.IsNullOrEmpty(contextMenu))
            {
                _contextMenu = contextMenu;
            }
            else
            {
                _contextMenu = null;
            }

            if (!string.IsNullOrEmpty(TaskPaneTabId))
            {
                _taskPaneTab = new TaskPaneTab(PreviousTaskPaneTabId, TaskPaneTabId);
            }
            else
            {
                _taskPaneTab = null;
            }
        }

        #endregion Constructors

        #region Properties

        public CommandContextUI CommandContextUI
        {
            get
            {
                return _commandContextUI;
            }

            set
            {
                _commandContextUI = value;
            }
        }

        public RibbonTab RibbonTab
        {
            get
            {
                return _ribbonTab;
            }

            set
            {
                _ribbonTab = value;
            }
        }

        public string ContextMenu
        {
            get
            {
                return _contextMenu;
            }

            set
            {
                _contextMenu = value;
            }
        }

        public TaskPaneTab TaskPaneTab
        {
            get
            {
                return _taskPaneTab;
            }

            set
            {
                _taskPaneTab = value;
            }
        }

        #endregion Properties
    }
}
