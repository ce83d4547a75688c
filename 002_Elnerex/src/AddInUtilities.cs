using System;
using System.IO;
using System.Reflection;
using Elnerex.MmPlayerExport;
using Elnerex.MmPlayerExport.Utilities;
using Elnerex.MindManager.Interop;
using Microsoft.Win32;

namespace Elnerex
{
    /// <summary>
    /// Defines a utility class that provides common reusable routines.
    /// </summary>
    public static class AddInUtilities
    {
        /// <summary>
        /// Returns the value of <see cref="AssemblyTitleAttribute"/> of
        /// the assembly containing <see cref="AddInUtilities"/>.
        /// </summary>
        public static string AssemblyTitle
        {
            get
            {
                // The assembly must carry an AssemblyTitleAttribute; if it has none, the array is
                // empty and indexing it throws IndexOutOfRangeException.
                object[] attributes = typeof(AddInUtilities).Assembly.
                   GetCustomAttributes(typeof(AssemblyTitleAttribute), true);

                AssemblyTitleAttribute assemblyTitle =
                   (AssemblyTitleAttribute)attributes[0];

                return assemblyTitle.Title;
            }
        }

        #region Methods

        /// <summary>
        /// Returns the full path to the specified file located under the PlayerExport add-in's
        /// sys subfolder, based on the assumption that the add-in is installed in the
        /// MindManager's AddIns folder.
        /// </summary>
        /// <param name="fileName">The relative file name, which can contain subdirectories.</param>
        /// <returns>Full path of the image file.</returns>
        public static string ImagePath(string fileName)
        {
            // The path is resolved against the folder of the executing assembly, not the process's
            // current directory. If fileName is rooted, Path.Combine returns it unchanged and the
            // sys folder is ignored.
            string path = Assembly.GetExecutingAssembly().Location;
            path = Path.GetDirectoryName(path);
            path = Path.Combine(path, "sys");
            path = Path.Combine(path, fileName);
            return path;
        }

        /// <summary>
        /// Is LSDInternetConnection Enabled
        /// </summary>
        /// <returns></returns>
        public static bool IsLSDInternetConnectionEnabled()
        {
            // Registry value
            object valueForKeyName;
            
            // build the key string
            string keyString = Constants.PlayerExportSubKey.Replace("AddIns\\Elnerex.MmPlayerExport.1", string.Empty) + "Settings\\";
            // The key becomes Software\Elnerex\MindManager\8\Settings\: the add-in segment is
            // removed and Settings\ is appended. The current user's setting wins. The local
            // machine is consulted only when this key or its value is absent.
            RegistryKey settingsKey = Registry.CurrentUser.OpenSubKey(keyString);
            if (settingsKey == null)
            {
                // Validate this key for local machine.
                return ValidateonLocalMachine(keyString);
            }
            
            // Read the value for the key
            valueForKeyName = settingsKey.GetValue("InternetConnectionEnabled");
            // The value has already been read, so the key can be closed before the checks.
            settingsKey.Close();
            if (valueForKeyName == null)
            {
                // Validate this key for local machine.
                return ValidateonLocalMachine(keyString);
            }

            // Validates for the key value of Internet Connection Enabled
            if (valueForKeyName.ToString() == "0")
            {
                // Value false
                return false;
            }

            // Value true
            return true;
        }

        /// <summary>
        /// Validates the Registry values for Local Machine.
        /// </summary>
        /// <param name="regkey"></param>
        /// <returns>Whether the internet connection is enabled.</returns>
        private static bool ValidateonLocalMachine(string regkey)
        {
            // Used when the current user has no setting. A missing key or value here counts as
            // enabled. Only the string "0" disables the connection, and any other value enables
            // it.
            var settingsKey = Registry.LocalMachine.OpenSubKey(regkey);
            if (settingsKey == null)
            {
                // Value true
                return true;
            }

            // Read the value for the key
            var valueLocalMachine = settingsKey.GetValue("InternetConnectionEnabled");
            settingsKey.Close();
            if (valueLocalMachine == null)
            {
                // Value true
                return true;
            }

            // Validates for the key value of Internet Connection Enabled
            if (valueLocalMachine.ToString() == "0")
            {
                // Value false
                return false;
            }

            // Value true
            return true;
        }
        #endregion
    }
}
