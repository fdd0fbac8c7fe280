using System;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Visio;
using System.Drawing.Imaging;
using RackException = UtilityManager.RackException;
using UtilityManager;

namespace VisioManager
{
    class RackToolBar
    {
        CommandBars _visioCmdBars;
        CommandBar _rackCmdBar;
        #region CommandBarButton
        CommandBarButton btnConfigure;
        CommandBarButton btnImportData;
        CommandBarButton btnAnalyze;
        CommandBarButton btnVirtualize;
        CommandBarButton btnHelp;
        #endregion
        String toolbarName;
        private Document _rackDocument;

        /// <summary>
        /// Write-only. Until it is set, _rackDocument is null, and the button handlers' calls throw
        /// NullReferenceException, which their general catch shows as the same message.
        /// </summary>
        internal Document RackDocument
        {
            set { _rackDocument = value; }
        }
        
        /// <summary>
        /// Not wrapped in try/catch, so a failure here is not turned into the message box the other
        /// buttons show.
        /// </summary>
        void btnConfigure_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            Application.ConfigureAddin();
        }

        /// <summary>
        /// Handler signature matches the CommandBarButton Click event; CancelDefault is left
        /// untouched.
        /// </summary>
        void btnImportData_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                _rackDocument.ImportData();
            }
            catch (RackException RackExp)
            {
                // Unwrap the RackException so the handler gets the underlying cause rather than
                // the wrapper; this catch must stay above the general one, or C# rejects it as
                // unreachable.
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), RackExp.InnerException);
            }
            catch (Exception Exp)
            {
                // Any other exception is passed through as is, with the same caption and user
                // message.
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), Exp);
            }
        }
            
        void btnAnalyze_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                _rackDocument.StartAnalyzeThread(null);
            }
            catch (RackException RackExp)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), RackExp.InnerException);
            }
            catch (Exception Exp)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), Exp);
            }

        }

        void btnVirtualize_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                _rackDocument.VirtualizeRack();
            }
            catch (RackException RackExp)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), RackExp.InnerException);
            }
            catch (Exception Exp)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), Exp);
            }
        }

    }
}
