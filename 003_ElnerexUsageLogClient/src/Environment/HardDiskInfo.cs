/*
 * Measures the total and free space of the machine's local fixed disks through a WMI query, and
 * keeps both sums as unsigned byte counts for logging. Callers run Initialize to fill them; the
 * constructors and setters only store the values they are given.
 */
using System;
using System.Management;

namespace Elnerex.UsageLog.Client.Environment
{
    /// <summary>
    /// Class used for logging information about the local hard disks on the machine.
    /// </summary>
    public class HardDiskInfo
    {
        #region Fields

        private ulong _total;
        private ulong _free;

        #endregion Fields

        #region Constructors

        public HardDiskInfo()
            : this(0, 0)
        {
        }

        public HardDiskInfo(ulong total, ulong free)
        {
            _total = total;
            _free = free;
        }

        #endregion Constructors

        #region Public Methods

        public void Initialize()
        {
            // Reset to base settings.
            _total = 0;
            _free = 0;

            try
            {
                // Query local fixed disks only.
                ObjectQuery query = new ObjectQuery("select * from Win32_LogicalDisk where DriveType=3");

                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
                {
                    using (ManagementObjectCollection managementObjectCollection = searcher.Get())
                    {
                        // Sum up all disks.
                        foreach (ManagementObject managementObject in managementObjectCollection)
                        {
                            // Each disk adds its Size and FreeSpace, and a missing property adds
                            // zero. For example, sizes of 500 and 250 with 100 and 50 free give a
                            // total of 750 and a free value of 150. Zeroing both sums first keeps
                            // a second Initialize call from adding onto the first.
                            object diskSize = managementObject.GetPropertyValue("Size");
                            object diskFreeSpace = managementObject.GetPropertyValue("FreeSpace");

                            _total += diskSize != null ? (ulong)diskSize : 0;
                            _free += diskFreeSpace != null ? (ulong)diskFreeSpace : 0;
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Only an access-denied failure is caught, and it discards any partial sums so
                // both values read 0; any other exception passes up to the caller of Initialize.
                _total = 0;
                _free = 0;
            }
        }

        #endregion Public Methods

        #region Properties

        public ulong Total
        {
            get
            {
                return _total;
            }

            set
            {
                _total = value;
            }
        }

        public ulong Free
        {
            get
            {
                return _free;
            }

            set
            {
                _free = value;
            }
        }

        #endregion Properties
    }
}
