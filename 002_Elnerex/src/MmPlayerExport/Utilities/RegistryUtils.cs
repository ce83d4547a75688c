using System;
using Microsoft.Win32;

namespace Elnerex.MmPlayerExport.Utilities
{
    public static class RegistryUtils
    {
        /// <summary>
        /// Reads the specified registry key under the CurrentUser hive.
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public static object ReadUserRegistryKey(string keyName)
        {
            // Assume failure.
            object returnValue = null;
            try
            {
                // Look in CurrentUser for the value.
                using (RegistryKey theKey = Registry.CurrentUser.OpenSubKey(Constants.PlayerExportSubKey))
                {
                    if (theKey != null)
                    {
                        returnValue = theKey.GetValue(keyName);
                    }
                }
            }
            catch (Exception err)
            {
                // If unsuccessful, handle error.
                Utils.HandleError(err);
            }
            return returnValue;
        }

        /// <summary>
        /// Reads the specified registry key under the LocalMachine hive.
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public static object ReadMachineRegistryKey(string keyName)
        {
            // Assume failure.
            object returnValue = null;
            try
            {
                // Look in LocalMachine for the value.
                using (RegistryKey theKey = Registry.LocalMachine.OpenSubKey(Constants.PlayerExportSubKey))
                {
                    if (theKey != null)
                    {
                        returnValue = theKey.GetValue(keyName);
                    }
                }
            }
            catch (Exception err)
            {
                // If unsuccessful, handle error.
                Utils.HandleError(err);
            }
            return returnValue;
        }


        /// <summary>
        /// Writes the specified value to the specified name under the CurrentUser hive.
        /// </summary>
        /// <param name="keyName"></param>
        /// <param name="keyValue"></param>
        /// <param name="kind"></param>
        /// <returns></returns>
        public static bool WriteUserRegistryKey(string keyName, object keyValue, RegistryValueKind kind)
        {
            bool success = true;
            try
            {
                // Open the AddIn key, creating as needed.
                using (RegistryKey plugInKey = Registry.CurrentUser.CreateSubKey(Constants.PlayerExportSubKey))
                {
                    plugInKey.SetValue(keyName, keyValue, kind);
                }
            }
            catch (Exception err)
            {
                success = false;
                Utils.HandleError(err);
            }
            return success;
        }


        /// <summary>
        /// Writes the specified value to the specified name under the LocalMachine hive.
        /// </summary>
        /// <param name="keyName"></param>
        /// <param name="keyValue"></param>
        /// <param name="kind"></param>
        /// <returns></returns>
        public static bool WriteMachineRegistryKey(string keyName, object keyValue, RegistryValueKind kind)
        {
            bool success = true;
            try
            {
                // Open the AddIn key, creating as needed.
                using (RegistryKey plugInKey = Registry.LocalMachine.CreateSubKey(Constants.PlayerExportSubKey))
                {
                    plugInKey.SetValue(keyName, keyValue, kind);
                }
            }
            catch (Exception err)
            {
                success = false;
                Utils.HandleError(err);
            }
            return success;
        }

        /// <summary>
        /// Initialize the Registry Values
        /// </summary>
        /// <param name="keyName"></param>
        /// <param name="defaultValue"></param>
        /// <param name="kind"></param>
        /// <returns></returns>
        public static object InitializeRegistryValue(string keyName, object defaultValue, RegistryValueKind kind)
        {
            // Assume we use the default.
            object returnValue = defaultValue;

            try
            {
                // If not found, create under the current user; otherwise return the found value.
                object foundKeyValue = ReadUserRegistryKey(keyName);
                if (foundKeyValue == null)
                {
                    WriteUserRegistryKey(keyName, defaultValue, kind);
                }
                else
                {
                    returnValue = foundKeyValue;
                }
            }
            catch (Exception err)
            {
                Utils.HandleError(err);
            }

            return returnValue;
        }
    }
}
