/*
 * Connects the Player Export feature to MindManager through the COM add-in interface. On
 * connection it builds one PlayerExportCommand from the host application, and on disconnection it
 * disposes that command. The command object is the only state kept between the two calls. A
 * failure while building it is shown to the user in a message box and is not thrown back to the
 * host.
 */
using Extensibility;
using System;
using System.Runtime.InteropServices;
using Elnerex.MmPlayerExport.Utilities;

namespace Elnerex.MmPlayerExport
{
    /// <summary>The Player Export add-in, created by MindManager through its ProgId.</summary>
    /// <seealso class='IDTExtensibility2' />
    [ComVisible(true)]
    [ProgId(Constants.AddInProgId)]
    [Guid("6C0E1C52-5B0A-4D5E-9A43-2F7B1E9C4A31")]
    public class PlayerExportAddIn : IDTExtensibility2
    {
        private PlayerExportCommand _playerExportCommand;

        /// <summary>Creates the Player Export commands.</summary>
        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            try
            {
                _playerExportCommand = new PlayerExportCommand((Elnerex.MindManager.Interop.Application)application, this);
            }
            catch (Exception e)
            {
                // The exception is shown and not rethrown, so the field stays null and
                // OnDisconnection skips disposal.
                Utils.HandleError(e);
            }
        }

        /// <summary>Removes the Player Export commands.</summary>
        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
            if (_playerExportCommand != null)
            {
                _playerExportCommand.Dispose();
                // Clearing the field makes any later disconnection call do nothing.
                _playerExportCommand = null;
            }
        }

        public void OnAddInsUpdate(ref Array custom)
        {
        }

        public void OnStartupComplete(ref Array custom)
        {
        }

        public void OnBeginShutdown(ref Array custom)
        {
        }
    }
}
