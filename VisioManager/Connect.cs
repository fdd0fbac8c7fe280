/*
 * Loads the add-in: Visio calls OnConnection, which stores the Visio application in Global and
 * calls Application.Start to hook its events and wrap the add-in's drawings that are already open.
 * Any failure is shown in a message box. The other IDTExtensibility2 members do nothing.
 */
namespace VisioManager
{
    using System;
    using System.Runtime.InteropServices;
    using Extensibility;
    using UtilityManager;

    /// <summary>
    /// The add-in's entry point: Visio calls OnConnection when it loads the add-in.
    /// </summary>
    [ComVisible(true)]
    [ProgId("VisioManager.Connect")]
    public class Connect : IDTExtensibility2
    {
        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            try
            {
                // Global.VisioApp must be set first because Start reads it; a host object that is
                // not a Visio Application fails this cast and lands in the general catch.
                Global.VisioApp = (Microsoft.Office.Interop.Visio.Application)application;
                Application.Start();
            }
            catch (RackException ex)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex.InnerException);
            }
            catch (Exception ex)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex);
            }
        }

        public void OnDisconnection(ext_DisconnectMode removeMode, ref Array custom)
        {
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
