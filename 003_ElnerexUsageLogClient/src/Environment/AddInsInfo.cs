/*
 * Holds a list of add-in names and exposes it to COM through IAddInsInfo alone, because
 * ClassInterfaceType.None generates no class interface of its own.
 */
using System.Runtime.InteropServices;

namespace Elnerex.UsageLog.Client.Environment
{
     [ClassInterface(ClassInterfaceType.None)]
     [ProgId("Elnerex.Library.AddInsInfo")]
     [Guid("C6511FD5-8A11-4377-AF88-350DA266FFBC")]
     public class AddInsInfo :IAddInsInfo
    {
        #region Fields
         /// <summary>
         /// Null after the public constructor. SetAddIns and the AddIns setter both store the
         /// caller's array reference as it is, so later edits to that array show through here.
         /// </summary>
         private string[] _addIns;
        #endregion Fields

        #region Constructors

        public AddInsInfo()
            : this(null)
        {
        }

        private AddInsInfo(string[] addIns)
        {
            _addIns = addIns;
        }

        #endregion Constructors

        #region Public Methods
        public void SetAddIns(string[] addIns)
        {
            _addIns = addIns;
        }

        #endregion Public Methods

        #region Properties

        public string[] AddIns
        {
            get
            {
                return _addIns;
            }

            set
            {
                _addIns = value;
            }
        }

        #endregion Properties
    }
}
