using Extensibility;
using System;
using System.Runtime.InteropServices;
using System.Windows;

using Elnerex.MindManager.Interop;
using Elnerex.UsageLog.Common.Utilities;
using System.Runtime.CompilerServices;

namespace Elnerex.WebDAVFileExplorer
{
    /// <summary>The object for implementing an Add-in.</summary>
    /// <seealso class='IDTExtensibility2' />
    [ComVisible(true)]
    [CLSCompliant(false)]
    [ProgId("Elnerex.WebDav.FileExplorer.2")]
    [Guid("3764F088-9FC5-43cd-ABFE-6BB604823D94")]
    public class Connect : IDTExtensibility2
    {
        private FileExplorerComponent m_component;
        /// <summary>Implements the constructor for the Add-in object.</summary>
        public Connect() { }

        /// <summary>Implements the OnConnection method of the IDTExtensibility2 interface.</summary>
        /// <remarks>Add-in connection process continues in the form shown when this method completes.</remarks>
        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            try
            {
                Application mindManager = (Application)application;

                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(mindManager.MindManagerLanguage); //Localize
                m_component = new FileExplorerComponent(mindManager);

            }
            catch (Exception e)
            {
                Utils.HandleError(e);
            }
        }

        /// <summary>Implements the OnDisconnection method of the IDTExtensibility2 interface.</summary>
        /// <remarks>This is called when the Add-in is being unloaded.</remarks>
        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
            try
            {
                if (m_component != null)
                {
                    m_component.Dispose();
                }
            }
            catch (Exception e)
            {
                Utils.HandleError(e);
            }
        }

        /// <summary>Implements the OnAddInsUpdate method of the IDTExtensibility2 interface.</summary>
        /// <param name='custom'>Array of parameters that are host application specific.</param>
        public void OnAddInsUpdate(ref Array custom)
        {
        }

        /// <summary>Implements the OnStartupComplete method of the IDTExtensibility2 interface.</summary>
        /// <param name='custom'>Array of parameters that are host application specific.</param>
        public void OnStartupComplete(ref Array custom)
        {
        }

        /// <summary>Implements the OnBeginShutdown method of the IDTExtensibility2 interface.</summary>
        /// <param name='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnBeginShutdown(ref Array custom)
        {
        }

    }
}
