/*
 * Analyzes the racks drawn in a Visio document. For each rack shape it finds the matching rows in
 * the server data recordset and gathers each server's figures, either live over WMI or from SCOM
 * monitoring data. It writes those figures back into the recordset and sets a virtualizable code
 * on each server and on the rack. Analyze is the entry point: it reads the active page's
 * User.PageType and sends colo racks through AnalyzeColo and detail racks straight to AnalyzeRack.
 * Server codes are 1 (meets the CPU rule), 2 (no data) and 3 (otherwise); a rack gets 2 if any
 * server failed, else 1 if any server qualified, else 3. VisioDocument and RackDocument must be
 * set before Analyze runs, because the shared document object holds the cached recordsets and is
 * told the final state through StopAnalyze.
 */
using System;
using System.Data;
using System.Xml;
using System.Globalization;
using System.Collections;
using System.Management;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using System.Security;
using Visio = Microsoft.Office.Interop.Visio;
using UtilityManager;
using DataManager;
using Microsoft.EnterpriseManagement;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Monitoring;
using Microsoft.EnterpriseManagement.Administration;
using Microsoft.EnterpriseManagement.Configuration;
using Microsoft.EnterpriseManagement.Configuration.Values;

namespace VisioManager
{
    internal partial class RackAnalyzer
    {
        /// <summary>
        /// The document whose active page and pages are analyzed; Analyze and AnalyzeColo read it
        /// without a null check, so it must be set through VisioDocument first.
        /// </summary>
        private Microsoft.Office.Interop.Visio.Document visioDocument;
        /// <summary>
        /// Shared document object that caches the rack and server recordsets, supplies the status
        /// window and receives StopAnalyze; RackDR and ServerDR read and write through it, so it
        /// must be set before either is used.
        /// </summary>
        private Document _rackDocument;

        /// <summary>
        /// Taken from the document's status window the first time AnalyzeRack runs and reused for
        /// later racks; every status update checks it for null first.
        /// </summary>
        private StatusDlg statusDlg;
        /// <summary>
        /// When true, AnalyzeRack rethrows its errors to the caller and leaves StopAnalyze to it;
        /// when false, AnalyzeRack shows its errors itself and calls StopAnalyze in its own finally
        /// block.
        /// </summary>
        private bool pageAnalyze;

        public Microsoft.Office.Interop.Visio.Document VisioDocument 
        {
            set { visioDocument = value; }
        }

        /// <summary>
        /// Pass-through to the shared document's rack recordset, which SetVirtualizableProp loads
        /// on first use.
        /// </summary>
        internal Microsoft.Office.Interop.Visio.DataRecordset RackDR
        {
            get { return _rackDocument.RackDR; }
            set { _rackDocument.RackDR = value; }
        }
        /// <summary>
        /// Pass-through to the shared document's server recordset; AnalyzeRack loads it on first
        /// use and UpdateDataSetUsingXML rewrites its data.
        /// </summary>
        internal Microsoft.Office.Interop.Visio.DataRecordset ServerDR
        {
            get { return _rackDocument.ServerDR; }
            set { _rackDocument.ServerDR = value; }
        }

        internal Document RackDocument
        {
            set { _rackDocument = value; }
        }

        internal bool PageAnalyze
        {
            set { pageAnalyze = value; }
        }

        /// <summary>
        /// Dispatches on the active page's User.PageType and reports a final state to StopAnalyze
        /// in the finally block. The state starts as ERROR. It becomes COMPLETED when the try body
        /// finishes or the page has no type cell, and CANCELLED when a COM error message mentions
        /// Cancel; any other exception leaves it at ERROR.
        /// </summary>
        internal void Analyze()
        {
            Global.ThreadStop state = Global.ThreadStop.ERROR;
            bool isAnalyzed = false;

            try
            {
                Microsoft.Office.Interop.Visio.Page vPage = visioDocument.Application.ActivePage;

                // A page without a User.PageType cell gets an informational message and the run
                // ends as COMPLETED rather than ERROR; the finally block still calls StopAnalyze.
                if (!Convert.ToBoolean(vPage.PageSheet.get_CellExistsU("User.PageType", (short)Visio.VisExistsFlags.visExistsAnywhere)))
                {                   
                    MessageBox.Show(Global.GetResourceString("MessageImportData"), Global.GetResourceString("Exception_MsgBox_Caption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    state = Global.ThreadStop.COMPLETED;
                    return;
                }
                // The cell formula holds a quoted string, so the double quotes are trimmed before
                // comparison. Page types other than Colo and Rack match no case, and the run ends
                // as COMPLETED without analyzing anything.
                string pageType = vPage.PageSheet.CellsU["User.PageType"].FormulaU.Trim('"'); 
                switch (pageType)
                {
                    case "Colo":
                        AnalyzeColo();
                        break;
                    case "Rack":
                        // On a detail rack page, each shape from the Rack master whose
                        // User.VirtualRack value compares equal to FALSE (case-sensitively) is
                        // analyzed, and every other shape is skipped.
                        foreach (Microsoft.Office.Interop.Visio.Shape s in vPage.Shapes)
                        {
                            if (null != s.Master && string.Compare(s.Master.NameU, "Rack") == 0 && string.Compare(Document.GetShapeProperty(s, "User.VirtualRack"), "FALSE") == 0)
                            {
                                isAnalyzed = true;
                                AnalyzeRack(s);
                            }
                        }
                        // Shown once per page, and only when no qualifying rack shape was found.
                        if (!isAnalyzed)
                        {
                            MessageBox.Show(Global.GetResourceString("MessageNoRackFound"), Global.GetResourceString("Exception_MsgBox_Caption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                        }
                        break;
                }
                state = Global.ThreadStop.COMPLETED;
            }
            catch (System.Runtime.InteropServices.COMException ecom)
            {
                // Inner methods rethrow a cancellation as a new COMException with the same
                // message, so this text test catches a cancel raised at any depth. Returning from
                // the catch still runs the finally block, which reports CANCELLED.
                if (ecom.Message.Contains("Cancel"))
                {
                    state = Global.ThreadStop.CANCELLED;
                    return;
                }
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ecom);
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (RackException ex)
            {
                // Inner methods rethrow SCOM name errors with the resource text itself as the
                // message, so these Contains checks pick them out and show a plain message. Any
                // other RackException reports its inner exception, which holds the underlying
                // error.
                if (ex.Message.Contains(Global.GetResourceString("InvalidSCOMServerOrDBName")))
                {
                    MessageBox.Show(Global.GetResourceString("InvalidSCOMServerOrDBName"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                }
                else if (ex.Message.Contains(Global.GetResourceString("InvalidSCOMReportingServerOrDBName")))
                {
                    MessageBox.Show(Global.GetResourceString("InvalidSCOMReportingServerOrDBName"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                }
                else
                {
                    RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex.InnerException);
                }
            }
            catch (Exception ex)
            {
                RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex);
            }
            finally
            {
                // StopAnalyze has its own handlers because an exception escaping a finally block
                // would replace the one already being handled.
                try 
                { 
                    _rackDocument.StopAnalyze(state); 
                }
                catch (System.Threading.ThreadAbortException)
                {
                }
                catch (RackException ex)
                {
                    if (ex.Message.Contains(Global.GetResourceString("InvalidSCOMServerOrDBName")))
                    {
                        MessageBox.Show(Global.GetResourceString("InvalidSCOMServerOrDBName"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    }
                    else if (ex.Message.Contains(Global.GetResourceString("InvalidSCOMReportingServerOrDBName")))
                    {
                        MessageBox.Show(Global.GetResourceString("InvalidSCOMReportingServerOrDBName"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    }
                    else
                    {
                        RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex.InnerException);
                    }
                }
                catch (Exception ex)
                {
                    RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex);
                }
            }
        }

        /// <summary>
        /// Analyzes colo racks. With nothing selected it walks every page typed Colo and analyzes
        /// each shape built from the ColoRack master; with a selection it analyzes only the
        /// selected ColoRack shapes. It returns quietly when there is no active window. Errors are
        /// rewrapped so that Analyze can still recognize a cancellation and the two SCOM name
        /// messages.
        /// </summary>
        private void AnalyzeColo()
        {
            bool rackTypeFound = false;
            try 
            {
                if (Global.VisioApp.ActiveWindow == null)
                {
                    return;
                }

                Microsoft.Office.Interop.Visio.Selection visioSelection = Global.VisioApp.ActiveWindow.Selection;
                // An empty selection means the whole document is analyzed.
                if (0 == visioSelection.Count)
                {
                    foreach (Microsoft.Office.Interop.Visio.Page visioPage in visioDocument.Pages)
                    {
                        if (Convert.ToBoolean(visioPage.PageSheet.get_CellExistsU("User.PageType", (short)Visio.VisExistsFlags.visExistsAnywhere)))
                        {
                            string pageType = visioPage.PageSheet.CellsU["User.PageType"].FormulaU.Trim('"'); 
                            if (string.Compare(pageType, "Colo") == 0)
                            {
                                // Reset for each page so the no-rack message is judged page by
                                // page; if only the second of two Colo pages holds racks, the
                                // message names only the first page.
                                rackTypeFound = false;
                                foreach (Microsoft.Office.Interop.Visio.Shape vShape in visioPage.Shapes)
                                {
                                    if (vShape.Master != null && string.Compare(vShape.Master.NameU, "ColoRack") == 0)
                                    {
                                        rackTypeFound = true;
                                        // Analyze Rack
                                        AnalyzeRack(vShape);
                                    }
                                }
                                if (!rackTypeFound)
                                {
                                    MessageBox.Show(string.Format(CultureInfo.CurrentCulture, Global.GetResourceString("MessageNoColoRackFound"), visioPage.NameU), Global.GetResourceString("Exception_MsgBox_Caption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Selected shapes that are not ColoRack instances are ignored; if none
                    // qualify, a single message is shown.
                    foreach (Microsoft.Office.Interop.Visio.Shape vShape in visioSelection)
                    {
                        if (vShape.Master != null && string.Compare(vShape.Master.NameU, "ColoRack") == 0)
                        {
                            rackTypeFound = true;
                            // Analyze Rack
                            AnalyzeRack(vShape);
                        }
                    }
                    if (!rackTypeFound)
                    {
                        MessageBox.Show(Global.GetResourceString("MessageNoAnalyzeShape"), Global.GetResourceString("Exception_MsgBox_Caption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException ecom)
            {
                // A new COMException with the same message keeps the Cancel text visible to
                // Analyze, which tests the message and not the error code.
                if (ecom.Message.Contains("Cancel"))
                {
                    throw new System.Runtime.InteropServices.COMException(ecom.Message);
                }
                throw new RackException("Analyze Colo", ecom);
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (RackException ex)
            {
                // The resource text is kept as the new message so that Analyze's Contains checks
                // still match; any other RackException is rewrapped as Analyze Colo with the inner
                // exception it carried.
                if (ex.Message.Contains(Global.GetResourceString("InvalidSCOMServerOrDBName")))
                {
                    throw new RackException(Global.GetResourceString("InvalidSCOMServerOrDBName"), ex.InnerException);
                }
                else if (ex.Message.Contains(Global.GetResourceString("InvalidSCOMReportingServerOrDBName")))
                {
                    throw new RackException(Global.GetResourceString("InvalidSCOMReportingServerOrDBName"), ex.InnerException);
                }
                throw new RackException("Analyze Colo", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Analyze Colo", ex);
            }
        }

        /// <summary>
        /// Analyzes one rack shape. It finds the server rows whose colo and rack names match the
        /// shape's properties, collects data for each server by the configured method, writes the
        /// results and per-server codes, then sets the rack code. The shape is cast before the try
        /// block, so a non-shape argument throws InvalidCastException straight to the caller
        /// without passing through these handlers.
        /// </summary>
        public void AnalyzeRack(object shape)
        {
            Microsoft.Office.Interop.Visio.Shape rackShape = (Microsoft.Office.Interop.Visio.Shape)shape;
            string coloName = string.Empty;
            string rackName = string.Empty;
            // Both flags go by ref into the analysis methods and are only ever set to true, so one
            // qualifying server makes the rack virtualizable and one failed server marks it as
            // errored.
            bool rackVirtualizable = false;
            bool rackAnalyzeError = false;           
            Array serverRowData;
            // Stays ERROR unless the whole try body completes; it is reported only when
            // pageAnalyze is false.
            Global.ThreadStop state = Global.ThreadStop.ERROR;
            // Server names gathered for the SCOM path, which queries all of the rack's servers
            // over one connection after the row loop.
            ArrayList serverCollection = new ArrayList(); 

            try
            {
                // Create Status dialog, if it does not exist
                if (statusDlg == null)
                {
                   // The form is cast to StatusDlg and cached in the field, so later racks reuse
                   // the same dialog.
                   statusDlg = (StatusDlg) _rackDocument.StatusWindow.FormToShow;
                }

                // Get Server dataRecordSet from Visio
                if (null == ServerDR)
                {
                    // Loaded once and cached on the shared document. If the recordset is missing,
                    // the user is told and the rack is left unchanged; because the method returns
                    // before COMPLETED is set, finally reports ERROR when pageAnalyze is false.
                    ServerDR = Document.GetDataRecordset(visioDocument.DataRecordsets, Global.ServerDataRecordSetName);

                    if (null == ServerDR)
                    {
                        MessageBox.Show(string.Format(CultureInfo.CurrentCulture, Global.GetResourceString("MessageDataRecordSetNotFound"), Global.ServerDataRecordSetName), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                        return;
                    }
                }

                // A missing name property leaves that name empty, so the filter then looks for
                // rows whose column equals an empty string.
                if (Global.ShapePropertyExist(rackShape, "Prop.ColoName"))
                {
                    coloName = rackShape.Cells["Prop.ColoName.Value"].get_ResultStr(Microsoft.Office.Interop.Visio.VisUnitCodes.visNoCast);
                }
                if (Global.ShapePropertyExist(rackShape, "Prop.RackName"))
                {
                    rackName = rackShape.Cells["Prop.RackName.Value"].get_ResultStr(Microsoft.Office.Interop.Visio.VisUnitCodes.visNoCast);
                }

                // Selects the server rows whose colo and rack names equal this rack's names.
                // Single quotes are doubled so a name such as O'Hare does not break the filter
                // string.
                Array rowIDs = ServerDR.GetDataRowIDs("[" + ServerDR.DataColumns[Global.ServerFieldColoName].Name + "] = '" + coloName.Replace("'", "''") + "' AND [" + ServerDR.DataColumns[Global.ServerFieldRackName].Name + "] = '" + rackName.Replace("'", "''") + "'");
                // Maps each row ID to its server name so the SCOM path can write results back row
                // by row.
                Hashtable serverTable = new Hashtable(); 

                foreach (int rowID in rowIDs)
                {
                    // The first value of the row data is used as the server name; the row ID, not
                    // the name, identifies the row when results are written back.
                    serverRowData = ServerDR.GetRowData(rowID);
                    string serverName = serverRowData.GetValue(0).ToString();

                    // WMI queries each server at once, one at a time, with a status line before
                    // and after it; SCOM only collects the names here.
                    if (Global.DTOption == Global.DataOption.WMI)
                    {
                        if (statusDlg != null)
                        {
                            statusDlg.UpdateStatus(string.Empty);
                            statusDlg.UpdateStatus(string.Format(CultureInfo.CurrentCulture, Global.GetResourceString("StatusAnalyzeServerStart"), coloName, rackName, serverName));
                        }
                        Hashtable serverDataTable = null;
                        string errMsg = string.Empty;
                        // Returns the server code (1, 2 or 3, or 0 if the thread is aborted). It
                        // also fills serverDataTable with the values to write, keyed by server
                        // field name, and sets errMsg to the scope error text.
                        string retVal = AnalyzeUsingWMI(serverName, out serverDataTable, ref rackVirtualizable, ref rackAnalyzeError, out errMsg);

                        UpdateDataSetUsingXML(rowID.ToString(CultureInfo.CurrentCulture), serverDataTable);
                        UpdateServerVirtualizableProp(rackShape, rowID, retVal);

                        // Code 2 comes from a failed WMI scope, so the status line carries the
                        // reason GetWmiScope gave.
                        if (retVal.CompareTo("2") == 0)
                        {
                            if (statusDlg != null)
                            {
                                // Keeps the error text only up to and including its first period;
                                // a text without a period is kept whole.
                                if (errMsg.IndexOf('.') >= 0)
                                {
                                    errMsg = errMsg.Remove(errMsg.IndexOf('.') + 1);
                                }
                                statusDlg.UpdateStatus(string.Format(CultureInfo.CurrentCulture, Global.GetResourceString("StatusAnalyzeServerError"), coloName, rackName, serverName, errMsg));
                            }
                        }
                        else
                        {
                            if (statusDlg != null)
                            {
                                statusDlg.UpdateStatus(string.Format(CultureInfo.CurrentCulture, Global.GetResourceString("StatusAnalyzeServerComplete"), coloName, rackName, serverName));
                            }
                        }
                    }
                    else if(Global.DTOption ==  Global.DataOption.SCOM)
                    {
                        serverCollection.Add(serverName);
                        serverTable.Add(rowID, serverName);
                    }
                }
                // Runs once per rack after every name is collected; a rack with no matching rows
                // still connects to SCOM with an empty list and writes nothing.
                if (Global.DTOption == Global.DataOption.SCOM)
                {
                    AnalyzeUsingSCOMSDK(serverCollection, serverTable, coloName, rackName, ref rackVirtualizable, ref rackAnalyzeError, rackShape);
                }
                //Modifying Visio DataParse to update PropVirtualRack
                if (rackAnalyzeError)
                {
                    // An error on any server outranks virtualizability. Servers coded 1, 3 and 2
                    // give the rack 2; servers coded 1 and 3 give it 1; a rack with only 3s, or
                    // with no servers at all, gets 3.
                    SetVirtualizableProp(rackShape, "2");
                }
                else if (rackVirtualizable)
                {
                    SetVirtualizableProp(rackShape, "1");
                }
                else
                {
                    SetVirtualizableProp(rackShape, "3");
                }
                state = Global.ThreadStop.COMPLETED;
            }
            catch (System.Runtime.InteropServices.COMException ecom)
            {
                // Cancellation is always rethrown, whatever pageAnalyze says, so a cancel ends the
                // whole run.
                if (ecom.Message.Contains("Cancel"))
                {
                    throw new System.Runtime.InteropServices.COMException(ecom.Message);
                }
                throw new RackException("Analyze Single Rack", ecom);
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (RackException ex)
            {
                // In a standalone call the error is shown here and not rethrown, so the caller
                // carries on. In a page run it is rethrown, with the SCOM texts kept as the
                // message for Analyze to match.
                if (!pageAnalyze)
                {
                    if (ex.Message.Contains(Global.GetResourceString("InvalidSCOMServerOrDBName")))
                    {
                        MessageBox.Show(Global.GetResourceString("InvalidSCOMServerOrDBName"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    }
                    else if (ex.Message.Contains(Global.GetResourceString("InvalidSCOMReportingServerOrDBName")))
                    {
                        MessageBox.Show(Global.GetResourceString("InvalidSCOMReportingServerOrDBName"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    }
                    else
                    {
                        RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex.InnerException);
                    }
                }
                else
                {
                    if (ex.Message.Contains(Global.GetResourceString("InvalidSCOMServerOrDBName")))
                    {
                        throw new RackException(Global.GetResourceString("InvalidSCOMServerOrDBName"), ex.InnerException);
                    }
                    else if (ex.Message.Contains(Global.GetResourceString("InvalidSCOMReportingServerOrDBName")))
                    {
                        throw new RackException(Global.GetResourceString("InvalidSCOMReportingServerOrDBName"), ex.InnerException);
                    }
                    throw new RackException("Analyze Single Rack", ex.InnerException);
                }
            }
            catch (Exception ex)
            {
                // Same split as above: show the error when called alone, rethrow it wrapped as
                // Analyze Single Rack within a page run.
                if (!pageAnalyze)
                {
                    RackException.HandleExceptions(Global.GetResourceString("Exception_MsgBox_Caption"), Global.GetResourceString("Exception_UsrMsg"), ex);
                }
                else
                {
                    throw new RackException("Analyze Single Rack", ex);
                }
            }
            finally
            {
                try
                {
                    // Only a standalone call ends the analysis here; in a page run, Analyze
                    // reports the state in its own finally block.
                    if (!pageAnalyze)
                    {
                        _rackDocument.StopAnalyze(state);
                    }
                }
                catch (System.Threading.ThreadAbortException)
                {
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
        }

        /// <summary>
        /// Collects one server's figures over WMI and decides its code. It builds seven queries,
        /// opens a scope with Windows or stored credentials, and fills serverDataTable with the
        /// same eight fields in both outcomes: real values when a scope opened, NA otherwise. The
        /// code is 1 when CPU usage is at or below the threshold and the board manufacturer differs
        /// from the MicrosoftCorporation resource text, 3 when CPU is above the threshold or the
        /// manufacturer matches, and 2 when no scope could be opened.
        /// </summary>
        private static string AnalyzeUsingWMI(string serverName, out Hashtable serverDataTable, ref bool rackVirtualizable, ref bool rackAnalyzeError, out string errMsg)
        {
            string retVal = string.Empty;
            Hashtable result = new Hashtable(); 
            serverDataTable = new Hashtable();
            ManagementScope scope = null;
            ArrayList queryArr = new ArrayList();

            errMsg = string.Empty;
            WmiManager wmiManager = new WmiManager();

            try
            {
                // Addresses are read only from IP-enabled adapters, and the processor counter is
                // read for the _Total instance, giving one figure across all processors.
                queryArr.Add(wmiManager.CreateWmiQuery("Win32_NetworkAdapterConfiguration", "IPEnabled = True", "IPAddress"));
                queryArr.Add(wmiManager.CreateWmiQuery("Win32_OperatingSystem", string.Empty, "Caption", "CSDVersion", "FreePhysicalMemory"));
                queryArr.Add(wmiManager.CreateWmiQuery("Win32_ComputerSystem", string.Empty, "TotalPhysicalMemory"));
                queryArr.Add(wmiManager.CreateWmiQuery("Win32_Processor", string.Empty, "Name"));
                queryArr.Add(wmiManager.CreateWmiQuery("Win32_PerfFormattedData_PerfOS_Processor", "Name = '_Total'", "PercentProcessorTime"));
                queryArr.Add(wmiManager.CreateWmiQuery("Win32_BaseBoard", string.Empty, "Manufacturer"));
                queryArr.Add(wmiManager.CreateWmiQuery("Win32_PerfFormattedData_Tcpip_NetworkInterface", string.Empty, "BytesTotalPersec"));

                if (Global.WindowsAuthentication)
                {
                    // GetWmiScope signals failure by returning null and putting its reason in
                    // errMsg.
                    scope = WmiManager.GetWmiScope(serverName, ref errMsg);
                }
                else
                {
                    scope = WmiManager.GetWmiScope(serverName, Global.UserName, Global.Password, ref errMsg);
                }
                if (scope != null)
                {
                    // Results come back in one hashtable and are read below by property name
                    // alone, not by class.
                    WmiManager.GetHostData(scope, queryArr, ref result);

                    string cpuUsage = GetHashValue(result["PercentProcessorTime"]);
                    string manufacturer = GetHashValue(result["Manufacturer"]);
                    string isVirtual = "False";

                    // The CPU text must parse as an integer in the current culture; anything else
                    // throws, gets wrapped as a RackException and ends this rack's analysis. With
                    // a threshold of 20, usage 15 and another manufacturer gives 1, usage 15 and a
                    // matching manufacturer gets 3 from the check below, and usage 35 gives 3
                    // either way.
                    if (Convert.ToInt32(cpuUsage, CultureInfo.CurrentCulture) <= Global.CpuUsageThreshold)
                    {
                        if (string.Compare(manufacturer, Global.GetResourceString("MicrosoftCorporation"), true, CultureInfo.CurrentCulture) != 0)
                        {
                            rackVirtualizable = true;
                            retVal = "1";
                        }
                    }
                    else
                    {
                        retVal = "3";
                    }

                    // Without this check, a low-usage server with a matching manufacturer would
                    // keep an empty code; here it gets 3 and is recorded as a virtual machine.
                    if (string.Compare(manufacturer, Global.GetResourceString("MicrosoftCorporation"), true, CultureInfo.CurrentCulture) == 0)
                    {
                        retVal = "3";
                        isVirtual = "True";
                    }

                    serverDataTable.Add(Global.ServerFieldIPAdress, GetIpAddress(result["IPAddress"]));
                    // The service pack is appended after a space unless it reads NA in any case,
                    // so a server without one gets the caption followed by a trailing space.
                    serverDataTable.Add(Global.ServerFieldOperatingSystem, GetHashValue(result["Caption"]) + " " + (string.Compare(GetHashValue(result["CSDVersion"]), "NA", true, CultureInfo.InvariantCulture) == 0 ? "" : GetHashValue(result["CSDVersion"])));
                    serverDataTable.Add(Global.ServerFieldCpuUsage, cpuUsage  + "%");
                    // WMI reports TotalPhysicalMemory in bytes, and it is divided by 1024 into
                    // kilobytes with integer division, e.g. 8589934592 becomes 8388608;
                    // FreePhysicalMemory is already in kilobytes and is stored unchanged.
                    serverDataTable.Add(Global.ServerFieldTotalMem, (Convert.ToInt64(GetHashValue(result["TotalPhysicalMemory"]),CultureInfo.CurrentCulture) / 1024));
                    serverDataTable.Add(Global.ServerFieldAvailMem, GetHashValue(result["FreePhysicalMemory"]));
                    serverDataTable.Add(Global.ServerFieldProcessor, GetHashValue(result["Name"]));
                    serverDataTable.Add(Global.ServerFieldIsVirtual, isVirtual);
                    serverDataTable.Add(Global.ServerFieldNetworkUsage, GetNetUsageValue(result["BytesTotalPersec"]));
                }
                else
                {
                    // With no scope the rack is marked as errored, and every field is written as
                    // NA so the server's row is still overwritten.
                    rackAnalyzeError = true;
                    serverDataTable.Add(Global.ServerFieldIPAdress, Global.NA);
                    serverDataTable.Add(Global.ServerFieldOperatingSystem, Global.NA);
                    serverDataTable.Add(Global.ServerFieldCpuUsage, Global.NA);
                    serverDataTable.Add(Global.ServerFieldTotalMem, Global.NA);
                    serverDataTable.Add(Global.ServerFieldAvailMem, Global.NA);
                    serverDataTable.Add(Global.ServerFieldProcessor, Global.NA);
                    serverDataTable.Add(Global.ServerFieldIsVirtual, Global.NA);
                    serverDataTable.Add(Global.ServerFieldNetworkUsage, Global.NA);
                    retVal = "2";
                }
                return retVal;
            }
            catch (System.Threading.ThreadAbortException)
            {
                // A thread abort returns code 0, which AnalyzeRack does not treat as an error; the
                // runtime raises the abort again at the end of the catch block.
                return "0";
            }
            catch (RackException ex)
            {
                throw new RackException("Analyze Using WMI", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Analyze Using WMI", ex);
            }
        }

        /// <summary>
        /// Collects figures for all servers of one rack from a SCOM management group in two phases.
        /// First, for each name in serverList, it queries computer, operating system and device
        /// objects and builds one DataTable row. Then, for each row ID in serverIDTable, it looks
        /// up that server's row, decides its code, writes its values and posts status lines.
        /// Connection and monitoring errors from the SDK are shown as message boxes and swallowed,
        /// so AnalyzeRack goes on with whatever flags were set.
        /// </summary>
        private void AnalyzeUsingSCOMSDK(ArrayList serverList, Hashtable serverIDTable, string coloName, string rackName, ref bool rackVirtualizable, ref bool rackAnalyzeError, Microsoft.Office.Interop.Visio.Shape rackShape)
        {
            string retVal = string.Empty;
            
            // All columns are string typed, so numbers assigned later are stored as text. A column
            // that is never assigned stays DBNull, which phase two treats as missing.
            DataTable serverDetails = new DataTable();
            serverDetails.Locale = CultureInfo.CurrentCulture;
            serverDetails.Columns.Add("ServerName", System.Type.GetType("System.String"));
            serverDetails.Columns.Add("IPAddress", System.Type.GetType("System.String"));
            serverDetails.Columns.Add("OperatingSystem", System.Type.GetType("System.String"));
            serverDetails.Columns.Add("TotalPhysicalMemory", System.Type.GetType("System.String"));
            serverDetails.Columns.Add("Processor", System.Type.GetType("System.String"));
            serverDetails.Columns.Add("CPUUsage", System.Type.GetType("System.String"));
            serverDetails.Columns.Add("AvailableMemory", System.Type.GetType("System.String"));
            serverDetails.Columns.Add("IsVirtualMachine", System.Type.GetType("System.String"));
            serverDetails.Columns.Add("ServicePack", System.Type.GetType("System.String"));
            serverDetails.Columns.Add("NetUsage", System.Type.GetType("System.String"));

            DataRow serverRow = null;

            //Connection to Management Server
            string managementServerName = Global.ServerName;
            ManagementGroup mg = null;
            
            try
            {
                //Get the Management Server
                    if (Global.UserCredentials)
                    {
                        // The stored password is copied character by character into a SecureString
                        // for the connection settings.
                        SecureString pwd = new SecureString();
                        for (int i = 0; i < Global.Password.Length; i++)
                        {
                            pwd.AppendChar(Convert.ToChar(Global.Password.Substring(i, 1), CultureInfo.CurrentCulture));
                        }
                        ManagementGroupConnectionSettings connectionSettings = new ManagementGroupConnectionSettings(managementServerName);
                        connectionSettings.UserName = Global.UserName;
                        connectionSettings.Password = pwd;
                        mg = ManagementGroup.Connect(connectionSettings);
                    }
                    else
                    {
                        // Without stored credentials the connection uses the current Windows
                        // identity.
                        mg = ManagementGroup.Connect(managementServerName);
                    }

                // If the group is not connected, no rows are built, so phase two finds no row for
                // any server and gives each one NA values and code 2.
                if (mg.IsConnected)
                {
                    foreach (string serverName in serverList)
                    {
                        serverRow = serverDetails.NewRow();
                        //Monitoring the Server
                        MonitoringObjectGenericCriteria computerCriteria = new MonitoringObjectGenericCriteria("DisplayName LIKE '%" + serverName.Replace("'", "''") + "%' AND FullName LIKE '%Computer%'");
                        ReadOnlyCollection<MonitoringObject> computerCollection = mg.GetMonitoringObjects(computerCriteria);
                        foreach (MonitoringObject mObject in computerCollection)
                        {
                            string serverNameInner = mObject.Name;
                            string[] nameParts = serverNameInner.Split('.');
                            string ipAddress = string.Empty;
                            string sVirtualMachine = string.Empty;
                            // ServerName is set only inside this loop. A server with no computer
                            // object leaves the row's ServerName empty, and phase two, which looks
                            // rows up by name, then treats the server as failed.
                            serverRow["ServerName"] = serverName;
                            if (string.Compare(nameParts[0], serverName, true, CultureInfo.CurrentCulture) == 0
                                && (mObject.HealthState != Microsoft.EnterpriseManagement.Configuration.HealthState.Uninitialized))
                            {
                                ReadOnlyCollection<MonitoringClassProperty> mProps = mObject.GetMonitoringProperties();
                                int foundItems = 0;
                                foreach (MonitoringClassProperty mProp in mProps)
                                {
                                    if (string.Compare(mProp.DisplayName, Global.GetResourceString("IPAddress"), true, CultureInfo.CurrentCulture) == 0)
                                    {
                                        ipAddress = mObject.GetMonitoringPropertyValue(mProp).ToString();
                                        // Only the first entry of a comma-separated list is kept:
                                        // a,b keeps a.
                                        if (ipAddress.Contains(","))
                                        {
                                            serverRow["IPAddress"] = ipAddress.Substring(0, ipAddress.IndexOf(','));
                                        }
                                        else
                                        {
                                            serverRow["IPAddress"] = ipAddress;
                                        }
                                        foundItems++;
                                    }
                                    else if (string.Compare(mProp.DisplayName, Global.GetResourceString("VirtualMachine"), true, CultureInfo.CurrentCulture) == 0)
                                    {
                                        sVirtualMachine = mObject.GetMonitoringPropertyValue(mProp).ToString();
                                        serverRow["IsVirtualMachine"] = sVirtualMachine;
                                        foundItems++;
                                    }
                                    // Stops reading properties once both the address and the
                                    // virtual machine flag have been found.
                                    if (foundItems == 2)
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                        // Operating system objects are matched by a Path that starts with the
                        // server name, then checked so that the Path before its first dot equals
                        // that name.
                        MonitoringObjectGenericCriteria computerOSCriteria = new MonitoringObjectGenericCriteria("Path LIKE '" + serverName.Replace("'", "''") + "%'  AND FullName LIKE '%OperatingSystem%'");
                        ReadOnlyCollection<MonitoringObject> computerOSCollection = mg.GetMonitoringObjects(computerOSCriteria);
                        string sVersion = string.Empty;
                        foreach (MonitoringObject mObject in computerOSCollection)
                        {
                            string serverNameInner = mObject.Path;
                            string[] nameParts = serverNameInner.Split('.');
                            double cpuUsage = 0;
                            double memoryAvail = 0;
                            string tempProcessorTime = string.Empty;
                            if (string.Compare(serverName, nameParts[0], true, CultureInfo.CurrentCulture) == 0)
                            {
                                 ReadOnlyCollection<MonitoringClassProperty> mProps = mObject.GetMonitoringProperties();
                                 // Asks only for the available-memory and processor-time counters;
                                 // their names come from resources and are compared again,
                                 // case-insensitively, below.
                                 MonitoringPerformanceDataCriteria perfCriteria = new MonitoringPerformanceDataCriteria("CounterName = '" + Global.GetResourceString("AvailableMBytes") + "' OR CounterName='" + Global.GetResourceString("ProcessorTime") + "'");
                                 ReadOnlyCollection<MonitoringPerformanceData> perfData = mObject.GetMonitoringPerformanceData(perfCriteria);

                                 // The object's display name becomes the OS text; the service pack
                                 // is stored separately and joined in phase two.
                                 sVersion = mObject.DisplayName;
                                 serverRow["OperatingSystem"] = sVersion;
                                 foreach (MonitoringClassProperty mProp in mProps)
                                 {
                                     int foundItems =0;
                                     if (string.Compare(mProp.DisplayName, Global.GetResourceString("PhysicalMemory"), true, CultureInfo.CurrentCulture) == 0)
                                     {
                                         serverRow["TotalPhysicalMemory"] = (mObject.GetMonitoringPropertyValue(mProp)).ToString();
                                         foundItems++;
                                     }
                                     else if (string.Compare(mProp.DisplayName, Global.GetResourceString("CSDVersion"), true, CultureInfo.CurrentCulture) == 0)
                                     {
                                         serverRow["ServicePack"] = (mObject.GetMonitoringPropertyValue(mProp)).ToString();
                                         foundItems++;
                                     }
                                     if (foundItems == 2)
                                     {
                                         break;
                                     }
                                 }

                                 foreach (MonitoringPerformanceData mData in perfData)
                                 {
                                     int cpuValue = 0;
                                     int memValue = 0;
                                     if (string.Compare(mData.CounterName, Global.GetResourceString("ProcessorTime"), true, CultureInfo.CurrentCulture) == 0)
                                     {
                                         // Averages every sample from 60 days before today's
                                         // midnight up to now. Samples without a value add 0 but
                                         // still count, so 10, 20 and one empty sample average to
                                         // 10. The average is formatted to two decimals and then
                                         // converted with Convert.ToInt32, which rounds halves to
                                         // even: 12.346 becomes 12.35 and then 12. A sum of 0
                                         // leaves the value at 0, which is still stored; no
                                         // samples gives -1 and the column stays DBNull.
                                         DateTime fromDateTime = DateTime.Today - new TimeSpan(60, 0, 0, 0);
                                         System.Collections.ObjectModel.ReadOnlyCollection<MonitoringPerformanceDataValue> cpuPerfData = mData.GetValues(fromDateTime, DateTime.Now);
                                         if (cpuPerfData.Count > 0)
                                         {
                                             foreach (MonitoringPerformanceDataValue item in cpuPerfData)
                                             {
                                                 cpuUsage += item.SampleValue.HasValue ? item.SampleValue.Value : 0;
                                             }   
                                             if (cpuUsage != 0)
                                             {
                                                 cpuUsage = cpuUsage / cpuPerfData.Count;
                                                 tempProcessorTime = string.Format(CultureInfo.CurrentCulture, "{0:0.00}", cpuUsage);
                                                 cpuValue = Convert.ToInt32(Convert.ToDecimal(tempProcessorTime, CultureInfo.CurrentCulture), CultureInfo.CurrentCulture);
                                             }
                                         }
                                         else
                                         {
                                             cpuValue = -1;
                                         }
                                         if (cpuValue != -1)
                                         {
                                             serverRow["CPUUsage"] = cpuValue;
                                         }
                                     }
                                     else if (string.Compare(mData.CounterName, Global.GetResourceString("AvailableMBytes"), true, CultureInfo.CurrentCulture) == 0)
                                     {

                                         // Same averaging and rounding as processor time; the
                                         // result is stored as AvailableMemory, or left DBNull
                                         // when there are no samples.
                                         DateTime fromDateTime = DateTime.Today - new TimeSpan(60, 0, 0, 0);
                                         System.Collections.ObjectModel.ReadOnlyCollection<MonitoringPerformanceDataValue> memPerfData = mData.GetValues(fromDateTime, DateTime.Now);
                                         if (memPerfData.Count > 0)
                                         {
                                             foreach (MonitoringPerformanceDataValue item in memPerfData)
                                             {
                                                 memoryAvail += item.SampleValue.HasValue ? item.SampleValue.Value : 0;
                                             }
                                             if (memoryAvail != 0)
                                             {
                                                 memoryAvail = memoryAvail / memPerfData.Count;
                                                 string tempMemUsage = string.Format(CultureInfo.CurrentCulture, "{0:0.00}", memoryAvail);
                                                 memValue = Convert.ToInt32(Convert.ToDecimal(tempMemUsage, CultureInfo.CurrentCulture));
                                             }
                                         }
                                         else
                                         {
                                             memValue = -1;
                                         }

                                         if (memValue != -1)
                                         {
                                             serverRow["AvailableMemory"] = memValue;
                                         }
                                     }
                                 }
                            }
                        }
                        // Processor and network adapter objects whose Path starts with the server
                        // name; the FullName tests below decide which kind each object is.
                        MonitoringObjectGenericCriteria deviceCriteria = new MonitoringObjectGenericCriteria("(FullName LIKE '%" + GlobalResource.Processor + "%' OR FullName LIKE '%" + GlobalResource.NetworkAdapter + "%')AND (Path LIKE '" + serverName.Replace("'", "''") + "%')");
                        ReadOnlyCollection<MonitoringObject> deviceCollection = mg.GetMonitoringObjects(deviceCriteria);
                        string deviceName = string.Empty;
                        int netUsage = 0;

                        foreach (MonitoringObject mObject in deviceCollection)
                        {
                            if (mObject.FullName.Contains(Global.GetResourceString("Processor")))
                            {
                                ReadOnlyCollection<MonitoringClassProperty> mProps = mObject.GetMonitoringProperties();
                                // A processor's device name is read only when its FullName
                                // contains the server name, case-insensitively, and the first
                                // DeviceName property found is used.
                                if (mObject.FullName.ToLower(CultureInfo.CurrentCulture).Contains(serverName.ToLower(CultureInfo.CurrentCulture)))
                                {
                                    foreach (MonitoringClassProperty mProp in mProps)
                                    {
                                        if (string.Compare(mProp.DisplayName, Global.GetResourceString("DeviceName"), true, CultureInfo.CurrentCulture) == 0)
                                        {
                                            deviceName = string.Format(CultureInfo.CurrentCulture, "{0}", mObject.GetMonitoringPropertyValue(mProp));
                                            break;
                                        }
                                    }
                                }
                                // deviceName is declared per server, not per object, so a device name
                                // found on one processor object is still present for later ones.
                                if (!string.IsNullOrEmpty(deviceName))
                                {
                                    serverRow["Processor"] = deviceName;
                                }

                            }
                            //Fetching (BytesTotalPerSec) for NetWork Utility Reporting
                            else if (mObject.FullName.Contains(GlobalResource.NetworkAdapter))
                            {
                                // Each adapter's BytesTotalPerSec samples over the same 60-day
                                // window are averaged and rounded as for CPU, then added to
                                // netUsage, so two adapters averaging 1500 and 2700 give 4200.
                                MonitoringPerformanceDataCriteria perfCriteria = new MonitoringPerformanceDataCriteria("CounterName = '" + GlobalResource.BytesTotalPerSec + "'");
                                ReadOnlyCollection<MonitoringPerformanceData> perfData = mObject.GetMonitoringPerformanceData(perfCriteria);
                                foreach (MonitoringPerformanceData mData in perfData)
                                {
                                    double netUsePerSec = 0;
                                    DateTime fromDateTime = DateTime.Today - new TimeSpan(60, 0, 0, 0);
                                    System.Collections.ObjectModel.ReadOnlyCollection<MonitoringPerformanceDataValue> netPerfData = mData.GetValues(fromDateTime, DateTime.Now);
                                    if (mData.CounterName.Contains(GlobalResource.BytesTotalPerSec) && netPerfData.Count > 0)
                                    {
                                        foreach (MonitoringPerformanceDataValue item in netPerfData)
                                        {
                                            netUsePerSec += item.SampleValue.HasValue ? item.SampleValue.Value : 0;
                                        }
                                        if (netUsePerSec != 0)
                                        {
                                            netUsePerSec = netUsePerSec / netPerfData.Count;
                                            string tempNetUsage = string.Format(CultureInfo.CurrentCulture, "{0:0.00}", netUsePerSec);
                                            netUsage += Convert.ToInt32(Convert.ToDecimal(tempNetUsage, CultureInfo.CurrentCulture));
                                        }
                                    }
                                }
                            }
                        }
                        //Storing Network Utility Reports
                        if (netUsage != 0)
                        {
                            // Integer division by 1000: 4200 becomes 4, and a total under 1000
                            // becomes 0 and is still stored. A total of 0 leaves the column
                            // DBNull, which phase two turns into NA.
                            serverRow["NetUsage"] = netUsage / 1000;
                        }
                        // The row is added even when no object matched, so phase two always sees
                        // one row per listed server, though its ServerName may be empty.
                        serverDetails.Rows.Add(serverRow);
                    }
                }
                
                // Runs even when the group was not connected; each row ID gets a status line, a
                // code and written values.
                foreach (int id in serverIDTable.Keys)
                {
                    Hashtable serverDataTable = new Hashtable();
                    string srvrName = serverIDTable[id].ToString();
                    DataRow[] searchResults = null;

                    if (statusDlg != null)
                    {
                        statusDlg.UpdateStatus(string.Empty);
                        statusDlg.UpdateStatus(string.Format(CultureInfo.CurrentCulture, Global.GetResourceString("StatusAnalyzeServerStart"), coloName, rackName, srvrName));
                    }
                    if (serverDetails != null && serverDetails.Columns.Contains("ServerName"))
                    {
                        // The lookup is case-insensitive because the DataTable's CaseSensitive
                        // setting keeps its default of false; quotes are doubled as in the filters
                        // above.
                        searchResults = serverDetails.Select("ServerName = '" + srvrName.Replace("'", "''") + "'");
                    }
                    if (searchResults != null && searchResults.Length > 0)
                    {
                        foreach (DataRow searchItem in searchResults)
                        {
                            double cpuPerc = 0;
                            string isVirtual = null;
                            // A missing virtual machine flag becomes NA, and because only the text
                            // false (in any case) qualifies, such a server can never get code 1.
                            if (serverDetails.Columns.Contains("IsVirtualMachine") && searchItem["IsVirtualMachine"] != DBNull.Value)
                            {
                                isVirtual = searchItem["IsVirtualMachine"].ToString();
                            }
                            else
                            {
                                isVirtual = "NA";
                            }

                                // CPU usage decides the code. With a threshold of 20, usage 12 and
                                // flag false gives 1 and sets rackVirtualizable; usage 12 with
                                // flag true, or usage 30, gives 3. No CPU figure gives 2 and marks
                                // the rack as errored. Only the first matching row is used, since
                                // the loop breaks after one pass.
                                if (serverDetails.Columns.Contains("CPUUsage") && searchResults[0]["CPUUsage"] != DBNull.Value)
                                {
                                    cpuPerc = Convert.ToDouble(searchResults[0]["CPUUsage"], CultureInfo.InvariantCulture);
                                    serverDataTable.Add(Global.ServerFieldCpuUsage, cpuPerc.ToString(CultureInfo.CurrentCulture) + "%");
                                    if (cpuPerc <= Global.CpuUsageThreshold && string.Compare(isVirtual, "false", true, CultureInfo.CurrentCulture) == 0)
                                    {
                                        rackVirtualizable = true;
                                        retVal = "1";
                                    }
                                    else
                                    {
                                        retVal = "3";
                                    }
                                }
                                else
                                {
                                    serverDataTable.Add(Global.ServerFieldCpuUsage, Global.NA);
                                    retVal = "2";
                                    rackAnalyzeError = true;
                                }

                                if (serverDetails.Columns.Contains("AvailableMemory") && searchItem["AvailableMemory"] != DBNull.Value)
                                {
                                    // Available memory is parsed as an integer and written back as
                                    // text; a missing value becomes NA.
                                    serverDataTable.Add(Global.ServerFieldAvailMem, (Convert.ToInt32(searchItem["AvailableMemory"], CultureInfo.CurrentCulture).ToString(CultureInfo.CurrentCulture)));
                                }
                                else
                                {
                                    serverDataTable.Add(Global.ServerFieldAvailMem, Global.NA);
                                }
                                // DBNull turns into an empty string through ToString, and
                                // GetDBValue turns that into NA.
                                serverDataTable.Add(Global.ServerFieldIPAdress, (serverDetails.Columns.Contains("IPAddress") ? GetDBValue(searchItem["IPAddress"].ToString()) : Global.NA));
                                // The OS text and service pack are joined with a space before
                                // GetDBValue sees them, so when both are missing the result is a
                                // single space.
                                serverDataTable.Add(Global.ServerFieldOperatingSystem, GetDBValue((serverDetails.Columns.Contains("OperatingSystem") ? searchItem["OperatingSystem"] : Global.NA) + " " + (serverDetails.Columns.Contains("ServicePack") ? searchItem["ServicePack"] : "")));
                                serverDataTable.Add(Global.ServerFieldTotalMem, (serverDetails.Columns.Contains("TotalPhysicalMemory") ? GetDBValue(searchItem["TotalPhysicalMemory"].ToString()) : Global.NA));
                                serverDataTable.Add(Global.ServerFieldProcessor, (serverDetails.Columns.Contains("Processor") ? GetDBValue(searchItem["Processor"].ToString()) : Global.NA));
                                serverDataTable.Add(Global.ServerFieldIsVirtual, isVirtual);
                                serverDataTable.Add(Global.ServerFieldNetworkUsage, (serverDetails.Columns.Contains("NetUsage") ? GetDBValue(searchItem["NetUsage"].ToString()) : Global.NA));
                                
                            break;
                        }
                    }
                    else
                    {
                        // No row found: the same all-NA record and code 2 as the WMI path uses
                        // when no scope opens.
                        rackAnalyzeError = true;
                        serverDataTable.Add(Global.ServerFieldIPAdress, Global.NA);
                        serverDataTable.Add(Global.ServerFieldOperatingSystem, Global.NA);
                        serverDataTable.Add(Global.ServerFieldCpuUsage, Global.NA);
                        serverDataTable.Add(Global.ServerFieldTotalMem, Global.NA);
                        serverDataTable.Add(Global.ServerFieldAvailMem, Global.NA);
                        serverDataTable.Add(Global.ServerFieldProcessor, Global.NA);
                        serverDataTable.Add(Global.ServerFieldIsVirtual, Global.NA);
                        serverDataTable.Add(Global.ServerFieldNetworkUsage, Global.NA);
                        retVal = "2";
                    }
                    UpdateServerVirtualizableProp(rackShape, id, retVal);

                    UpdateDataSetUsingXML(id.ToString(CultureInfo.CurrentCulture), serverDataTable);

                    // The error line carries a fixed SCOM resource text and not a reason specific
                    // to the server.
                    if (retVal.CompareTo("2") == 0)
                    {
                        if (statusDlg != null)
                        {
                            statusDlg.UpdateStatus(string.Format(CultureInfo.CurrentCulture, Global.GetResourceString("StatusAnalyzeServerError"), coloName, rackName, srvrName, Global.GetResourceString("StatusAnalyzeServerSCOM")));
                        }
                    }
                    else
                    {
                        if (statusDlg != null)
                        {
                            statusDlg.UpdateStatus(string.Format(CultureInfo.CurrentCulture, Global.GetResourceString("StatusAnalyzeServerComplete"), coloName, rackName, srvrName));

                        }
                    }
                }
            }
            catch (Microsoft.EnterpriseManagement.Common.ServerDisconnectedException)
            {
                // Reported as unauthorized access for the current Windows domain and user, and the
                // outer Format fills any second placeholder with the rack recordset name. Nothing
                // is rethrown, so AnalyzeRack sets the rack code from the flags set so far; that
                // is 3 when the failure came while connecting.
                MessageBox.Show(string.Format(CultureInfo.CurrentCulture, string.Format(CultureInfo.CurrentCulture, Global.GetResourceString("UnauthorizedAccess"), Environment.UserDomainName + "\\" + Environment.UserName), Global.RackDataRecordSetName), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            }
            catch (Microsoft.EnterpriseManagement.Common.ServiceNotRunningException ex)
            {
                MessageBox.Show(ex.Message, Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            }
            catch (Microsoft.EnterpriseManagement.Common.UnauthorizedAccessMonitoringException ex)
            {
                MessageBox.Show(ex.Message, Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            }
            catch (System.Runtime.InteropServices.COMException ecom)
            {
                if (ecom.Message.Contains("Cancel"))
                {
                    throw new System.Runtime.InteropServices.COMException(ecom.Message);
                }
                throw new RackException("Analyze Using SCOM", ecom);
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (RackException ex)
            {
                throw new RackException("Analyze Using SCOM", ex.InnerException);
            }
            catch (Exception ex)
            {
                // An error whose message contains the Unknown_Host resource text is shown and
                // swallowed; any other error is rethrown wrapped as Analyze Using SCOM.
                if (ex.Message.Contains(Global.GetResourceString("Unknown_Host")))
                {
                    MessageBox.Show(string.Format(CultureInfo.CurrentCulture, Global.GetResourceString("Unknown_Host_Message"), ex.Message), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                }
                else
                {
                    throw new RackException("Analyze Using SCOM", ex);
                }
            }
        }

        /// <summary>
        /// Maps null or empty text to Global.NA and returns any other text unchanged.
        /// </summary>
        private static string GetDBValue(string dataValue)
        {
            if (string.IsNullOrEmpty(dataValue))
            {
                return Global.NA;
            }
            return dataValue;
        }

        /// <summary>
        /// Writes the rack code into the User.RackVirtualizable cell of a colo rack. A ColoRack
        /// shape is updated directly; for a detail Rack shape, the colo rack found for it through
        /// the rack recordset is updated. Shapes from other masters are left alone. The rack
        /// recordset is loaded before the master check, so if it is missing no shape is updated,
        /// not even a colo rack.
        /// </summary>
        private void SetVirtualizableProp(Microsoft.Office.Interop.Visio.Shape visioShape, string propValue)
        {
            try
            {
                // Get Rack dataRecordSet from Visio
                if (null == RackDR)
                {
                    RackDR = Document.GetDataRecordset(visioDocument.DataRecordsets, Global.RackDataRecordSetName);

                    if (null == RackDR)
                    {
                        MessageBox.Show(string.Format(CultureInfo.CurrentCulture, Global.GetResourceString("MessageDataRecordSetNotFound"), Global.RackDataRecordSetName), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                        return;
                    }
                }

                // Check if it is a Colo Rack
                if (null != visioShape.Master && string.Compare(visioShape.Master.NameU, "ColoRack") == 0)
                {
                    Document.UpdateShapeProperty(visioShape, (short)Visio.VisSectionIndices.visSectionUser, "RackVirtualizable", propValue);
                }

                // Check if it is a detail Rack
                if (null != visioShape.Master && string.Compare(visioShape.Master.NameU, "Rack") == 0)
                {
                    // The colo rack matching this detail rack is looked up through the rack
                    // recordset, and the code is written on it rather than on the detail shape.
                    Microsoft.Office.Interop.Visio.Shape coloRack = Document.GetColoRackFromDetailRack(visioShape, visioDocument, RackDR);
                    Document.UpdateShapeProperty(coloRack, (short)Visio.VisSectionIndices.visSectionUser, "RackVirtualizable", propValue);
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (RackException ex)
            {
                throw new RackException("Set Virtualizable Prop", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Set Virtualizable Prop", ex);
            }
        }

        private static string GetIpAddress(object p)
        {
            if (null == p)
                return Global.NA;

            Type type = p.GetType();
            string input = string.Empty;
            try
            {
                if (type == typeof(string[]))
                {
                    input = ((string[])p)[0].ToString();
                }
                else
                {
                    input = p.ToString();
                }
                string[] sArray = input.Split(';');
                foreach (string sVal in sArray)
                {
                    if (string.Compare(sVal, "0.0.0.0") != 0)
                    {
                        return sVal;
                    }
                }
                return Global.NA;
            }
            catch (System.Threading.ThreadAbortException)
            {
                return Global.NA;
            }
            catch (RackException ex)
            {
                throw new RackException("Get hash value", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Get hash value", ex);
            }
        }

        /// <summary>
        /// Returns the text before the first ';' with leading spaces removed, or the whole text
        /// when there is no ';'; for example ' abc;def' gives abc. Null gives Global.NA, and for a
        /// string array only the first element is used.
        /// </summary>
        private static string GetHashValue(object p)
        {
            if (null == p)
                return Global.NA;

            Type type = p.GetType();
            string input = string.Empty;
            try
            {
                if (type == typeof(string[]))
                {
                    input = ((string[])p)[0].ToString();
                }
                else
                {
                    input = p.ToString();
                }
                int indexValue = input.IndexOf(';');
                if (indexValue < 0)
                {
                    indexValue = input.Length;
                }
                return input.Substring(0, indexValue).TrimStart(' ');
            }
            catch (System.Threading.ThreadAbortException)
            {
                return Global.NA;
            }
            catch (RackException ex)
            {
                throw new RackException("Get hash value", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Get hash value", ex);
            }
        }

        /// <summary>
        /// Adds up every ';'-separated part as an int and divides by 1000 before converting to
        /// double, so the division is done in integers: 1500;2700 sums to 4200 and gives 4, and 999
        /// gives 0. Empty parts are dropped. A non-numeric part throws FormatException, which is
        /// wrapped as a RackException, and null gives Global.NA.
        /// </summary>
        private static string GetNetUsageValue(object p)
        {
            if (null == p)
                return Global.NA;

            Type type = p.GetType();
            string input = string.Empty;
            string retValue = string.Empty;

            try
            {
                if (type == typeof(string[]))
                {
                    input = ((string[])p)[0].ToString();
                }
                else
                {
                    input = p.ToString();
                }
                string[] strArray = input.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                int usageVal = 0;
                foreach (string totalUsage in strArray)
                {
                    usageVal += Convert.ToInt32(totalUsage);
                }
                double val = usageVal / 1000;
                retValue = val.ToString();
            }
            catch (System.Threading.ThreadAbortException)
            {
                retValue = Global.NA;
            }
            catch (RackException ex)
            {
                throw new RackException("Get hash value", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Get hash value", ex);
            }
            return retValue;
        }

        /// <summary>
        /// Writes one server's values into its row of the server recordset by editing the
        /// recordset's XML and reloading it. For each key in dataTable, the schema entry whose
        /// rs:name equals the key gives the attribute name used on row elements. The row itself is
        /// the z:row whose c0 attribute equals the row ID. Every value is written through ToString.
        /// </summary>
        private void UpdateDataSetUsingXML(string serverRowID, Hashtable dataTable)
        {
            try
            {
                // Load the inner xml of the Server dataRecordSet into an XmlDoc
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, loading does not fetch any external DTD or entity the XML
                // refers to.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(ServerDR.DataAsXML);

                XmlNamespaceManager namespaceMgr = new XmlNamespaceManager(xmlDoc.NameTable);
                XmlNode rootNode = xmlDoc.DocumentElement;
                string prefix1 = "rs";
                // The recordset XML declares the s, rs and z prefixes on its root element; they
                // are registered so the XPath queries below can use them.
                string nsURI1 = rootNode.GetNamespaceOfPrefix(prefix1);
                namespaceMgr.AddNamespace(prefix1, nsURI1);
                string prefix2 = "z";
                string nsURI2 = rootNode.GetNamespaceOfPrefix(prefix2);
                namespaceMgr.AddNamespace(prefix2, nsURI2);
                string prefix3 = "s";
                string nsURI3 = rootNode.GetNamespaceOfPrefix(prefix3);
                namespaceMgr.AddNamespace(prefix3, nsURI3);

                foreach(string fieldName in dataTable.Keys)
                {
                    string schemaXPath = string.Format(CultureInfo.CurrentCulture, "//s:Schema/s:ElementType/s:AttributeType[@rs:name={0}]", "'" + fieldName + "'");
                    string colPosition = string.Empty;

                    // If several schema entries match, the last one wins; if none matches, the
                    // field name itself is used as the attribute name.
                    XmlNodeList columnNodeList = xmlDoc.SelectNodes(schemaXPath, namespaceMgr);
                    foreach (XmlNode node in columnNodeList)
                    {
                        //Get the column position
                        colPosition = node.Attributes["name"].Value;
                    }
                    if (string.IsNullOrEmpty(colPosition))
                    {
                        colPosition = fieldName;
                    }
                    // Create XPath query to select the Data nodes of the row
                    string dataXPath = string.Format(CultureInfo.CurrentCulture, "//rs:data/z:row[@c0={0}]", "'" + serverRowID + "'");
                    // Get all the row nodes
                    XmlNodeList dataNodeList = xmlDoc.SelectNodes(dataXPath, namespaceMgr);
                    // Iterate through the rows
                    foreach (XmlNode dataNode in dataNodeList)
                    {
                        // If a row lacks that attribute, the indexer returns null and the
                        // assignment throws, which ends in a RackException labelled Update DataSet
                        // Using XML.
                        dataNode.Attributes[colPosition].Value = dataTable[fieldName].ToString();
                    }
                }
                // Reload the document so the changes take effect
                ServerDR.RefreshUsingXML(xmlDoc.InnerXml);
            }
            catch (System.Runtime.InteropServices.COMException ecom)
            {
                // Cancellation is passed up as a new COMException with the same message, as in the
                // other methods, so Analyze can still detect it.
                if (ecom.Message.Contains("Cancel"))
                {
                    throw new System.Runtime.InteropServices.COMException(ecom.Message);
                }
                throw new RackException("Update DataSet Using XML", ecom);
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (RackException ex)
            {
                throw new RackException("Update DataSet Using XML", ex.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Update DataSet Using XML", ex);
            }
        }
    }
}
