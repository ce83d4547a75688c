/*
 * Opens the user's mail program on a new mail with one file attached, through the Simple MAPI call
 * MAPISendMail. CreateEmail copies a single file descriptor into unmanaged memory and points the
 * message at it. It asks MAPI to log on with UI and to show the compose dialog. The descriptor's
 * memory is released in finally, whatever the call returns.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Elnerex.MmPlayerExport
{
    /// <summary>
    /// Opens a new mail in the user's mail program, through Simple MAPI.
    /// </summary>
    public static class Mailer
    {
        private const int MAPI_USER_ABORT = 1;
        private const int MAPI_LOGON_UI = 0x1;
        private const int MAPI_DIALOG = 0x8;

        /// <summary>
        /// The fields mirror the Simple MAPI message structure in order and type, because
        /// sequential layout copies them in declaration order. As a class, it is passed to the
        /// native call as a pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationId;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int reserved;
            public int flags;
            /// <summary>
            /// -1 tells Simple MAPI not to place the attachment at any position in the body text.
            /// </summary>
            public int position = -1;
            public string pathName;
            public string fileName;
            public IntPtr fileType;
        }

        [DllImport("mapi32.dll", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr uiParam, MapiMessage message, int flags, int reserved);

        /// <summary>
        /// Opens a new mail with the file attached; throws when the mail program fails.
        /// </summary>
        public static void CreateEmail(string file)
        {
            MapiFileDesc attachment = new MapiFileDesc { pathName = file, fileName = Path.GetFileName(file) };
            IntPtr files = Marshal.AllocHGlobal(Marshal.SizeOf(attachment));
            try
            {
                // Copies the descriptor into the block that message.files points to. Its two
                // strings go in as newly allocated ANSI buffers.
                Marshal.StructureToPtr(attachment, files, false);
                MapiMessage message = new MapiMessage { subject = Path.GetFileName(file), fileCount = 1, files = files };
                int error = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
                // 0 is success and MAPI_USER_ABORT (1) means the user abandoned the mail. Only
                // larger codes are raised as errors.
                if (error > MAPI_USER_ABORT)
                {
                    throw new Exception("The mail could not be created (Simple MAPI error " + error + ").");
                }
            }
            finally
            {
                // Frees the string buffers that StructureToPtr allocated inside the block. The
                // block itself is freed after them.
                Marshal.DestroyStructure(files, typeof(MapiFileDesc));
                Marshal.FreeHGlobal(files);
            }
        }
    }
}
