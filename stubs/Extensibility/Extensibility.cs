// Stand-in for the COM add-in contract (Extensibility.dll): the interface a host calls on an add-in.
using System;

namespace Extensibility
{
    public enum ext_ConnectMode
    {
        ext_cm_Startup = 1
    }

    public enum ext_DisconnectMode
    {
    }

    public interface IDTExtensibility2
    {
        void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom);
        void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom);
        void OnAddInsUpdate(ref Array custom);
        void OnStartupComplete(ref Array custom);
        void OnBeginShutdown(ref Array custom);
    }
}
