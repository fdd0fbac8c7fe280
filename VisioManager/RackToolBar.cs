/*
 * Builds a Visio command bar with caption-only buttons and sends each button's click either to the
 * add-in configuration or to an action on the stored document. CreateToolbar must run once to
 * create the bar and subscribe the handlers. The RackDocument setter must be given a document
 * before the import, analyze or virtualize buttons are clicked. Each of those three handlers
 * reports failures through RackException.HandleExceptions, with captions read from resources,
 * instead of letting them escape into Visio.
 */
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
        /// <summary>
        /// The buttons are held in fields, so their interop wrappers, and with them the Click
        /// subscriptions, stay alive as long as this object does.
        /// </summary>
        CommandBarButton btnConfigure;
        CommandBarButton btnImportData;
        CommandBarButton btnAnalyze;
        CommandBarButton btnVirtualize;
        CommandBarButton btnHelp;
        #endregion
        String toolbarName;
        private Document _rackDocument;

        /// <summary>
        /// Write-only. If it is never set, the three document handlers hit a
        /// NullReferenceException, which their general catch then reports like any other failure.
        /// </summary>
        internal Document RackDocument
        {
            set { _rackDocument = value; }
        }
        
        /// <summary>
        /// Builds the add-in's toolbar and joins the button handlers. A toolbar left by another drawing is replaced,
        /// so the buttons act on the drawing opened last.
        /// </summary>
        internal void CreateToolbar()
        {
            _visioCmdBars = (CommandBars)Global.VisioApp.CommandBars;
            toolbarName = Global.GetResourceString("RackServerToolbar_Name");
            // Names are compared exactly. Only the first match is deleted, and stopping there also
            // avoids enumerating further through the collection just changed.
            foreach (CommandBar commandBar in _visioCmdBars)
            {
                if (commandBar.Name == toolbarName)
                {
                    commandBar.Delete();
                    break;
                }
            }
            // The last argument makes the bar temporary, so Office discards it when Visio closes,
            // and CreateToolbar rebuilds it each time.
            _rackCmdBar = _visioCmdBars.Add(toolbarName, MsoBarPosition.msoBarTop, false, true);
            btnConfigure = AddButton("Command_Configure");
            btnConfigure.Click += new _CommandBarButtonEvents_ClickEventHandler(btnConfigure_Click);
            btnImportData = AddButton("Command_ImportData");
            btnImportData.Click += new _CommandBarButtonEvents_ClickEventHandler(btnImportData_Click);
            btnAnalyze = AddButton("Command_Analyze");
            btnAnalyze.Click += new _CommandBarButtonEvents_ClickEventHandler(btnAnalyze_Click);
            btnVirtualize = AddButton("Command_Virtualize");
            btnVirtualize.Click += new _CommandBarButtonEvents_ClickEventHandler(btnVirtualize_Click);
            _rackCmdBar.Visible = true;
        }

        /// <summary>
        /// Before is left missing, so each button is appended after the previous one, and the call
        /// order in CreateToolbar sets the left-to-right order.
        /// </summary>
        private CommandBarButton AddButton(string captionKey)
        {
            CommandBarButton button = (CommandBarButton)_rackCmdBar.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
            button.Caption = Global.GetResourceString(captionKey);
            button.Style = MsoButtonStyle.msoButtonCaption;
            return button;
        }

        /// <summary>
        /// Unlike the other handlers, this has no try block, so any exception from ConfigureAddin
        /// is not routed to HandleExceptions.
        /// </summary>
        void btnConfigure_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            Application.ConfigureAddin();
        }

        void btnImportData_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            // The RackException catch must come before the general one. It passes the wrapped
            // InnerException rather than the RackException itself.
            try
            {
                _rackDocument.ImportData();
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
            
        void btnAnalyze_Click(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                // The call passes null as its only argument. Errors are handled as in the import
                // handler.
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

        /// <summary>
        /// Same error handling as the import handler.
        /// </summary>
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
