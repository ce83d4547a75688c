/*
 * A COM-visible holder of one purchased flag, reachable only through IPurchasedStatusInfo because
 * ClassInterfaceType.None generates no class interface of its own.
 */
using System.Runtime.InteropServices;

namespace Elnerex.UsageLog.Client.Environment
{
    [ProgId("Elnerex.Library.PurchasedStatusInfo")]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("E5541FBB-17C5-4878-BD6C-55331C23F419")]
    public class PurchasedStatusInfo : IPurchasedStatusInfo
    {
        #region Fields

        /// <summary>
        /// Defaults to false through the parameterless constructor. The value is whatever a caller
        /// supplies, since no lookup happens here.
        /// </summary>
        private bool _purchased;

        #endregion Fields

        #region Constructors

        public PurchasedStatusInfo()
            : this(false)
        {
        }

        public PurchasedStatusInfo(bool purchased)
        {
            _purchased = purchased;
        }

        #endregion Constructors

        #region Properties

        public bool PurchasedStatus
        {
            get
            {
                return _purchased;
            }

            set
            {
                _purchased = value;
            }
        }

        #endregion Properties
    }
}
