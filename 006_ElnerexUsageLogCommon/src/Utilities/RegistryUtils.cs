using Microsoft.Win32;
using System.Windows.Forms;

namespace Elnerex.UsageLog.Common.Utilities
{
    /// <summary>
    /// Provides functions for accessing the registry.
    /// </summary>
    public static class RegistryUtils
    {
        /// <summary>
        /// Read a named value from the requested key in the HKEY_CURRENT_USER hive.
        /// If the key or value does not exist or an error occurs, null (Nothing) is returned.
        /// </summary>
        /// <param name="keyName">The name of the subkey to read.</param>
        /// <param name="valueName">The name of the value to read.</param>
        /// <returns></returns>
        public static object ReadHkcuRegistryValue(string keyName, string valueName)
        {
            return ReadRegistryValue(Registry.CurrentUser, keyName, valueName);
        }

        /// <summary>
        /// Read a named value from the requested key in the HKEY_LOCAL_MACHINE hive. 
        /// If the key or value does not exist or an error occurs, null (Nothing) is returned.
        /// </summary>
        /// <param name="keyName">The name of the subkey to read.</param>
        /// <param name="valueName">The name of the value to read.</param>
        /// <returns></returns>
        public static object ReadHklmRegistryValue(string keyName, string valueName)
        {
            return ReadRegistryValue(Registry.LocalMachine, keyName, valueName);
        }

        /// <summary>
        /// Read a named value from the requested key in the specified Registry hive.
        /// If the key or value does not exist, null (Nothing) is returned.
        /// </summary>
        /// <param name="hive">The hive.</param>
        /// <param name="keyName">The name of the subkey to read.</param>
        /// <param name="valueName">The name of the value to read.</param>
        /// <returns></returns>
        public static object ReadRegistryValue(RegistryKey hive, string keyName, string valueName)
        {
            object value = null;

            // Opened read-only. A missing key returns null, so the value stays null.
            using (RegistryKey key = hive.OpenSubKey(keyName))
            {
                if (key != null)
                {
                    // Returns null when the value name is absent.
                    value = key.GetValue(valueName);
                }
            }

            return value;
        }

        /// <summary>
        /// Write the specified value to the specified key in the HKEY_CURRENT_USER hive.
        /// </summary>
        /// <param name="keyName">The name of the subkey to write.</param>
        /// <param name="valueName">The name of the value to write.</param>
        /// <param name="value">The value to write.</param>
        /// <param name="kind">The kind.</param>
        /// <returns></returns>
        public static bool WriteHkcuRegistryValue(string keyName, string valueName,
            object value, RegistryValueKind kind)
        {
            return WriteRegistryValue(Registry.CurrentUser, keyName, valueName, value, kind);
        }

        /// <summary>
        /// Write the specified value to the specified key in the HKEY_LOCAL_MACHINE hive.
        /// </summary>
        /// <param name="keyName">The name of the subkey to write.</param>
        /// <param name="valueName">The name of the value to write.</param>
        /// <param name="value">The value to write.</param>
        /// <param name="kind">The kind.</param>
        /// <returns></returns>
        public static bool WriteHklmRegistryValue(string keyName, string valueName,
            object value, RegistryValueKind kind)
        {
            return WriteRegistryValue(Registry.LocalMachine, keyName, valueName, value, kind);
        }

        /// <summary>
        /// Write the specified value to the specified key in the specified Registry hive.
        /// </summary>
        /// <param name="hive">The registry hive.</param>
        /// <param name="keyName">The name of the subkey to write.</param>
        /// <param name="valueName">The name of the value to write.</param>
        /// <param name="value">The value to write.</param>
        /// <param name="kind">The kind.</param>
        /// <returns></returns>
        public static bool WriteRegistryValue(RegistryKey hive, string keyName, string valueName,
            object value, RegistryValueKind kind)
        {
            bool success = true;

            try
            {
                // CreateSubKey opens the key writable, creating it if needed
                using (RegistryKey key = hive.CreateSubKey(keyName))
                {
                    // Throws ArgumentException if the value does not fit the kind. That is caught
                    // and reported as false.
                    key.SetValue(valueName, value, kind);
                }
            }
            catch // any exception is an error as per the design
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Initialize the specified value in the HKEY_CURRENT_USER hive. The preexisting value
        /// is left intact if it is not null.
        /// </summary>
        /// <param name="keyName">The name of the subkey to read.</param>
        /// <param name="valueName">The name of the value to read.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="kind">The kind.</param>
        /// <returns></returns>
        public static object InitializeHkcuRegistryValue(string keyName, string valueName,
            object defaultValue, RegistryValueKind kind)
        {
            return InitializeRegistryValue(Registry.CurrentUser, keyName, valueName, defaultValue, kind);
        }

        /// <summary>
        /// Initialize the specified value in the HKEY_LOCAL_MACHINE hive. The preexisting value
        /// is left intact if it is not null.
        /// </summary>
        /// <param name="keyName">The name of the subkey to read.</param>
        /// <param name="valueName">The name of the value to read.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="kind">The kind.</param>
        /// <returns></returns>
        public static object InitializeHklmRegistryValue(string keyName, string valueName,
            object defaultValue, RegistryValueKind kind)
        {
            return InitializeRegistryValue(Registry.LocalMachine, keyName, valueName, defaultValue, kind);
        }

        /// <summary>
        /// Initialize the specified value in the specified Registry hive. The preexisting value
        /// is left intact if it is not null.
        /// </summary>
        /// <param name="hive">The Registry hive.</param>
        /// <param name="keyName">The name of the subkey to read.</param>
        /// <param name="valueName">The name of the value to read.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="kind">The kind.</param>
        /// <returns></returns>
        public static object InitializeRegistryValue(RegistryKey hive, string keyName, string valueName,
            object defaultValue, RegistryValueKind kind)
        {
            // Defaults-or-Setting value is given to the user
            object value = defaultValue;

            // Whatever is stored wins, even if its type differs from the default's, for example a
            // DWord where a QWord default was given. Callers must accept either type.
            object storedValue = ReadRegistryValue(hive, keyName, valueName);

            // Only a missing key or value counts as absent. A stored zero or empty string is
            // returned as it is.
            if (storedValue == null)
            {
                // The write result is ignored, so the default is returned even when it could not
                // be stored.
                WriteRegistryValue(hive, keyName, valueName, defaultValue, kind);
            }
            else
            {
                value = storedValue;
            }

            return value;
        }
    }

}
