/*
 * Reports Internet connectivity through the wininet InternetGetConnectedState call, plus a power
 * check that returns true unconditionally.
 */
using System.Runtime.InteropServices;

namespace Elnerex.UsageLog.Common
{
    public static class SystemStatus
    {
        /// <summary>
        /// Flag bits that the native call can set in lpdwFlags; IsConnected does not read them.
        /// </summary>
        public enum InetConnState
        {
            modem = 0x01,
            lan = 0x02,
            proxy = 0x04,
            ras = 0x10,
            offline = 0x20,
            configured = 0x40
        }

        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Ansi,
            ExactSpelling = true)]
        static extern bool InternetGetConnectedState(ref int lpdwFlags, int dwReserved);

        public static bool IsConnected()
        {
            int flags = 0;  // must be null or 4 bytes
            // Only the call's return value decides the result; the flags it fills in are
            // discarded.
            if (InternetGetConnectedState(ref flags, 0))
            {
                return true;
            }
            else // not connected
            {
                return false;
            }
        }

        public static bool IsPowered()
        {
            return true;
        }
    }
}
