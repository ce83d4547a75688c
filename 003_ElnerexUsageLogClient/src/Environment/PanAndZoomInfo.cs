/*
 * A COM-visible holder of one flag telling whether the pan and zoom view is shown, reached through
 * IPanAndZoomInfo alone because ClassInterfaceType.None generates no class interface.
 */
using System.Runtime.InteropServices;

namespace Elnerex.UsageLog.Client.Environment
{
    [ProgId("Elnerex.Library.PanAndZoomInfo")]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("09F312C6-9B0F-457e-B523-C39B81B3C36D")]
    public class PanAndZoomInfo : IPanAndZoomInfo
    {
        #region Fields

        /// <summary>
        /// False unless a caller passes true or sets Visible; nothing here reads the user interface
        /// itself.
        /// </summary>
        private bool _visible;

        #endregion Fields

        #region Constructors

        public PanAndZoomInfo()
            : this(false)
        {
        }

        public PanAndZoomInfo(bool visible)
        {
            _visible = visible;
        }

        #endregion Constructors

        #region Properties

        public bool Visible
        {
            get
            {
                return _visible;
            }

            set
            {
                _visible = value;
            }
        }

        #endregion Properties
    }
}
