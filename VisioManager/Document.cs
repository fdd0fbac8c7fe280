namespace VisioManager
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Globalization;
    using System.Threading;
    using System.Windows.Forms;
    using Microsoft.Office.Interop.Visio;
    using RackServerManager;
    using UtilityManager;

    /// <summary>
    /// This class represents a document in Rack Server Add-In for Visio.
    /// </summary>
    internal partial class Document
    {
        /// <summary>
        /// Menu built for this document in the constructor; later code refreshes its UI state by
        /// passing names such as "ToggleStatus", "SetStatusWindow" and "ResetStatusWindow".
        /// </summary>
        public RackServerMenu docMenu;
        /// <summary>
        /// Add-on window that hosts the status dialog. It is built on first use by the StatusWindow
        /// getter and set back to null by StatusWindowClosed, so the next access builds a new one.
        /// </summary>
        AddonWindowWrapper m_statusWindow;
        /// <summary>
        /// Set true only after ConfigureForAddin has written the document cell. The save and
        /// NoEventsPending handlers do nothing while it is false.
        /// </summary>
        bool docConfigured;
        /// <summary>
        /// Hand-off between the save handler and NoEventsPending: it is set after the save handler
        /// sets the cell to FALSE, and it is cleared once NoEventsPending has set the cell back to
        /// TRUE.
        /// </summary>
        bool documentSaved;
        /// <summary>
        /// Status dialog shared with the add-on window as its FormToShow. It is created lazily by
        /// the StatusWindow getter and refreshed from the window when an analysis starts.
        /// </summary>
        StatusDlg statusDlg;
        /// <summary>
        /// True from the moment StartAnalyzeThread commits to a run until StopAnalyze runs. While
        /// it is set, shape and page deletes are refused, a new analysis is refused, and closing
        /// asks first.
        /// </summary>
        internal bool analysisOn;
        /// <summary>
        /// Set on the host document by CheckIfDocumentInUse and cleared in StopDiagramGeneration's
        /// finally block. It guards deletes, close and analysis start in the same way as
        /// analysisOn.
        /// </summary>
        internal bool diagramGenerationOn;
        /// <summary>
        /// Stays null when the constructor is given a null document, because the constructor
        /// returns before this assignment.
        /// </summary>
        private Microsoft.Office.Interop.Visio.Document visioDocument;
        /// <summary>
        /// Worker that builds the colo diagram. It may be handed to a different wrapper through
        /// ColoDiagramThread when the diagram goes into a new document.
        /// </summary>
        private Thread _ColoDiagramThread;
        /// <summary>
        /// Worker that runs the rack analysis. It is suspended and resumed around modal dialogs and
        /// aborted on cancel.
        /// </summary>
        private Thread _AnalyzeThread;
        /// <summary>
        /// A fresh GUID string for each wrapper instance, assigned in the constructor.
        /// </summary>
        internal string UniqueID;
        
        /// <summary>
        /// The colo, rack and server recordsets attached during import. Each is reset to null when
        /// Visio deletes a recordset with the matching configured name.
        /// </summary>
        private DataRecordset coloDR;
        private DataRecordset rackDR;
        private DataRecordset serverDR;
        
        /// <summary>
        /// Both helpers are given this wrapper and the raw Visio document in the constructor and
        /// are then called from the marker and analysis paths.
        /// </summary>
        private RackAnalyzer rackAnalyzer;
        private RackVirtualizer rackVirtualizer;

        /// <summary>
        /// Exposes the server recordset so other code can read or replace it; CheckIfDocumentInUse
        /// fills it on the host document.
        /// </summary>
        public DataRecordset ServerDR
        {
            get { return serverDR; }
            set { serverDR = value; }
        }

        /// <summary>
        /// Exposes the rack recordset, which CreateColoDiagram filters by colo name to find the
        /// racks to drop.
        /// </summary>
        public DataRecordset RackDR
        {
            get { return rackDR; }
            set { rackDR = value; }
        }

        /// <summary>
        /// Present Visio Document.
        /// </summary>
        public Microsoft.Office.Interop.Visio.Document VisioDocument
        {
            get { return visioDocument; }
        }

        /// <summary>
        /// The _ColoDiagramThread property will set a worker thread, which will be used for displaying colo racks.
        /// </summary>
        public Thread ColoDiagramThread
        {
            // Write-only. CheckIfDocumentInUse uses it to give the running worker to the host
            // document, so that document's modal, close and cancel handlers can suspend, resume or
            // abort it.
            set { _ColoDiagramThread = value; }
        }
	
	    /// <summary>
        /// Constructor
	    /// </summary>
	    /// <param name="visioDocument">Instance of Visio document</param>
        public Document(Microsoft.Office.Interop.Visio.Document visioDocument)
        {
            // With a null document the constructor returns at once, so no events, menu, toolbar,
            // status window or helpers are set up for this wrapper.
            if (visioDocument == null)
                return;

            try
            {
                // The id is assigned first, so it is set even if a later step throws.
                UniqueID = Guid.NewGuid().ToString();
                this.visioDocument = visioDocument;
                // Visio events are hooked before the menu and the document cell are set up, so
                // handlers may fire while the rest of the constructor is still running.
                SetupVisioEvents();
                this.docMenu = new RackServerMenu();
                docMenu.BuildMenu(this);
                docMenu.CreateToolbar(this);
                // Writes the document cell and sets docConfigured; if that write fails, the whole
                // load fails with a RackException.
                ConfigureForAddin();
                // The first access to StatusWindow creates the status dialog and the add-on
                // window, so the window exists before any analysis starts.
                StatusWindow.Activate();
                rackAnalyzer = new RackAnalyzer();
                // The analyzer and virtualizer are created last; until then, marker commands that
                // use them would find them null.
                rackAnalyzer.RackDocument = this;
                rackAnalyzer.VisioDocument = visioDocument;
                rackVirtualizer = new RackVirtualizer();
                rackVirtualizer.RackDocument = this;
                rackVirtualizer.VisioDocument = visioDocument;
            }
            catch (RackException ex)
            {
                // A RackException from any step is wrapped again using only its inner exception,
                // and any other exception is wrapped whole, so callers always get a RackException
                // labelled "Document load".
                throw new RackException("Document load", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Document load", ex);
            }
        }
        
        /// <summary>
        /// Handler for AfterModal event of Visio application object.
        /// This event will be called after modal's complete.
        /// </summary>
        /// <param name="app">Instance of Visio application object</param>
        private void Application_AfterModal(Microsoft.Office.Interop.Visio.Application app)
        {
            // Pairs with Application_BeforeModal: each worker that is still alive is resumed once
            // the modal dialog closes. The IsAlive check skips threads that have already finished
            // or were never started.
            if (_ColoDiagramThread != null && _ColoDiagramThread.IsAlive)
            {
                _ColoDiagramThread.Resume();
            }
            if (_AnalyzeThread != null && _AnalyzeThread.IsAlive)
            {
                _AnalyzeThread.Resume();
            }
        }
        
        /// <summary>
        /// Handler for BeforeModal event of Visio application object.
        /// This event will be called before modal's display.
        /// </summary>
        /// <param name="app">Instance of Visio application object</param>
        private void Application_BeforeModal(Microsoft.Office.Interop.Visio.Application app)
        {
            // While Visio shows a modal dialog, each live worker thread is suspended and then
            // resumed in Application_AfterModal. This means a worker can stay parked for as long
            // as the dialog is open.
            if (_ColoDiagramThread != null && _ColoDiagramThread.IsAlive)
            {
                _ColoDiagramThread.Suspend();
            }
            if (_AnalyzeThread != null && _AnalyzeThread.IsAlive)
            {
                _AnalyzeThread.Suspend();
            }
        }
        
        /// <summary>
        /// Handler for BeforeDocumentClose event of Visio Document.
        /// This event will be called before closing document.
        /// </summary>
        /// <param name="visioDocument">Instance of visio document</param>
        private void visioDocument_BeforeDocumentClose(Microsoft.Office.Interop.Visio.Document visioDocument)
        {
            try
            {
                // The name is lower-cased, so ".VSS" and ".vss" both match. Stencils, found by
                // extension or by document type, return early without touching event hooks.
                string fullname = visioDocument.FullName.ToLower(CultureInfo.CurrentCulture);
                if (fullname.EndsWith(".vss", StringComparison.CurrentCulture) || fullname.EndsWith(".vsx", StringComparison.CurrentCulture) || visioDocument.Type == VisDocumentTypes.visTypeStencil)
                    return;

                // Events are removed only when the closing document is the one this wrapper holds.
                if (this.visioDocument == visioDocument)
                    DeleteVisioEvents();
            }
            catch (RackException ex)
            {
                // Inside this event handler, errors are shown to the user through HandleExceptions
                // rather than rethrown. A RackException is reported by its inner exception; any
                // other exception is reported as is.
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex.InnerException);
            }
            catch (Exception ex)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex);
            }
        }

        /// <summary>
        /// Handler for QueryCancelSelectionDelete event of Visio Document.
        /// This event returns status to cancel deletion of objects that are currently selected.
        /// </summary>
        /// <param name="Selection">Represents a selection object</param>
        /// <returns>returns status to cancel deletion of objects that are currently selected</returns>
        private bool visioDocument_QueryCancelSelectionDelete(Selection Selection)
        {
            try
            {
                // Returning true cancels the delete. Analysis is checked first, so when both flags
                // are set, only the analysis message appears.
                if (analysisOn)
                {
                    MessageBox.Show(Global.GetResourceString("DocumentShapeDeleteText"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    return true;
                }
                else if (diagramGenerationOn)
                {
                    MessageBox.Show(Global.GetResourceString("DocumentShapeDeleteDiagram"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    return true;
                }
            }
            catch (RackException ex)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex.InnerException);
            }
            catch (Exception ex)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex);
            }
            // Reached when neither operation is running, or after an error was reported, and the
            // delete then goes ahead.
            return false;
        }

        /// <summary>
        /// Handler for QueryCancelDocumentClose event of Visio Document.
        /// This event returns status to cancel closing of document.
        /// </summary>
        /// <param name="doc">Visio Document object</param>
        /// <returns>returns status to cancel closing of document</returns>
        private bool visioDocument_QueryCancelDocumentClose(Microsoft.Office.Interop.Visio.Document doc)
        {
            try
            {
                // The two checks run one after the other. If both operations are running, the user
                // is asked twice, and answering No the second time still cancels the close even
                // though diagram generation was already stopped by the first Yes.
                if (diagramGenerationOn)
                {
                    DialogResult result = MessageBox.Show(Global.GetResourceString("DocumentDiaGenCloseText"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    if (result == DialogResult.No)
                    {
                        return true;
                    }
                    else
                    {
                        // A Yes answer aborts the diagram worker through the CANCEL path before
                        // the close goes ahead.
                        StopDiagramGeneration(Global.ThreadStop.CANCEL);
                    }
                }
                if (analysisOn)
                {
                    DialogResult result = MessageBox.Show(Global.GetResourceString("DocumentAnalyzeCloseText"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    if (result == DialogResult.No)
                    {
                        return true;
                    }
                    else
                    {
                        // A Yes answer aborts the analysis worker and writes the abort status
                        // through StopAnalyze.
                        StopAnalyze(Global.ThreadStop.CANCEL);
                    }
                }
            }
            catch (RackException ex)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex.InnerException);
            }
            catch (Exception ex)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex);
            }

            // False lets Visio close the document, both when nothing is running and after the user
            // agreed to stop the work.
            return false;
        }

        /// <summary>
        /// Handler for QueryCancelPageDelete event of Visio Document.
        /// This event returns status to cancel page deletion.
        /// </summary>
        /// <param name="Page">Visio Page object</param>
        /// <returns>returns status to cancel page deletion</returns>
        private bool visioDocument_QueryCancelPageDelete(Microsoft.Office.Interop.Visio.Page Page)
        {
            // Uses the same order as the shape-delete check: analysis first, then diagram
            // generation, and true cancels the page delete.
            if (analysisOn)
            {
                MessageBox.Show(Global.GetResourceString("DocumentPageDeleteText"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                return true;
            }
            else if (diagramGenerationOn)
            {
                MessageBox.Show(Global.GetResourceString("DocumentPageDeleteDiagram"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handler for NoEventsPending event of Visio Application object.
        /// This event is called when there are no events pending.
        /// </summary>
        /// <param name="app">Visio Application object</param>
        private void Application_NoEventsPending(Microsoft.Office.Interop.Visio.Application app)
        {
            try
            {
                // Runs only after a save set documentSaved. Setting the cell back to TRUE would
                // mark the document as changed, so Saved is forced back to true, and the flag is
                // cleared so this happens once per save.
                if (docConfigured && documentSaved)
                {
                    VisioDocument.DocumentSheet.get_CellsU("User.IsServerVirtualization").FormulaU = "TRUE";
                    visioDocument.Saved = true;
                    documentSaved = false;
                }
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

        /// <summary>
        /// Handler for BeforeDocumentSaveOrSaveAs event of Visio Document.
        /// This event will be called before saving/saving as document.
        /// </summary>
        /// <param name="doc">Visio Document object</param>
        private void visioDocument_BeforeDocumentSaveOrSaveAs(Microsoft.Office.Interop.Visio.Document doc)
        {
            try
            {
                // Only a configured document whose cell still reads TRUE goes through this step.
                // Because the cell is set to FALSE before writing, the saved file stores FALSE
                // until NoEventsPending sets it back after the save.
                if (docConfigured)
                {
                    string propVal = VisioDocument.DocumentSheet.get_CellsU("User.IsServerVirtualization").FormulaU;
                    if (propVal == "TRUE")
                    {
                        VisioDocument.DocumentSheet.get_CellsU("User.IsServerVirtualization").FormulaU = "FALSE";
                        // The threshold and the server-consolidation limit are written only when
                        // both of their string forms are non-empty.
                        if (!string.IsNullOrEmpty(Global.CpuUsageThreshold.ToString(System.Globalization.CultureInfo.CurrentCulture)))
                        {
                            if (!string.IsNullOrEmpty(Global.MaxServerConsolidate.ToString(CultureInfo.CurrentCulture)))
                            {
                                Global.UpdateDocumentProperty(visioDocument, (short)VisSectionIndices.visSectionUser, Global.CpuUsageThresholdProp, Global.CpuUsageThreshold.ToString());
                                Global.UpdateDocumentProperty(visioDocument, (short)VisSectionIndices.visSectionUser, Global.MaxServerConsolidateProp, Global.MaxServerConsolidate.ToString());
                            }
                        }

                        // The server name and user name are written only when they hold text, so
                        // an empty setting keeps whatever property value the document already had.
                        if (!string.IsNullOrEmpty(Global.ServerName))
                        {
                            Global.UpdateDocumentProperty(visioDocument, (short)VisSectionIndices.visSectionUser, Global.ScomServerNameProp, Global.ServerName);
                        }

                        if (!string.IsNullOrEmpty(Global.UserName))
                        {
                            Global.UpdateDocumentProperty(visioDocument, (short)VisSectionIndices.visSectionUser, Global.UserNameProp, Global.UserName);
                        }

                        // The authentication, credentials and data-option settings are written on
                        // every qualifying save, using their ToString form.
                        Global.UpdateDocumentProperty(visioDocument, (short)VisSectionIndices.visSectionUser, Global.WindowsAuthenticationProp, Global.WindowsAuthentication.ToString());
                        Global.UpdateDocumentProperty(visioDocument, (short)VisSectionIndices.visSectionUser, Global.UserCredentialsProp, Global.UserCredentials.ToString());
                        Global.UpdateDocumentProperty(visioDocument, (short)VisSectionIndices.visSectionUser, Global.DataOptionProp, Global.DTOption.ToString());
                        // Tells Application_NoEventsPending to set the cell back to TRUE once
                        // Visio is idle after the save.
                        documentSaved = true;
                    }
                }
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

        /// <summary>
        /// Handler for BeforeDataRecordsetDelete event of Visio Document.
        /// This event will be called before deleting dataset from Visio Document.
        /// </summary>
        /// <param name="DataRecordset">Visio DataRecordset object to be deleted</param>
        private void visioDocument_BeforeDataRecordsetDelete(DataRecordset DataRecordset)
        {
            try
            {
                // The deleted recordset is matched by name without regard to case, and the first
                // match has its field cleared. For example, if the rack recordset is deleted,
                // rackDR becomes null, and a later CreateColoDiagram stops with the
                // insufficient-data message.
                if (string.Compare(Global.ColoDataRecordSetName, DataRecordset.Name, true, CultureInfo.CurrentCulture) == 0)
                {
                    coloDR = null;
                }
                else if (string.Compare(Global.RackDataRecordSetName, DataRecordset.Name, true, CultureInfo.CurrentCulture) == 0)
                {
                    rackDR = null;
                }
                else if (string.Compare(Global.ServerDataRecordSetName, DataRecordset.Name, true, CultureInfo.CurrentCulture) == 0)
                {
                    serverDR = null;
                }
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

        /// <summary>
        /// Handler for MarkerEvent event of Visio Application object.
        /// This event will be called on every marked event.
        /// </summary>
        /// <param name="visioApplication">Visio Application object</param>
        /// <param name="SequenceNum">Sequence numbers are assigned to Marker events sequentially starting with 1. 
        /// If the SoftModal property is set to True, and the user interface's commands are disabled while the event is executing, 
        /// these sequential numbers are assigned to events in the Event Queue</param>
        /// <param name="ContextString">Used by display OM events to differentiate marked events.</param>
        internal void vsoApplication_MarkerEvent(Microsoft.Office.Interop.Visio.Application visioApplication, int SequenceNum, string ContextString)
        {
            Microsoft.Office.Interop.Visio.Document eventDoc = null;
            Microsoft.Office.Interop.Visio.Page eventPage = null;
            Microsoft.Office.Interop.Visio.Shape eventShape = null;
            string docUniqueID = null;
            string contextParm = null;

            try
            {
                // Marker events with a null or empty context string are ignored before any
                // parsing.
                if ((ContextString == null) || (ContextString.Length == 0))
                {
                    return;
                }
                // Fills the document, page, shape, id and command variables from the context
                // string.
                Global.GetVisioObjects(ContextString, visioApplication, ref eventDoc, ref eventPage, ref eventShape, ref docUniqueID, ref contextParm);

                // Markers that do not carry the add-in's id, or that target a different document,
                // are ignored, so only the wrapper that owns the target document acts on the
                // command.
                if (docUniqueID != "RackServerAddin")
                {
                    return;
                }

                if (eventDoc != visioDocument)
                {
                    return;
                }

                // A command string that matches none of the cases falls through without doing
                // anything.
                switch (contextParm)
                {
                    case "ImportData":
                        ImportData();
                        break;
                    case "Analyze":
                        // A null shape selects page-wide analysis; AnalyzeRack below passes the
                        // clicked shape instead, so only that rack is analyzed.
                        StartAnalyzeThread(null);
                        break;
                    case "Virtualize":
                        rackVirtualizer.VirtualizeRack();
                        break;
                    case "ViewRackDetails":
                        // The second argument to ViewRackDetails is false for plain viewing and
                        // true for the VirtualizeRack command.
                        rackVirtualizer.ViewRackDetails(eventShape, false);
                        break;
                    case "AnalyzeRack":
                        StartAnalyzeThread(eventShape);
                        break;
                    case "VirtualizeRack":
                        rackVirtualizer.ViewRackDetails(eventShape, true);
                        break;
                    case "StatusWindow":
                        // The menu state is refreshed before the window is toggled. Reading
                        // StatusWindow builds a new window if the last one was closed.
                        docMenu.AddinMenu_UIBuilder_RefreshUIObject("ToggleStatus");
                        if (StatusWindow != null)
                        {
                            RackServerMenu.ToggleWindowState(StatusWindow);
                        }
                        break;
                }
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

        /// <summary>
        /// This function configures rack connectivity data. If user credential is checked in configuration 
        /// dialog and user credentials are not entered then it will show Configuration Dialog for entering 
        /// User Credentials.
        /// </summary>
        private static bool CheckUserCredentials()
        {
            // Returns false only when credentials are required, the user name or password is
            // empty, and the user cancels the configuration dialog. If the dialog closes any other
            // way, it returns true, even if the fields are still empty.
            bool status = true;
            try
            {
                if (Global.UserCredentials)
                {
                    if (string.IsNullOrEmpty(Global.Password) || string.IsNullOrEmpty(Global.UserName))
                    {
                        MessageBox.Show(Global.GetResourceString("ErrorUserCredentailsMissing"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        using (FrmConfig frmConfig = new FrmConfig())
                        {
                            DialogResult result = frmConfig.ShowDialog();
                            if (result == DialogResult.Cancel)
                            {
                                status = false;
                            }
                        }
                    }
                }
            }
            catch (RackException ex)
            {
                throw new RackException("CheckUserCredentials", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("CheckUserCredentials", ex);
            }
            return status;
        }

        /// <summary>
        /// This function updates the document property on created Visio page. For Addin document also configures the context menu.
        /// </summary>
        private void ConfigureForAddin()
        {
            try
            {
                // docConfigured is set only after the cell write succeeds, so a failed write
                // leaves the save and idle handlers inactive for this document.
                VisioDocument.DocumentSheet.get_CellsU("User.IsServerVirtualization").FormulaU = "TRUE";
                docConfigured = true;
            }
            catch (RackException ex)
            {
                throw new RackException("Configure For Addin", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Configure For Addin", ex);
            }
        }

        /// <summary>
        /// This function starts the import data wizard to get configuration information for importing data from various sources.
        /// </summary>
        public void ImportData()
        {
            try
            {
                // The wizard's dialog result is not checked; the only signal that data is ready is
                // Global.RecordSetCreated.
                using (RackServerManager.BaseWizardForm wizard = new RackServerManager.BaseWizardForm())
                {
                    wizard.ShowDialog();
                }
                if (Global.RecordSetCreated)
                {
                    // The flag is cleared before the worker starts, so running the wizard again
                    // without producing new data does not start another diagram.
                    Global.RecordSetCreated = false;
                    _ColoDiagramThread = null;
                    // The worker receives this document as its parameter and runs
                    // CheckIfDocumentInUse off the UI thread.
                    _ColoDiagramThread = new Thread(new ParameterizedThreadStart(CheckIfDocumentInUse));
                    if (_ColoDiagramThread != null)
                    {
                        _ColoDiagramThread.Name = "ColoDiagramGenerator";
                        _ColoDiagramThread.Start(visioDocument);
                    }
                }
            }
            catch (RackException ex)
            {
                throw new RackException("Import Data", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Import Data", ex);
            }
        }

        /// <summary>
        /// This function checks weather the current document is already used or not.
        /// If in use, it displays the result of Rack Server Manager in new document.
        /// </summary>
        /// <param name="parmDoc">Visio Document object</param>
        private void CheckIfDocumentInUse(object parmDoc)
        {
            // Runs on the diagram worker thread and starts with the document that ImportData
            // passed in.
            Microsoft.Office.Interop.Visio.Document currDoc = (Microsoft.Office.Interop.Visio.Document)parmDoc;
            Microsoft.Office.Interop.Visio.Page currPage = currDoc.Application.ActivePage;
            Document docHost = null;
            try
            {
                // The document counts as in use when it has more than one page or its active page
                // already has shapes. For example, one page with zero shapes makes this wrapper
                // the host; two pages force a new document.
                if (currDoc.Pages.Count > 1 || (currPage != null && currPage.Shapes.Count != 0))
                {
                    // The loop body runs once: a successful AddEx breaks out, and a COMException
                    // shows the missing-file message and returns.
                    while (true)
                    {
                        try
                        {
                            // InternalDocOpen is raised while the new document opens, which lets
                            // the application treat it as an add-in document. It is cleared once
                            // the wrapper for it is obtained, or when the template can't be opened.
                            Global.InternalDocOpen = true;
                            // Creates the new document from the add-in template using US
                            // measurement units, and currDoc now refers to that new document.
                            currDoc = Global.VisioApp.Documents.AddEx(Global.RackServerTemplate, Microsoft.Office.Interop.Visio.VisMeasurementSystem.visMSUS, 0, 0);
                            break;
                        }
                        catch (System.Runtime.InteropServices.COMException)
                        {
                            Global.InternalDocOpen = false;
                            MessageBox.Show(String.Format(System.Globalization.CultureInfo.CurrentCulture, Global.GetResourceString("MessageFileNotFound"), Global.RackServerTemplate), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                            return;
                        }
                    }

                    // Asks for the wrapper of the new document until one is returned, clearing
                    // InternalDocOpen on each pass.
                    while (docHost == null)
                    {
                        docHost = Application.GetDocumentObject(currDoc);
                        Global.InternalDocOpen = false;
                    }
                }
                else
                {
                    docHost = this;
                }
                // The host takes over the running worker and the generation flag, so its own
                // close, delete and modal handlers control the diagram run.
                docHost.ColoDiagramThread = _ColoDiagramThread;
                docHost.diagramGenerationOn = true;
                // The Excel input options add all three recordsets from the connection string and
                // the select queries. Otherwise, all three ADO XML strings must be present; if
                // either source is missing, a message is shown and the method returns, and the
                // finally block then stops generation with COMPLETE.
                if (Global.IPOption == Global.InputDataOption.EXCELWIZARD || Global.IPOption == Global.InputDataOption.EXCELMANUAL)
                {
                    docHost.coloDR = docHost.VisioDocument.DataRecordsets.Add(Global.ExcelConnString, Global.ColoSelectQuery, 0, Global.ColoDataRecordSetName);
                    docHost.rackDR = docHost.VisioDocument.DataRecordsets.Add(Global.ExcelConnString, Global.RackSelectQuery, 0, Global.RackDataRecordSetName);
                    docHost.serverDR = docHost.VisioDocument.DataRecordsets.Add(Global.ExcelConnString, Global.ServerSelectQuery, 0, Global.ServerDataRecordSetName);
                }
                else if (Global.AdoColoXml != null && Global.AdoRackXml != null && Global.AdoServerXml != null)
                {
                    docHost.coloDR = docHost.VisioDocument.DataRecordsets.AddFromXML(Global.AdoColoXml, 0, Global.ColoDataRecordSetName);
                    docHost.rackDR = docHost.VisioDocument.DataRecordsets.AddFromXML(Global.AdoRackXml, 0, Global.RackDataRecordSetName);
                    docHost.serverDR = docHost.VisioDocument.DataRecordsets.AddFromXML(Global.AdoServerXml, 0, Global.ServerDataRecordSetName);
                }
                else
                {
                    MessageBox.Show(Global.GetResourceString("WizardDetailsNotFound"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return;
                }
                // Makes Visio's External Data window visible so the attached recordsets can be
                // seen while the diagram is built.
                short externalDataWindowId = Convert.ToInt16(Microsoft.Office.Interop.Visio.VisWinIDs.visWinIDExternalData, CultureInfo.InvariantCulture);
                docHost.visioDocument.Application.ActiveWindow.Windows.get_ItemFromID(externalDataWindowId).Visible = true;
                // Runs on the host, whose recordset fields were just filled; currDoc is the host's
                // Visio document in both branches.
                docHost.CreateColoDiagram(currDoc);
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (RackException ex)
            {
                // Any error is reported and then stops generation with ERROR, which clears the
                // host's flag so the finally block does not stop it a second time.
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex.InnerException);
                // A failure before a host is found leaves no generation to stop.
                if (docHost != null)
                {
                    docHost.StopDiagramGeneration(Global.ThreadStop.ERROR);
                }
            }
            catch (Exception ex)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex);
                if (docHost != null)
                {
                    docHost.StopDiagramGeneration(Global.ThreadStop.ERROR);
                }
            }
            finally
            {
                // Covers a normal finish and the early return after the data-source message. After
                // an error or a cancel, the flag is already false and nothing more happens here.
                if (docHost != null && docHost.diagramGenerationOn)
                {
                    docHost.StopDiagramGeneration(Global.ThreadStop.COMPLETE);
                }
            }
        }

        /// <summary>
        /// This function stops the diagram generation thread by calling the thread abort.
        /// </summary>
        /// <param name="threadStatus">Specifies how thread should be terminated</param>
        internal void StopDiagramGeneration(Global.ThreadStop threadStatus)
        {
            try
            {
                // Only CANCEL aborts the worker and drops its reference; COMPLETE and ERROR only
                // reach the finally block, which clears the flag.
                if (diagramGenerationOn)
                {
                    switch (threadStatus)
                    {
                        case Global.ThreadStop.CANCEL:
                            if (_ColoDiagramThread != null)
                            {
                                // Abort raises ThreadAbortException inside the worker, whose own
                                // catch blocks for that exception keep it from being reported as
                                // an error.
                                _ColoDiagramThread.Abort();
                                _ColoDiagramThread = null;
                            }
                            break;
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (RackException ex)
            {
                throw new RackException("Stop Diagram Generation", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Stop Diagram Generation", ex);
            }
            finally
            {
                // The flag is cleared in every case, including when generation was not running and
                // when the abort or a rethrow leaves the try block.
                diagramGenerationOn = false;
            }
        }
		
		/// <summary>
        /// This function creates the colo diagram for every colo. 
        /// It creates multiple pages for the different colos present in the data.
        /// </summary>
		/// <param name="currDoc">Visio Document object for diagram generation</param>
        private void CreateColoDiagram(Microsoft.Office.Interop.Visio.Document currDoc)
        {
            // The first colo is placed on the active page; pageCreated starts as true so that page
            // is reused instead of adding a new one.
            Microsoft.Office.Interop.Visio.Page currPage = currDoc.Application.ActivePage;
            bool pageCreated = true;
            try
            {
                if (currDoc == null)
                {
                    return;
                }
                Microsoft.Office.Interop.Visio.Master rackMaster;
                try
                {
                    // The ColoRack master is taken from the rack stencil, which must already be
                    // open in Visio. If it is not found, a message is shown and nothing is drawn.
                    rackMaster = Global.VisioApp.Documents[Global.RackServerStencil].Masters.get_ItemU("ColoRack");
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    MessageBox.Show(String.Format(System.Globalization.CultureInfo.CurrentCulture, Global.GetResourceString("MessageFileNotFound"), Global.RackServerStencil), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return;
                }
                // The document needs at least three recordsets, and the colo and rack fields must
                // be set. serverDR is not required here.
                if (currDoc.DataRecordsets.Count < 3 || coloDR == null || rackDR == null)
                {
                    MessageBox.Show(Global.GetResourceString("MessageInsufficientData"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return;
                }
                // An empty criteria string returns every colo row, and each row produces at least
                // one page.
                foreach (int rowId in coloDR.GetDataRowIDs(string.Empty))
                {
                    Array arData = coloDR.GetRowData(rowId);
                    // Column 0 of each colo row is used as the colo name, and that name becomes
                    // the page name.
                    string coloName = arData.GetValue(0).ToString();
                    // After the first colo, each colo starts on a new page, because pageCreated is
                    // set to false once the first page is set up.
                    if (!pageCreated)
                    {
                        currPage = currDoc.Pages.Add();
                    }
                    AddPageProperty(currPage, "Colo");
                    pageCreated = false;
                    currPage.NameU = coloName;
                    DropPageLabel(currPage);
                    AddLegends(currPage);
                    // Rack positions are in page inches, starting at the top-left of the grid.
                    // They are reset for each colo, so every colo's racks start on a fresh row and
                    // page.
                    double xPos = 0.68;
                    double yPos = 9.35;
                    int rackCntr = 1;
                    int page = 1;
                    // Selects the racks of this colo. Single quotes in the name are doubled so the
                    // name stays one literal.
                    foreach (int rackRowId in rackDR.GetDataRowIDs("[" + rackDR.DataColumns[Global.RackFieldColoName].Name + "] = " + "'" + coloName.Replace("'", "''") + "'"))
                    {
                        // A row wraps once x passes 8.0, and the next row sits 1.35 lower. With
                        // the spacing below, a row holds 20 racks: the 10th rack is at 3.9083, the
                        // 11th at 4.5917, the 20th at 7.82, and then x reaches 8.5034 and wraps.
                        if (xPos > 8.0)
                        {
                            xPos = 0.68;
                            yPos -= 1.35;
                        }
                        // Rows sit at 9.35, 8.0, 6.65, 5.3, 3.95 and 2.6, so a seventh row would
                        // fall at 1.25. A new page named, for example, "ColoA-2" is then added
                        // with its own label and legend, giving 120 racks per page.
                        if (yPos < 2.0)
                        {
                            page += 1;
                            currPage = currDoc.Pages.Add();
                            currPage.NameU = coloName + "-" + page;
                            AddPageProperty(currPage, "Colo");
                            DropPageLabel(currPage);
                            AddLegends(currPage);
                            xPos = 0.68;
                            yPos = 9.35;
                        }
                        // Each rack is dropped as a shape linked to its row in the rack recordset,
                        // so its data fields come from that row.
                        currPage.DropLinked(rackMaster, xPos, yPos, rackDR.ID, rackRowId, false);
                        // Racks sit 0.3587 apart, and a wider 0.6834 gap follows every tenth rack,
                        // once rackCntr has counted past 9; this splits each row into two blocks
                        // of ten.
                        if (rackCntr > 9)
                        {
                            xPos += 0.6834;
                            rackCntr = 1;
                        }
                        else
                        {
                            xPos += 0.3587;
                            rackCntr += 1;
                        }
                    }
                }
                // Clears the selection left by the dropped shapes once all colos are drawn.
                if (currDoc != null && currDoc.Application != null && currDoc.Application.ActiveWindow != null)
                {
                    currDoc.Application.ActiveWindow.DeselectAll();
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (RackException ex)
            {
                // Other failures are rethrown as RackException to CheckIfDocumentInUse, which
                // reports them and stops generation with ERROR.
                throw new RackException("Create Colo Diagram", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Create Colo Diagram", ex);
            }
        }
		
		/// <summary>
        /// This function creates the legends for the colo diagram generated by Rack Server Manager
        /// </summary>
		/// <param name="currPage">Visio page object</param>
        private static void AddLegends(Microsoft.Office.Interop.Visio.Page currPage)
        {
            // Each legend entry is a row with a label box from x 0.5 to 2.0 and a colour swatch
            // shifted 1.5 to the right. Rows are 0.3 high and stack upward from y 0.25.
            double leftX = 0.5;
            double rightX = 2.0;
            double bottomY = 0.25;
            double topY = 0.55;
            Microsoft.Office.Interop.Visio.Shape newShape;
            // Keys are legend texts and values are fill formulas. A Hashtable's enumeration order
            // is not defined, so the order of the legend rows is not fixed.
            Hashtable legendHash = Global.AddLegends();
            foreach (string legend in legendHash.Keys)
            {
                newShape = currPage.DrawRectangle(leftX, bottomY, rightX, topY);
                newShape.get_CellsU("LinePattern").FormulaU = "1";
                newShape.get_CellsSRC((short)VisSectionIndices.visSectionCharacter, 0, (short)VisCellIndices.visCharacterSize).FormulaU = "12 pt";
                newShape.get_CellsSRC((short)VisSectionIndices.visSectionCharacter, 0, (short)VisCellIndices.visCharacterStyle).FormulaU = "0";
                newShape.NameU = legend;
                newShape.Text = legend;
                leftX += 1.5;
                rightX += 1.5;
                Microsoft.Office.Interop.Visio.Shape colorShape;
                colorShape = currPage.DrawRectangle(leftX, bottomY, rightX, topY);
                // The Hashtable value is used directly as the swatch's fill-colour formula.
                colorShape.get_CellsU("FillForegnd").FormulaU = (string)legendHash[legend];
                // The coordinates are shifted back to the label column and moved up one row. With
                // two entries, the rows span y 0.25–0.55 and 0.55–0.85, and the caption below then
                // spans 0.85–1.15.
                leftX -= 1.5;
                rightX -= 1.5;
                bottomY += 0.3;
                topY += 0.3;
            }
            // Once the loop ends, bottomY and topY point one row above the last entry, so the caption
            // box sits on top of the legend. With no legend entries it sits at the bottom row.
            newShape = currPage.DrawRectangle(leftX, bottomY, rightX, topY);
            newShape.Text = Global.GetResourceString("LegendText");
            newShape.get_CellsU("LinePattern").FormulaU = "1";
            // The caption uses 10 pt text, and the entry labels use 12 pt.
            newShape.get_CellsSRC((short)VisSectionIndices.visSectionCharacter, 0, (short)VisCellIndices.visCharacterSize).FormulaU = "10 pt";
        }

        /// <summary>
        /// This function start the thread to analyze rack.
        /// </summary>
        /// <param name="visioShape">Visio Shape object</param>
        internal void StartAnalyzeThread(Microsoft.Office.Interop.Visio.Shape visioShape)
        {
            try
            {
                // Only one operation may run in a document at a time: a running diagram generation
                // or analysis makes this method show a message and return.
                if (diagramGenerationOn)
                {
                    MessageBox.Show(Global.GetResourceString("DocumentDiagramStartText"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    return;
                }
                if (analysisOn)
                {
                    MessageBox.Show(Global.GetResourceString("DocumentAnalyzeStartText"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    return;
                }
                // If the user cancels the credential prompt, no analysis starts and no flags
                // change.
                if (!CheckUserCredentials())
                {
                    return;
                }
                _AnalyzeThread = null;
                // The flag is set before the worker exists, so the close and delete guards are
                // already active while the status window is being prepared.
                analysisOn = true;
                // The getter is read again here, so a status window the user closed earlier is
                // rebuilt before it is shown.
                StatusWindow.Activate();
                StatusWindow.Visible = true;
                this.docMenu.AddinMenu_UIBuilder_RefreshUIObject("SetStatusWindow");
                if (StatusWindow != null)
                {
                    // The dialog field is refreshed from the window's form, so status updates go
                    // to the dialog actually on screen.
                    statusDlg = (StatusDlg)StatusWindow.FormToShow;
                }
                if (statusDlg != null)
                {
                    this.statusDlg.ResetStatus();
                    this.statusDlg.CancelButtonEnabled(true);
                    this.statusDlg.UpdateStatus(Global.GetResourceString("StatusAnalyzeStart"));
                }
                // Processes pending UI messages so the reset status dialog is drawn before the
                // worker starts.
                System.Windows.Forms.Application.DoEvents();
                // A shape selects single-rack analysis, with the shape passed to AnalyzeRack and
                // PageAnalyze set to false. A null shape runs Analyze over the page with
                // PageAnalyze set to true.
                if (visioShape != null)
                {
                    rackAnalyzer.PageAnalyze = false;
                    _AnalyzeThread = new Thread(new ParameterizedThreadStart(rackAnalyzer.AnalyzeRack));
                    if (_AnalyzeThread != null)
                    {
                        _AnalyzeThread.Name = "AnalyzeRack";
                        _AnalyzeThread.Start(visioShape);
                    }
                }
                else
                {
                    rackAnalyzer.PageAnalyze = true;
                    _AnalyzeThread = new Thread(new ThreadStart(rackAnalyzer.Analyze));
                    if (_AnalyzeThread != null)
                    {
                        _AnalyzeThread.Name = "AnalyzeRack";
                        _AnalyzeThread.Start();
                    }
                }
            }
            catch (RackException ex)
            {
                throw new RackException("Start Analyze Rack", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Start Analyze Rack", ex);
            }
        }

        /// <summary>
        /// This function stops the rack analysis thread by calling the thread abort.
        /// </summary>
        /// <param name="threadStatus">Specifies how thread should be terminated</param>
        internal void StopAnalyze(Global.ThreadStop threadStatus)
        {
            // This local dialog hides the field of the same name. It is taken only when the window
            // is visible, so a hidden window gets no messages and no reset in the finally block.
            StatusDlg statusDlg = null;
            try
            {
                if (analysisOn)
                {
                    if (StatusWindow != null && StatusWindow.Visible)
                    {
                        statusDlg = (StatusDlg)StatusWindow.FormToShow;
                    }
                    // CANCEL writes the abort line and kills the worker. COMPLETE and ERROR only
                    // write their own line, because in those cases the worker is ending by itself.
                    if (threadStatus == Global.ThreadStop.CANCEL)
                    {
                        if (statusDlg != null)
                        {
                            statusDlg.UpdateStatus(string.Empty);
                            statusDlg.UpdateStatus(Global.GetResourceString("StatusAnalyzeAbort"));
                        }
                        // Cleared before the abort, so the worker ending does not add its own closing line.
                        analysisOn = false;
                        if (_AnalyzeThread != null)
                        {
                            _AnalyzeThread.Abort();
                            _AnalyzeThread = null;
                        }
                    }
                    else if (threadStatus == Global.ThreadStop.COMPLETE)
                    {
                        if (statusDlg != null)
                        {
                            statusDlg.UpdateStatus(string.Empty);
                            statusDlg.UpdateStatus(Global.GetResourceString("StatusAnalyzeComplete"));
                        }
                    }
                    else if (threadStatus == Global.ThreadStop.ERROR)
                    {
                        if (statusDlg != null)
                        {
                            statusDlg.UpdateStatus(string.Empty);
                            statusDlg.UpdateStatus(Global.GetResourceString("StatusAnalyzeError"));
                        }
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (RackException ex)
            {
                throw new RackException("Stop Analyze", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Stop Analyze", ex);
            }
            finally
            {
                // Runs in every case, even when analysisOn was already false, so the flag and
                // PageAnalyze always end up cleared. A visible dialog also gets its cancel button
                // disabled and its DialogResult reset.
                analysisOn = false;
                rackAnalyzer.PageAnalyze = false;
                if (statusDlg != null)
                {
                    statusDlg.CancelButtonEnabled(false);
                    statusDlg.DialogResult = DialogResult.None;
                }
            }
        }

        /// <summary>
        /// This function creates the window for showing Rack Server Manager status report.
        /// </summary>
        internal AddonWindowWrapper StatusWindow
        {
            get
            {
                try
                {
                    // The dialog is created once for each wrapper and kept; only the hosting
                    // window is rebuilt after the user closes it.
                    if (statusDlg == null)
                    {
                        statusDlg = new StatusDlg();
                        statusDlg.AddinDocument = this;
                    }
                    if (m_statusWindow == null)
                    {
                        // The same identifier string is passed to ShowWindow for every document's
                        // status window.
                        String strId = "{B4393601-9309-4707-B159-D8DFA82D409F}";
                        m_statusWindow = new AddonWindowWrapper(false);
                        m_statusWindow.FormToShow = statusDlg;
                        // The window is anchored to the first drawing window that shows this
                        // document. If none is found, the wrapper is returned without ShowWindow
                        // having been called.
                        foreach (Microsoft.Office.Interop.Visio.Window win in Global.VisioApp.Windows)
                        {
                            if (win.Type == (short)Microsoft.Office.Interop.Visio.VisWinTypes.visDrawing &&
                                win.Document == visioDocument)
                            {
                                m_statusWindow.ShowWindow(win, strId, 1);
                                m_statusWindow.WindowCaption = Global.GetResourceString("StatusWindow_Caption");
                                // The window starts hidden; StartAnalyzeThread or the status
                                // toggle makes it visible.
                                m_statusWindow.Visible = false;
                                // When the user closes the window, StatusWindowClosed clears
                                // m_statusWindow, so the next read of this property builds a new
                                // window.
                                m_statusWindow.Terminate += new AddonWindowWrapper.TerminateEventHandler(StatusWindowClosed);
                                break;
                            }
                        }
                    }
                }
                catch (RackException ex)
                {
                    throw new RackException("StatusWindow", ex.InnerException);
                }
                catch (Exception ex)
                {
                    throw new RackException("StatusWindow", ex);
                }
                return m_statusWindow;
            }
        }

        /// <summary>
        /// This function drops page label for rack/colo.
        /// </summary>
        /// <param name="currPage">Visio page object</param>
        internal static void DropPageLabel(Microsoft.Office.Interop.Visio.Page currPage)
        {
            // The rectangle has zero height at y 10.5 and runs from x 2.5 to 6.0. It serves only
            // to hold the page-label text at the top of the page.
            Microsoft.Office.Interop.Visio.Shape pageLabel = currPage.DrawRectangle(2.5, 10.5, 6.0, 10.5);
            pageLabel.Text = Global.GetResourceString("LabelPage");
            pageLabel.LineStyle = "Text Only";
            Characters characters = pageLabel.Characters;
            // Characters 0 to 28 of the label text are set to bold.
            characters.Begin = 0;
            characters.End = 28;
            characters.set_CharProps((short)VisCellIndices.visCharacterStyle, (short)VisCellVals.visBold);
        }

        /// <summary>
        /// Gets the DataRecordset object from DataRecordsets based on dataRecordsetName
        /// </summary>
        /// <param name="dataRecordsets">Instance of visio DataRecordset object</param>
        /// <param name="dataRecordSetName">Name of dataset</param>
        /// <returns></returns>
        internal static Microsoft.Office.Interop.Visio.DataRecordset GetDataRecordset(Microsoft.Office.Interop.Visio.DataRecordsets dataRecordsets, string dataRecordSetName)
        {
            // Returns the first recordset whose name matches exactly, with case taken into
            // account, or null when none matches. This differs from the case-insensitive match in
            // BeforeDataRecordsetDelete.
            foreach (Microsoft.Office.Interop.Visio.DataRecordset dataRecordset in dataRecordsets)
            {
                if (string.Compare(dataRecordset.Name, dataRecordSetName) == 0)
                {
                    return dataRecordset;
                }
            }
            return null;
        }

        /// <summary>
        /// This function will delete handler property for StatusWindow.
        /// This handler gets called when StatusWindow gets closed.
        /// </summary>
        void StatusWindowClosed()
        {
            // The null check makes a repeated Terminate do nothing. Otherwise the menu state is
            // reset and the reference is dropped, so StatusWindow builds a new window next time.
            if (m_statusWindow != null)
            {
                this.docMenu.AddinMenu_UIBuilder_RefreshUIObject("ResetStatusWindow");
                m_statusWindow.Visible = false;
                m_statusWindow = null;
            }
        }

        /// <summary>
        /// This function will update the User defined property in the visio page about page identification.
        /// </summary>
        /// <param name="visioPage">Visio Page object</param>
        /// <param name="propValue">Value to Add</param>
        internal static void AddPageProperty(Microsoft.Office.Interop.Visio.Page visioPage, string propValue)
        {
            // Adds the page's User section and its PageType row only when they are missing, then
            // writes the value as a quoted string formula. For example, "Colo" is stored as the
            // formula "Colo" with quotes.
            bool propSecExists = Convert.ToBoolean(visioPage.PageSheet.get_SectionExists((short)VisSectionIndices.visSectionUser, (short)VisExistsFlags.visExistsAnywhere), CultureInfo.InvariantCulture);
            try
            {
                if (!propSecExists)
                    visioPage.PageSheet.AddSection((short)VisSectionIndices.visSectionUser);

                if (!Convert.ToBoolean(visioPage.PageSheet.get_CellExistsU("User.PageType", (short)VisExistsFlags.visExistsAnywhere), CultureInfo.InvariantCulture))
                    visioPage.PageSheet.AddNamedRow((short)VisSectionIndices.visSectionUser, "PageType", 0);

                visioPage.PageSheet.get_CellsU("User.PageType").FormulaU = "\"" + propValue + "\"";
            }
            catch (RackException ex)
            {
                throw new RackException("Add Page Property", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Add Page Property", ex);
            }
        }
		
		/// <summary>
        /// Updates the User defined property of the visio shape
		/// </summary>
		/// <param name="vsoShape">Visio shape object</param>
		/// <param name="propSection">shape property section type</param>
        /// <param name="propName">Name of shape property</param>
        /// <param name="propValue">Value to update</param>
        internal static void UpdateShapeProperty(Microsoft.Office.Interop.Visio.Shape vsoShape, short propSection, string propName, string propValue)
        {
            if (vsoShape == null)
                return;

            bool sectionExist = Convert.ToBoolean(vsoShape.get_SectionExists(propSection, (short)VisExistsFlags.visExistsAnywhere), System.Globalization.CultureInfo.CurrentCulture);
            try
            {
                string prefix = string.Empty;
                // Only the User and Prop sections get a prefix. For any other section the cell
                // name is the bare property name, so for example Prop "Status" becomes
                // Prop.Status, and its value is written to Prop.Status.Value.
                switch (propSection)
                {
                    case (short)VisSectionIndices.visSectionUser:
                        prefix = "User.";
                        break;
                    case (short)VisSectionIndices.visSectionProp:
                        prefix = "Prop.";
                        break;
                }
                string section = prefix + propName;
                string sectionVal = section + ".Value";
                // The section and the named row are created only when missing, so repeated calls
                // overwrite the existing value instead of adding rows.
                if (!sectionExist)
                    vsoShape.AddSection(propSection);

                if (!Convert.ToBoolean(vsoShape.get_CellExistsU(section, (short)VisExistsFlags.visExistsAnywhere), System.Globalization.CultureInfo.CurrentCulture))
                    vsoShape.AddNamedRow(propSection, propName, 0);

                // The value is wrapped in double quotes so Visio stores it as a text literal.
                vsoShape.get_CellsU(sectionVal).FormulaU = "\"" + propValue + "\"";
            }
            catch (RackException ex)
            {
                throw new RackException("Update User Shape Property", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Update User Shape Property", ex);
            }
        }

		/// <summary>
        /// Gets the controlled value for given shape section property.
		/// </summary>
		/// <param name="vsoShape">Visio shape object</param>
        /// <param name="sectionProp">Name of shape property including section</param>
        /// <returns>value of shape section property</returns>
        internal static string GetShapeProperty(Microsoft.Office.Interop.Visio.Shape vsoShape, string sectionProp)
        {
            // Returns an empty string when the shape is null or the named cell does not exist.
            string propVal = string.Empty;
            if (vsoShape == null)
                return propVal;
            try
            {
                string sectionVal = sectionProp + ".Value";
                if (Convert.ToBoolean(vsoShape.get_CellExistsU(sectionProp, (short)VisExistsFlags.visExistsAnywhere), System.Globalization.CultureInfo.CurrentCulture))
                {
                    // Returns the formula text with leading and trailing double quotes removed. A
                    // value written as "\"OK\"" comes back as OK, while a computed formula comes
                    // back as its expression text.
                    propVal = vsoShape.get_CellsU(sectionVal).FormulaU.Trim('"');
                }
                return propVal;
            }
            catch (RackException ex)
            {
                throw new RackException("Get Shape Property", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Get Shape Property", ex);
            }
        }
		
		/// <summary>
        /// Gets the controlled value for given shape section property.
		/// </summary>
		/// <param name="vsoShape">Visio shape object</param>
        /// <param name="sectionProp">Name of shape property including section</param>
        /// <returns>value of shape section property</returns>
        internal static string GetShapePropertyResult(Microsoft.Office.Interop.Visio.Shape vsoShape, string sectionProp)
        {
            // Like GetShapeProperty, but it reads the evaluated result instead of the formula
            // text.
            string propVal = string.Empty;
            if (vsoShape == null)
                return propVal;
            try
            {
                string sectionVal = sectionProp + ".Value";
                if (Convert.ToBoolean(vsoShape.get_CellExistsU(sectionProp, (short)VisExistsFlags.visExistsAnywhere), System.Globalization.CultureInfo.CurrentCulture))
                {
                    // visNoCast returns the result as a string without converting units, so a
                    // computed cell gives its current value.
                    propVal = vsoShape.get_CellsU(sectionVal).get_ResultStrU((short)VisUnitCodes.visNoCast);
                }
                return propVal;
            }
            catch (RackException ex)
            {
                throw new RackException("Get Shape Property Result", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Get Shape Property Result", ex);
            }
        }
    }
}
