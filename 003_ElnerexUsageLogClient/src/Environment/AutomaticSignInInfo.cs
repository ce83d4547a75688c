/*
 * Holds one flag that records whether automatic sign-in is on. It is exposed to COM under a ProgId
 * and a fixed Guid with no generated class interface, so COM callers reach it through
 * IAutomaticSignInInfo.
 */
using System;
using System.Runtime.InteropServices;

namespace Elnerex.UsageLog.Client.Environment
{
    [ProgId("Elnerex.Library.AutomaticSignInInfo")]
    [Guid("AE6AE88C-9929-4a01-9645-7498BB351007")]
    [ClassInterface(ClassInterfaceType.None)]
    public class AutomaticSignInInfo : IAutomaticSignInInfo
    {
        #region Fields

        private bool _automaticSignIn;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The parameterless constructor, which COM creation needs, passes false to the other
        /// constructor, so sign-in starts off.
        /// </summary>
        public AutomaticSignInInfo()
            : this(false)
        {
        }

        public AutomaticSignInInfo(bool automaticSignIn)
        {
            _automaticSignIn = automaticSignIn;
        }

        #endregion Constructors

        #region Properties

        public bool AutomaticSignIn
        {
            get
            {
                return _automaticSignIn;
            }

            set
            {
                _automaticSignIn = value;
            }
        }

        #endregion Properties
    }
}
