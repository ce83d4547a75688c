/*
 * Records the ribbon tab a command came from: its id, its URI and the id of the tab selected
 * before it. CommandContext builds one only when the id or the URI is non-empty, so any instance
 * it builds has at least one of them set.
 */
using System.Xml.Serialization;

namespace Elnerex.UsageLog.Client
{
    /// <summary>
    /// This class is meant to include the current ribbon tab and the previous ribbon tab from which the command was clicked.
    /// </summary>
    public class RibbonTab
    {
        #region Fields

        private string _previousId;
        private string _id;
        private string _uri;

        #endregion Fields

        #region Constructors

        public RibbonTab()
        {
            _uri = null;
            _id = null;
            _previousId = null;
        }

        /// <summary>
        /// Parameters come as id, uri, then previous id. TaskPaneTab uses a different order and
        /// takes the previous id first; CommandContext passes the arguments in this order.
        /// </summary>
        public RibbonTab(string id, string uri, string previousid)
        {
            _uri = uri;
            _id = id;
            _previousId = previousid;
        }

        #endregion Constructors

        #region Properties

        public string ID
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

        public string Uri
        {
            get
            {
                return _uri;
            }

            set
            {
                _uri = value;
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
