/*
 * Keeps the WindowState of a window for the usage log and exposes it to COM through IWindowInfo
 * alone, because ClassInterfaceType.None generates no class interface.
 */
using System;
using System.Runtime.InteropServices;

namespace Elnerex.UsageLog.Client.Environment
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("88CE9FA0-E106-4c67-8168-1463241A3DFA")]
    [ProgId("Elnerex.Library.WindowInfo")]
    public class WindowInfo : IWindowInfo
    {
         #region Fields

        private WindowState _state;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// COM can create the object only through this parameterless constructor, so such instances
        /// start at Normal. SetState and the State setter are two routes to the same field.
        /// </summary>
        public WindowInfo()
            : this(WindowState.Normal)
        {
        }

        public WindowInfo(WindowState state)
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
