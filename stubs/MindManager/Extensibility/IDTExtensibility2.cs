// Stand-in for the add-in interface (Extensibility.dll) through which MindManager connects its add-ins.
using System;

namespace Extensibility
{
    public enum ext_ConnectMode { ext_cm_Startup }

    public enum ext_DisconnectMode { ext_dm_HostShutdown }

    public interface IDTExtensibility2
    {
        void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom);
        void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom);
        void OnAddInsUpdate(ref Array custom);
        void OnStartupComplete(ref Array custom);
        void OnBeginShutdown(ref Array custom);
    }
}
