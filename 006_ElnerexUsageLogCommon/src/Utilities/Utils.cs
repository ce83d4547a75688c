/*
 * Windows helper routines for error message boxes, parsing a timestamp string kept in the
 * registry, and starting or stopping a separate log sender program. Start and stop both locate the
 * sender executable under the installation path that SettingsManager reads from the local-machine
 * hive. Both do nothing when that path is empty or the file does not exist. Starting launches the
 * program only when no process with its name is running and then registers it under the current
 * user's Run key. Stopping sends WM_CLOSE to the window found by its title and removes that Run
 * entry.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Elnerex.UsageLog.Common;
using Microsoft.Win32;
using System.IO;

namespace Elnerex.UsageLog.Common.Utilities
{
    /// <summary>
    /// A collection of convenient and useful utilities functions.
    /// </summary>
    public static class Utils
    {
        #region Win32 API Imports

        /// <summary>
        /// Sends the message.
        /// </summary>
        /// <param name="hwnd">The HWND.</param>
        /// <param name="wMsg">The w MSG.</param>
        /// <param name="wParam">The w param.</param>
        /// <param name="lParam">The l param.</param>
        /// <returns></returns>
        [DllImport("User32.dll")]
        public static extern long SendMessage(uint hwnd, uint wMsg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Finds the window.
        /// </summary>
        /// <param name="lpClassName">Name of the lp class.</param>
        /// <param name="lpWindowName">Name of the lp window.</param>
        /// <returns></returns>
        [DllImport("User32.dll")]
        public static extern uint FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Windows message that asks a window to close.
        /// </summary>
        private static readonly uint WM_CLOSE = 0x10;

        #endregion

        /// <summary>
        /// Caption shared by both error dialogs.
        /// </summary>
        private static readonly string ExceptionDialogCaption = "Elnerex MindManager";

        #region Error Handling

        /// <summary>
        /// Handles the error.
        /// </summary>
        /// <param name="ex">The ex.</param>
        public static void HandleError(Exception ex)
        {
            // The stack trace is added so the dialog shows where the exception was raised.
            string message = string.Format("{0}\n{1}", ex.Message, ex.StackTrace);
            MessageBox.Show(null, message, ExceptionDialogCaption,
                MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Display a MindManager error dialog.
        /// </summary>
        /// <param name="message">The message.</param>
        public static void ShowExceptionDialog(string message)
        {
            MessageBox.Show(message, ExceptionDialogCaption,
                MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        #endregion

        /// <summary>
        /// Parses the mm registry date time.
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        /// <returns></returns>
        public static DateTime ParseMmRegistryDateTime(string dateTime)
        {
            DateTime timestamp = DateTime.MinValue;
            // These separators let one Split handle the date part, the divider and the time part.
            char[] chars = { '-', '|', ':' };

            // Parts are expected in the order month, day, year, hour, minute, second; any extra
            // parts are ignored.
            string[] timestampParts = dateTime.Split(chars);

            try
            {
                // Too few parts, non-numeric text or an impossible date all end up in the catch
                // below.
                int month = int.Parse(timestampParts[0]);
                int day = int.Parse(timestampParts[1]);
                int year = int.Parse(timestampParts[2]);
                int hour = int.Parse(timestampParts[3]);
                int minute = int.Parse(timestampParts[4]);
                int second = int.Parse(timestampParts[5]);

                // The fields are taken as UTC, with no local-time conversion.
                timestamp = new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc);
            }
            catch (Exception)
            {
                // Every parsing failure becomes the same ArgumentException, and the original
                // exception is not kept.
                throw new ArgumentException("Cannot parse date/time string.");
            }

            return timestamp;
        }

        /// <summary>
        /// Starts the log sender service.
        /// </summary>
        public static void StartLogSenderService()
        {
            string installationPath = SettingsManager.GetSettings().GetInstallationPath();

            if (string.IsNullOrEmpty(installationPath))
            {
                return;
            }

            // The trailing separator ensures the executable name is appended as a file inside the
            // folder.
            if (!installationPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                installationPath += Path.DirectorySeparatorChar;
            }

            FileInfo procFileInfo = new FileInfo(installationPath + Constants.LogSenderApplnName);

            if (!procFileInfo.Exists)
            {
                return;
            }

            // Matching is by process name without extension, so a running instance from any path
            // prevents a second launch.
            Process[] procList = Process.GetProcessesByName(Constants.LogSenderProcessName);

            if (procList.Length > 0)
            {
                return;
            }

            Process process = new Process();

            process.StartInfo.FileName = procFileInfo.FullName;
            process.EnableRaisingEvents = true;
            process.Start();
            // Dispose releases only the Process object's handle; the started program keeps
            // running.
            process.Dispose();

            //Add Registry key to Run
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.WinStartUpApplns, true))
            {
                // Registers the sender under the per-user Run key, with its executable name as the
                // value name, so Windows starts it at logon.
                key.SetValue(Constants.LogSenderApplnName, procFileInfo.FullName);
            }
        }

        /// <summary>
        /// Stops the log sender service.
        /// </summary>
        public static void StopLogSenderService()
        {
            string installationPath = SettingsManager.GetSettings().GetInstallationPath();

            if (string.IsNullOrEmpty(installationPath))
            {
                return;
            }

            if (!installationPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                installationPath += Path.DirectorySeparatorChar;
            }

            FileInfo procFileInfo = new FileInfo(installationPath + Constants.LogSenderApplnName);

            if (!procFileInfo.Exists)
            {
                return;
            }

            try
            {
                // Finds the window by title alone; FindWindow returns 0 when no window has this
                // title.
                uint windowHandle = FindWindow(null, Constants.LogSenderWindowTitle);
                SendMessage(windowHandle, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);

                //Remove Log sender entry from registry : Run
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.WinStartUpApplns, true))
                {
                    // DeleteValue throws when the entry is absent; that and every other failure in
                    // this block is swallowed by the empty catch, so stopping never reports an
                    // error.
                    key.DeleteValue(Constants.LogSenderApplnName);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
