/*
 * A COM-visible holder of the Qat contents as a string array, reached only through IQatInfo
 * because ClassInterfaceType.None generates no class interface.
 */
using System.Runtime.InteropServices;

namespace Elnerex.UsageLog.Client.Environment
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("B815DF48-B59D-4ba2-9DE2-5ECAC7754851")]
    [ProgId("Elnerex.Library.QatInfo")]
     public class QatInfo : IQatInfo
    {
        #region Fields
            /// <summary>
            /// Null after the public constructor. SetContents and the Contents setter do the same
            /// thing: each stores the caller's array reference rather than a copy.
            /// </summary>
            private string[] _contents;
        #endregion Fields

        #region Constructors

        public QatInfo()
            : this(null)
        {
        }

        private QatInfo(string[] contents)
        {
            _contents = contents;
        }

        #endregion Constructors

        #region Public Methods
        public void SetContents(string[] contents)
        {
            _contents = contents;
        }

        #endregion Public Methods

        #region Properties

        public string[] Contents
        {
            get
            {
                return _contents;
            }

            set
            {
                _contents = value;
            }
        }

        #endregion Properties
    }
}
