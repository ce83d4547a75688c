/*
 * Records the name of the active task pane. It is exposed to COM under a ProgId and a fixed Guid
 * with no generated class interface, so COM callers use ITaskPaneInfo.
 */
using System.Runtime.InteropServices;

namespace Elnerex.UsageLog.Client.Environment
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("414B5A53-054E-4801-B20F-E9A55986C724")]
    [ProgId("Elnerex.Library.TaskPaneInfo")]
    public class TaskPaneInfo :  ITaskPaneInfo
    {
         #region Fields

        private string _activePane;

        #endregion Fields

        #region Constructors

        public TaskPaneInfo()
            : this(null)
        {
        }

        public TaskPaneInfo(string activePane)
        {
            _activePane = activePane;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Writes the same field as the ActivePane setter, giving callers a method-call route to
        /// the value. Null is stored as given.
        /// </summary>
        public void SetActivePane(string activePane)
        {
            _activePane = activePane;
        }

        #endregion Public Methods

        #region Properties

        public string ActivePane
        {
            get
            {
                return _activePane;
            }

            set
            {
                _activePane = value;
            }
        }

        #endregion Properties
    }
}
