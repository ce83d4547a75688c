/*
 * Shows the Windows credentials dialog through CredUIPromptForCredentialsW and turns the entered
 * name and password into a CredentialCache entry for the target's folder link with the "Digest"
 * scheme. The caller's info struct, name, password and save flag are passed by ref and come back
 * updated.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace Elnerex.WebDAVFileExplorer
{
    /// <summary>
    /// The Windows credentials prompt (credui)
    /// </summary>
    internal static class ShellLogin
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct CREDUI_INFO
        {
            public int cbSize;
            public IntPtr hwndParent;
            public string pszMessageText;
            public string pszCaptionText;
            public IntPtr hbmBanner;
        }

        [Flags]
        internal enum CREDUI_FLAGS
        {
            DO_NOT_PERSIST = 0x2,
            EXPECT_CONFIRMATION = 0x20000,
            GENERIC_CREDENTIALS = 0x40000
        }

        [DllImport("credui.dll", CharSet = CharSet.Unicode, EntryPoint = "CredUIPromptForCredentialsW")]
        private static extern int CredUIPromptForCredentials(ref CREDUI_INFO pUiInfo, string pszTargetName, IntPtr reserved, int dwAuthError,
            StringBuilder pszUserName, int ulUserNameMaxChars, StringBuilder pszPassword, int ulPasswordMaxChars, ref bool pfSave, CREDUI_FLAGS dwFlags);

        /// <summary>
        /// Prompts for the credentials of a folder; returns them for the folder's URI and "Digest", or null when cancelled
        /// </summary>
        internal static CredentialCache PromptForCredentials(ref CREDUI_INFO pInfo, string pUri, int pAuthError, ref string pUserName, ref string pPassword, ref bool pSave, CREDUI_FLAGS pFlags)
        {
            // credui needs cbSize to hold the structure's marshalled size, so it is set here
            // rather than left to each caller.
            pInfo.cbSize = Marshal.SizeOf(pInfo);
            // The starting text prefills the dialog, and each buffer's capacity is passed as its
            // maximum length.
            StringBuilder user = new StringBuilder(pUserName, 513);
            StringBuilder password = new StringBuilder(pPassword, 256);
            // Any nonzero result, whether cancel or failure, gives null, and the name and password
            // keep the caller's old values.
            if (CredUIPromptForCredentials(ref pInfo, pUri, IntPtr.Zero, pAuthError, user, user.Capacity, password, password.Capacity, ref pSave, pFlags) != 0)
            {
                return null;
            }
            pUserName = user.ToString();
            pPassword = password.ToString();
            CredentialCache cache = new CredentialCache();
            // The credential is keyed to the folder link, not to pUri itself, so CredentialCache
            // prefix matching also finds it for URIs under that folder; new Uri throws if the link
            // is not absolute.
            cache.Add(new Uri(Commons.GetFolderlinkfromHyperlink(pUri)), "Digest", new NetworkCredential(pUserName, pPassword));
            return cache;
        }
    }
}
