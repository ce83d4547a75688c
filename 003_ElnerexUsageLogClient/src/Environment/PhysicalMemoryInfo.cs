/*
 * Measures total and free physical memory in bytes with a WMI query. Initialize zeroes both counts
 * and sums TotalVisibleMemorySize and FreePhysicalMemory over every CIM_OperatingSystem instance
 * returned. It then scales the kilobyte sums to bytes. Until Initialize is called, the values are
 * whatever the constructor was given.
 */
using System;
using System.Management;
using Elnerex.UsageLog.Common;

namespace Elnerex.UsageLog.Client.Environment
{
    /// <summary>
    /// Class used for logging information about the physical memory on the machine.
    /// </summary>
    public class PhysicalMemoryInfo
    {
        #region Fields

        private ulong _total;
        private ulong _free;

        #endregion Fields

        #region Constructors

        public PhysicalMemoryInfo()
            : this(0, 0)
        {
        }

        public PhysicalMemoryInfo(ulong total, ulong free)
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
                // Prepare query.
                ObjectQuery query = new ObjectQuery("select * from CIM_OperatingSystem");

                // Execute query.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
                {
                    using (ManagementObjectCollection managementObjectCollection = searcher.Get())
                    {
                        // Collect partial data.
                        foreach (ManagementObject managementObject in managementObjectCollection)
                        {
                            // WMI reports both properties in kilobytes as unsigned 64-bit values,
                            // and the (ulong) unboxing below depends on that. A null property adds
                            // nothing to the sum.
                            object totalMemory = managementObject.GetPropertyValue("TotalVisibleMemorySize");
                            object freeMemory = managementObject.GetPropertyValue("FreePhysicalMemory");

                            // Update total.
                            _total += totalMemory != null ? (ulong)totalMemory : 0;

                            // Update free.
                            _free += freeMemory != null ? (ulong)freeMemory : 0;
                        }
                    }
                }

                // Converts the kilobyte sums to bytes by multiplying by
                // Constants.BytesPerKilobyte. This happens once, after every instance has been
                // added.
                _total = _total * Constants.BytesPerKilobyte;
                _free = _free * Constants.BytesPerKilobyte;
            }
            catch (UnauthorizedAccessException)
            {
                // Only an access denial is handled here, and it resets both values to zero. Any
                // other exception from the query goes up to the caller.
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
