/*
 * A COM-visible record of the ribbon's WindowState, reached only through IRibbonInfo because
 * ClassInterfaceType.None generates no class interface.
 */
using System;
using System.Runtime.InteropServices;

namespace Elnerex.UsageLog.Client.Environment
{
    [ProgId("Elnerex.Library.RibbonInfo")]
    [Guid("F95D57F5-E131-4ef8-8A9A-42AB1E29AE7F")]
    [ClassInterface(ClassInterfaceType.None)]
    public class RibbonInfo : IRibbonInfo
    {
        #region Fields

        private WindowState _state;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// COM creates the object through this parameterless constructor, so such an instance
        /// reports Normal until SetState or the State setter changes it; both write the same field.
        /// </summary>
        public RibbonInfo()
            : this(WindowState.Normal)
        {
        }

        public RibbonInfo(WindowState state)
        {
            _state = state;
        }

        #endregion Constructors

        #region Public Methods

        public void SetState(WindowState state)
        {
            _state = state;
        }

        #endregion Public Methods

        #region Properties

        public WindowState State
        {
            get
            {
                return _state;
            }

            set
            {
                _state = value;
            }
        }

        #endregion Properties
    }
}
