/*
 * Keeps the id of the task pane tab where a command ran, together with the tab selected before it.
 * CommandContext creates one only when the current id is non-empty, and may pass a null or empty
 * previous id.
 */
using System.Xml.Serialization;

namespace Elnerex.UsageLog.Client
{
    /// <summary>
    /// This class will record the ids of the current and previously
    /// selected tab in the task pane control
    /// </summary>
    public class TaskPaneTab
    {
        #region Fields

        private string _previousId;
        private string _id;

        #endregion Fields

        #region Constructors

        public TaskPaneTab()
        {
            _previousId = null;
            _id = null;
        }

        /// <summary>
        /// The previous id comes first here, unlike RibbonTab, so swapping the arguments records
        /// the two tabs the wrong way round without any error.
        /// </summary>
        public TaskPaneTab(string previousId, string id)
        {
            _previousId = previousId;
            _id = id;
        }

        #endregion Constructors

        #region Properties

        public string Id
        {
            get
            {
                return _id;
            }

            set
            {
                _id = value;
            }
        }

        public string PreviousId
        {
            get
            {
                return _previousId;
            }

            set
            {
                _previousId = value;
            }
        }

        #endregion Properties
    }
}
