/*
 * Builds a per-rack detail page in a Visio drawing and, when asked, lays out a consolidated copy
 * of that rack beside the original. VirtualizeRack reads the active page's User.PageType cell. On
 * a colo page it passes each selected virtualizable rack to ViewRackDetails; on a rack page it
 * first maps the original rack back to its colo rack. ViewRackDetails filters the rack and server
 * data recordsets by colo and rack name, drops linked rack and server shapes, and glues the
 * servers into rack slots. It also fills the shared serverTable field with per-server metrics, and
 * these drive the consolidation plan and the power and space totals that AddSavedShape draws. The
 * RackDocument and VisioDocument setters must be assigned before either public method is called.
 */
using System;
using System.Globalization;
using Microsoft.Office.Interop.Visio;
using UtilityManager;
using System.Data;
using System.Collections;
using System.Windows.Forms;

namespace VisioManager
{
    /// <summary>
    /// Holds three fields of state between calls, so one instance can rebuild several rack pages in
    /// a row; the serverTable rows are reset at the start of each ViewRackDetails run.
    /// </summary>
    internal class RackVirtualizer
    {
        /// <summary>
        /// Supplies the cached recordsets and the diagramGenerationOn and analysisOn busy flags;
        /// both public methods return at once while it is null.
        /// </summary>
        private Document _rackDocument;
        /// <summary>
        /// Interop document used for recordset lookup, page lookup and page creation; unlike
        /// _rackDocument it is not tested for null before use.
        /// </summary>
        private Microsoft.Office.Interop.Visio.Document visioDocument;
        /// <summary>
        /// Created lazily by CreateServerTable and kept for the life of the instance;
        /// ViewRackDetails clears its rows, not its columns, so one rack's servers never mix with
        /// the previous rack's.
        /// </summary>
        private DataTable serverTable;

        /// <summary>
        /// Write-only; must be set before the public methods reach a recordset lookup, a page
        /// lookup or Application.ActivePage.
        /// </summary>
        public Microsoft.Office.Interop.Visio.Document VisioDocument
        {
            set
            {
                this.visioDocument = value;
            }
        }

        /// <summary>
        /// Delegates to _rackDocument, so reading or writing it while RackDocument is unset throws;
        /// the public methods test _rackDocument before touching it. Null means not yet looked up,
        /// and both methods fill it on demand and leave it cached.
        /// </summary>
        internal DataRecordset RackDR
        {
            get
            {
                return _rackDocument.RackDR;
            }
            set
            {
                _rackDocument.RackDR = value;
            }
        }

        /// <summary>
        /// Same delegation as RackDR; filled on demand by ViewRackDetails from the recordset named
        /// Global.ServerDataRecordSetName.
        /// </summary>
        internal DataRecordset ServerDR
        {
            get
            {
                return _rackDocument.ServerDR;
            }
            set
            {
                _rackDocument.ServerDR = value;
            }
        }

        /// <summary>
        /// Write-only; leaving it null makes both public methods return without any message.
        /// </summary>
        internal Document RackDocument
        {
            set
            {
                _rackDocument = value;
            }
        }
        /// <summary>
        /// Dispatches on the active page's type. It refuses to start, with an information message,
        /// while diagram generation or analysis is flagged on the rack document. Any failure
        /// inside, including one from ViewRackDetails, leaves as a RackException labelled
        /// Virtualize.
        /// </summary>
        public void VirtualizeRack()
        {
            // Set once at least one rack is handed to ViewRackDetails; if it stays false after the
            // loop, the matching nothing-found message is shown.
            bool virtualized = false;
            try
            {
                if (_rackDocument == null)
                {
                    return;
                }
                else if (_rackDocument.diagramGenerationOn)
                {
                    MessageBox.Show(
                        Global.GetResourceString("DocumentVirtualizeStartDiagram"),
                        Global.GetResourceString("MessageBoxCaption"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information,
                        MessageBoxDefaultButton.Button1);
                    return;
                }
                else if (_rackDocument.analysisOn)
                {
                    MessageBox.Show(
                        Global.GetResourceString("DocumentVirtualizeStartAnalyze"),
                        Global.GetResourceString("MessageBoxCaption"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information,
                        MessageBoxDefaultButton.Button1);
                    return;
                }
                else if (this.RackDR == null)
                {
                    // Caches the rack recordset on the rack document so later calls skip the
                    // lookup; when the recordset is absent, the message names
                    // Global.RackDataRecordSetName and the call ends.
                    this.RackDR = Document.GetDataRecordset(visioDocument.DataRecordsets, Global.RackDataRecordSetName);

                    if (this.RackDR == null)
                    {
                        MessageBox.Show(
                            string.Format(CultureInfo.CurrentCulture, Global.GetResourceString("MessageBoxAnalyseThenVirtualize"), Global.RackDataRecordSetName),
                            Global.GetResourceString("MessageBoxCaption"),
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Error,
                                        MessageBoxDefaultButton.Button1);
                        return;
                    }

                }

                Page activePage = visioDocument.Application.ActivePage;
                // CellExistsU returns a short, non-zero when the cell exists locally or by
                // inheritance; a page without User.PageType gets the import-data message and
                // nothing else happens.
                if (!Convert.ToBoolean(activePage.PageSheet.get_CellExistsU("User.PageType", (short)VisExistsFlags.visExistsAnywhere)))
                {
                    MessageBox.Show(
                        Global.GetResourceString("MessageImportData"),
                        Global.GetResourceString("Exception_MsgBox_Caption"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information,
                        MessageBoxDefaultButton.Button1);
                    return;
                }

                // FormulaU returns formula text, so a string value comes back wrapped in quotes: a
                // formula of "Colo" in quotes trims to Colo. Any value other than Colo or Rack
                // falls through the switch with no message.
                string pageType = activePage.PageSheet.get_CellsU("User.PageType").FormulaU.Trim('"');
                switch (pageType)
                {
                    case "Colo":
                        // Without an active window there is no selection to read, so the call ends
                        // quietly.
                        if (Global.VisioApp.ActiveWindow == null)
                        {
                            return;
                        }
                        Selection selection = Global.VisioApp.ActiveWindow.Selection;
                        if (selection.Count == 0)
                        {
                            MessageBox.Show(
                                Global.GetResourceString("MessageSelectRackVirtualize"),
                                Global.GetResourceString("Exception_MsgBox_Caption"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1);
                            return;
                        }
                        // Only shapes whose User.RackVirtualizable is exactly "1" are processed.
                        // Other shapes in a mixed selection are skipped silently, and the message
                        // below appears only if none qualified.
                        foreach (Shape selectedShape in selection)
                        {
                            if (string.Compare(Document.GetShapeProperty(selectedShape, "User.RackVirtualizable"), "1") == 0)
                            {
                                virtualized = true;
                                // Each qualifying rack gets its own detail page, so selecting
                                // three racks builds or rebuilds three pages in turn, each leaving
                                // its page active.
                                ViewRackDetails(selectedShape, true);
                            }
                        }
                        if (!virtualized)
                        {
                            MessageBox.Show(
                                Global.GetResourceString("MessageRackNotAnalyzed"),
                                Global.GetResourceString("Exception_MsgBox_Caption"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1);
                        }
                        break;
                    case "Rack":
                        // On a detail page the original rack carries User.VirtualRack FALSE and
                        // the consolidated copy TRUE, so only the original matches. It is mapped
                        // back to its colo-page rack so ViewRackDetails reads that shape's
                        // ColoName and RackName and rebuilds this same page.
                        foreach (Shape pageShape in activePage.Shapes)
                        {
                            if (pageShape.Master != null && string.Compare(pageShape.Master.NameU, "Rack") == 0 && string.Compare(Document.GetShapeProperty(pageShape, "User.VirtualRack"), "FALSE") == 0)
                            {
                                virtualized = true;
                                ViewRackDetails(Document.GetColoRackFromDetailRack(pageShape, visioDocument, RackDR), true);
                            }
                        }

                        if (!virtualized)
                        {
                            MessageBox.Show(
                                Global.GetResourceString("MessageNoRackFoundVirtualize"),
                                Global.GetResourceString("Exception_MsgBox_Caption"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1);
                        }
                        break;
                }
            }
            catch (RackException rackEx)
            {
                // Rewrapping with the inner exception keeps the root cause but replaces the label,
                // so a failure already wrapped by ViewRackDetails surfaces as Virtualize over the
                // same inner exception instead of two nested RackExceptions.
                throw new RackException("Virtualize", rackEx.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Virtualize", ex);
            }

        }
        /// <summary>
        /// Rebuilds the detail page for one colo rack shape: an original rack filled with its
        /// servers and, when virtualize is true, a second rack holding consolidation hosts plus the
        /// servers that are kept as they are. The busy-flag and virtualizable checks run only when
        /// virtualize is true, so a plain view works for any rack shape that has matching recordset
        /// rows.
        /// </summary>
        public void ViewRackDetails(Shape visioShape, bool virtualize)
        {
            string strColoName = string.Empty;//To display the Rack Details
            string strRackName = string.Empty;
            // Stays null unless a rack row is dropped; the server loop refuses to glue anything to
            // a null rack.
            Shape rackShape = null;
            Shape serverShape = null;
            // Second linked drop of the same rack row, which receives the consolidated layout; it
            // stays null when virtualize is false and is read only in virtualize branches.
            Shape virtualRackShape = null;

            try
            {
                if (_rackDocument == null || visioShape == null)
                {
                    return;
                }
                else if (virtualize)
                {
                    if (_rackDocument.diagramGenerationOn)
                    {
                        MessageBox.Show(
                            Global.GetResourceString("DocumentVirtualizeStartDiagram"),
                            Global.GetResourceString("MessageBoxCaption"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information,
                            MessageBoxDefaultButton.Button1);
                        return;
                    }
                    else if (_rackDocument.analysisOn)
                    {
                        MessageBox.Show(
                            Global.GetResourceString("DocumentVirtualizeStartAnalyze"),
                            Global.GetResourceString("MessageBoxCaption"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information,
                            MessageBoxDefaultButton.Button1);
                        return;
                    }
                    if ((visioShape != null) && (string.Compare(Document.GetShapeProperty(visioShape, "User.RackVirtualizable"), "1") != 0))
                    {
                        MessageBox.Show(
                            Global.GetResourceString("MessageRackNonVirtualizable"),
                            Global.GetResourceString("MessageBoxCaption"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information,
                            MessageBoxDefaultButton.Button1);
                        return;
                    }
                }
                Masters stencilMaster = null;
                Master stencilMasterRack;
                Master stencilMasterServer;

                try
                {
                    // Indexing Documents by a name that is not open throws COMException, which
                    // becomes a file-not-found message naming the stencil instead of an exception.
                    stencilMaster = Global.VisioApp.Documents[Global.RackServerStencil].Masters;
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    MessageBox.Show(
                        string.Format(CultureInfo.CurrentCulture, Global.GetResourceString("MessageFileNotFound"), Global.RackServerStencil),
                        Global.GetResourceString("MessageBoxCaption"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1);
                    return;
                }
                // get_ItemU looks masters up by universal name, so these lookups do not depend on
                // the interface language.
                stencilMasterRack = stencilMaster.get_ItemU("Rack");
                stencilMasterServer = stencilMaster.get_ItemU("Server");
                // Both recordsets are fetched once and cached on the rack document; either one
                // missing ends the call with a message that names it, before any page is touched.
                if (ServerDR == null)
                {
                    ServerDR = Document.GetDataRecordset(visioDocument.DataRecordsets, Global.ServerDataRecordSetName);
                    if (ServerDR == null)
                    {
                        MessageBox.Show(
                            string.Format(CultureInfo.CurrentCulture, Global.GetResourceString("MessageDataRecordSetNotFound"), Global.ServerDataRecordSetName),
                            Global.GetResourceString("MessageBoxCaption"),
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Error,
                                            MessageBoxDefaultButton.Button1);
                        return;
                    }

                }
                if (this.RackDR == null)
                {
                    this.RackDR = Document.GetDataRecordset(visioDocument.DataRecordsets, Global.RackDataRecordSetName);

                    if (this.RackDR == null)
                    {
                        MessageBox.Show(
                            string.Format(CultureInfo.CurrentCulture, Global.GetResourceString("MessageDataRecordSetNotFound"), Global.RackDataRecordSetName),
                            Global.GetResourceString("MessageBoxCaption"),
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Error,
                                        MessageBoxDefaultButton.Button1);
                        return;
                    }
                }
                if (Global.ShapePropertyExist(visioShape, "Prop.ColoName"))//If the Colo exists
                {
                    // visNoCast returns the cell text unconverted. A missing property leaves the
                    // name empty, and the filter then matches only rows whose column is the empty
                    // string.
                    strColoName = visioShape.get_Cells("Prop.ColoName.Value").get_ResultStr((short)VisUnitCodes.visNoCast);
                }

                if (Global.ShapePropertyExist(visioShape, "Prop.RackName"))//If the rack exists
                {
                    strRackName = visioShape.get_Cells("Prop.RackName.Value").get_ResultStr((short)VisUnitCodes.visNoCast);
                }

                // Joined with no separator to form the detail page name: colo C1 and rack R7 give
                // page C1R7.
                string pageRackName = strColoName + strRackName;
                // Single quotes are doubled for the filter's string literals, so Bay'A becomes
                // Bay''A; the page name keeps the unescaped text.
                string criteriaColoName = strColoName.Replace("'", "''");
                string criteriaRackName = strRackName.Replace("'", "''");
                // Builds a filter such as [ColoCol] = 'C1' AND [RackCol] = 'R7', using the column
                // names the recordset itself reports.
                Array rackShapeIDs = RackDR.GetDataRowIDs(
                    "[" + RackDR.DataColumns[Global.RackFieldColoName].Name + "] = '" + criteriaColoName +
                    "' AND [" + RackDR.DataColumns[Global.RackFieldRackName].Name + "] = '" + criteriaRackName + "'");

                // With no matching rack row there is nothing to drop, so the call ends before any
                // page is created or cleared.
                if (rackShapeIDs.Length == 0)
                {
                    MessageBox.Show(
                        Global.GetResourceString("MessageRackShapeNotFound"),
                        Global.GetResourceString("MessageBoxCaption"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information,
                        MessageBoxDefaultButton.Button1);
                    return;
                }

                Page detailPage;
                try
                {
                    // get_ItemU throws COMException when no page has that name, and the catch then
                    // adds a fresh page. An existing page is made active and emptied so the
                    // rebuild starts from a blank page.
                    detailPage = visioDocument.Pages.get_ItemU(pageRackName);
                    detailPage.Application.ActiveWindow.Page = detailPage;//Set ActivePage
                    if (detailPage.Shapes.Count > 0)
                    {
                        // SelectAll and Delete act on the active window, so the page must already
                        // be active or shapes on another page would be removed.
                        detailPage.Application.ActiveWindow.SelectAll();
                        detailPage.Application.ActiveWindow.Selection.Delete();
                    }
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    detailPage = visioDocument.Pages.Add();
                    detailPage.NameU = pageRackName;
                }

                // Runs for both new and reused pages, so the page property is written whichever
                // branch ran.
                Document.AddPageProperty(detailPage, "Rack");

                foreach (int shapeID in rackShapeIDs)
                {
                    // Drops the rack linked to its recordset row at a fixed page position and
                    // marks it FALSE, which is how VirtualizeRack later tells it apart from the
                    // consolidated copy.
                    rackShape = detailPage.DropLinked(stencilMasterRack, 1.375, 1.0, RackDR.ID, shapeID, true);
                    Document.UpdateShapeProperty(rackShape, (short)VisSectionIndices.visSectionUser, "VirtualRack", "FALSE");

                    // Labels are redrawn on each rebuild because clearing the page removed the
                    // previous ones.
                    AddLabel(detailPage, "BeforeRackLabel", Global.GetResourceString("LabelBeforeVirtualize"), 0.5, 10.0, 2.25, 10.0);

                    if (virtualize)
                    {
                        // The consolidated copy is linked to the same rack row, placed 4.25 units
                        // to the right (5.625 minus 1.375), and marked TRUE so VirtualizeRack
                        // never selects it.
                        virtualRackShape = detailPage.DropLinked(stencilMasterRack, 5.625, 1.0, RackDR.ID, shapeID, true);
                        Document.UpdateShapeProperty(virtualRackShape, (short)VisSectionIndices.visSectionUser, "VirtualRack", "TRUE");

                        AddLabel(detailPage, "AfterRackLabel", Global.GetResourceString("LabelAfterVirtualize"), 4.5, 10.0, 7.0, 10.0);
                    }
                    break;//Only one rack get added. Could not find any ohter way to add rack without adding a second rack.
                }

                // Same colo and rack filter against the server recordset; with no matching servers
                // the loop below does nothing and serverTable stays empty.
                Array serverShapeIDs = ServerDR.GetDataRowIDs(
                    "[" + ServerDR.DataColumns[Global.ServerFieldColoName].Name + "] = '" + criteriaColoName + "' AND [" + ServerDR.DataColumns[Global.ServerFieldRackName].Name + "] = '" + criteriaRackName + "'");

                ArrayList dataArray = new ArrayList();
                string strUCount;
                double uCount;
                double doubleValue;
                string cpuUsage;
                int intCPU;
                string cpuUsed;
                string strNetworkName;
                int intPwrRating;
                int intUSpaceUsed;
                int intTotalMem;
                int intAvailMem;
                string strVirtualServer;
                int intMemUsage;
                // Rows from a previous rack are removed so the consolidation plan sees only this
                // rack's servers.
                if (serverTable != null)
                {
                    serverTable.Clear();
                }
                // Once set, isOverflow stays true for the rest of the loop: every later server is
                // still dropped and measured into serverTable, then deleted.
                bool isOverflow = false;
                // Running offset in rack connection-point rows; a server placed at offset n is
                // glued to rows n and n+1.
                Int16 rackUUsed = 0;
                Int16 serverUHeight;

                foreach (int serverShapeID in serverShapeIDs)
                {
                    if (rackShape == null)
                    {
                        MessageBox.Show(
                            Global.GetResourceString("MessageRackShapeNotFound"),
                            Global.GetResourceString("MessageBoxCaption"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information,
                            MessageBoxDefaultButton.Button1);
                        return;
                    }

                    ///Server will be added in a temporary position.
                    serverShape = detailPage.DropLinked(stencilMasterServer, 0.0, 0.0, ServerDR.ID, serverShapeID, false);

                    if (!isOverflow)
                    {
                        strUCount = Document.GetShapePropertyResult(serverShape, "Prop.UCount");
                        serverUHeight = 0;
                        if ((!String.IsNullOrEmpty(strUCount)) && double.TryParse(strUCount, out uCount))
                        {
                            doubleValue = Convert.ToDouble(strUCount, CultureInfo.CurrentCulture);
                            // Height counts two per UCount, and Convert.ToInt16 rounds to nearest
                            // with ties to even: UCount 2 gives 4, 1.5 gives 3, 1.25 gives 2. An
                            // empty or unparsable UCount gives height 0, so that server is glued
                            // at the current offset without advancing it.
                            serverUHeight = Convert.ToInt16((doubleValue) * 2);
                        }

                        if (rackUUsed + serverUHeight > 102)//102 Is the maximum item space in the rack.
                        {
                            // Example: with 98 used, a server of height 6 gives 104, which exceeds
                            // 102, so it is not glued and all later servers are discarded; height
                            // 4 gives exactly 102 and still fits.
                            isOverflow = true;
                            //Display MessageBox to inform user why the connection of the servers stoped.
                            MessageBox.Show(
                                Global.GetResourceString("MessageRackServerLimitExceed"),
                                Global.GetResourceString("MessageBoxCaption"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1);
                        }
                        else if (!isOverflow)
                        {
                            // This else-if repeats the outer !isOverflow test, so it acts as a
                            // plain else of the branch above.
                            ConnectServerWithRack(serverShape, rackShape, rackUUsed);
                        }

                        // Advances even for the server that caused the overflow; the offset is not
                        // read again in this loop after overflow is set.
                        rackUUsed += serverUHeight;
                        // Runs only while servers are still being placed, writing
                        // User.ServerVirtualizable from CPU usage and the virtual-server flag.
                        UpdateServerVirtualizableProp(serverShape);

                    }
                    // Metrics are read for every server, overflowed or not, so the consolidation
                    // plan also includes servers that did not fit on the original rack.
                    cpuUsage = Document.GetShapeProperty(serverShape, "Prop.CPUUsage");
                    // A value such as 35% becomes 35; empty or N/A values skip the metrics
                    // entirely, so such servers never appear in serverTable and take no part in
                    // consolidation.
                    cpuUsed = cpuUsage.Trim('%');
                    if (!(String.IsNullOrEmpty(cpuUsed)) && (string.Compare(cpuUsed, Global.NA) != 0))///Due to N/A display in the CPU.
                    {
                        intCPU = Convert.ToInt32(cpuUsed, CultureInfo.CurrentCulture);
                        if (virtualize)///if required to virtualize/consolidate
                        {
                            strNetworkName = Document.GetShapeProperty(serverShape, "Prop.NetworkName");
                            // Unit suffixes are trimmed before conversion, so 450W gives 450 and
                            // 2U gives 2; any other non-numeric text throws FormatException, which
                            // is wrapped as a RackException.
                            intPwrRating = Convert.ToInt32(Document.GetShapeProperty(serverShape, "Prop.PowerRating").Trim('W', 'w'), CultureInfo.CurrentCulture);
                            intUSpaceUsed = Convert.ToInt32(Document.GetShapeProperty(serverShape, "Prop.RackSpaceUsed").Trim('U', 'u'), CultureInfo.CurrentCulture);
                            intTotalMem = Convert.ToInt32(Document.GetShapeProperty(serverShape, "Prop._VisDM_Total_Physical_Memory"), CultureInfo.CurrentCulture);
                            intAvailMem = Convert.ToInt32(Document.GetShapeProperty(serverShape, "Prop._VisDM_Available_Physical_Memory"), CultureInfo.CurrentCulture);
                            strVirtualServer = Document.GetShapeProperty(serverShape, "Prop._VisDM_Virtual_Server").Trim(' ');

                            intMemUsage = 0;
                            // Integer arithmetic guarded against a zero total: total 8192 and
                            // available 2048 give 2048*100/8192 = 25, so usage is 75. A zero total
                            // leaves usage at 0.
                            if (intTotalMem != 0)
                                intMemUsage = Convert.ToInt32(100 - (intAvailMem * 100) / intTotalMem, CultureInfo.CurrentCulture);

                            // The ArrayList is reused for each server, so it is cleared first; the
                            // seven values follow serverTable's column order, and the eighth
                            // column, NetUsage, gets no value.
                            dataArray.Clear();
                            dataArray.Add(serverShapeID);
                            dataArray.Add(strNetworkName);
                            dataArray.Add(intPwrRating);
                            dataArray.Add(intUSpaceUsed);
                            dataArray.Add(intCPU);
                            dataArray.Add(intMemUsage);
                            dataArray.Add(strVirtualServer);
                            CreateServerTable(dataArray);
                        }
                    }
                    // Overflowed servers were dropped only to read their linked data; deleting
                    // them keeps them off the page.
                    if (isOverflow && (serverShape != null))
                    {
                        serverShape.Delete();
                    }
                }

                if (virtualize)///if required to virtualize/consolidate
                {
                    Shape serverShapeVirtual = null;
                    int intPwrSum = 0;
                    int intUSum = 0;
                    DataRow[] serverRows;
                    DataRow[] virtServerRows;

                    // With no measured server there is nothing to consolidate; the else branch
                    // sets User.RackVirtualizable to 0 on the colo rack, so later colo-page
                    // selections and virtualize calls reject it.
                    if (serverTable != null && serverTable.Rows.Count > 0)
                    {
                        // serverRows are the consolidation candidates, with CPU at or below the
                        // threshold and not already virtual, highest power rating first;
                        // virtServerRows are all the others, which are placed on the virtual rack
                        // unchanged.
                        serverRows = serverTable.Select("CpuUsage <= " + Global.CpuUsageThreshold.ToString(CultureInfo.CurrentCulture) + "AND IsVirtual <> 'True'", "PowerRating DESC,RackSpaceUsed ASC,CpuUsage DESC,MemUsage DESC,NetUsage DESC");
                        virtServerRows = serverTable.Select("CpuUsage > " + Global.CpuUsageThreshold.ToString(CultureInfo.CurrentCulture) + "OR IsVirtual = 'True'", "PowerRating ASC,RackSpaceUsed DESC,CpuUsage ASC,MemUsage ASC,NetUsage ASC");

                        // Candidates are consumed from both ends: hosts come from the front by
                        // idx, and absorbed servers from the back by idxServerRow.
                        int idxServerRow = serverRows.Length - 1;
                        // Ceiling division: 7 candidates with MaxServerConsolidate 3 give 7/3 = 2,
                        // plus one for the remainder, so 3 hosts.
                        int hostCount = serverRows.Length / Global.MaxServerConsolidate;
                        if (serverRows.Length % Global.MaxServerConsolidate != 0)
                            hostCount++;

                        // The virtual rack fills from offset 0 under the same 102 limit and sticky
                        // overflow rule as the original rack.
                        rackUUsed = 0;
                        isOverflow = false;
                        // Tracks the last server actually glued to the virtual rack; AddSavedShape
                        // uses its position as the end of the space-saved marker.
                        Shape serverMainShape = null;

                        // Trace with 7 candidates and MaxServerConsolidate 3: host 0 absorbs rows
                        // 6 and 5, host 1 absorbs rows 4 and 3, leaving idxServerRow at 2, and
                        // host 2 then meets idx >= idxServerRow and absorbs nothing, so every row
                        // is used exactly once.
                        for (int idx = 0; idx < hostCount; idx++)
                        {
                            int serverShapeID = Convert.ToInt32(serverRows[idx]["ServerRowID"], CultureInfo.CurrentCulture);
                            // Each host is a fresh linked drop of its recordset row, separate from
                            // its shape on the original rack.
                            serverShapeVirtual = detailPage.DropLinked(stencilMasterServer, 0.0, 0.0, ServerDR.ID, serverShapeID, false);
                            if (!isOverflow)
                            {
                                UpdateServerVirtualizableProp(serverShapeVirtual);
                                strUCount = Document.GetShapePropertyResult(serverShapeVirtual, "Prop.UCount");
                                serverUHeight = 0;
                                if (!String.IsNullOrEmpty(strUCount))
                                {
                                    doubleValue = Convert.ToDouble(strUCount, CultureInfo.CurrentCulture);
                                    serverUHeight = Convert.ToInt16(doubleValue * 2, CultureInfo.CurrentCulture);
                                }

                                if (rackUUsed + serverUHeight > 102)//102 Is the maximum item space in the rack.
                                {
                                    isOverflow = true;
                                    //Display MessageBox to inform user why the connection of the servers stoped.
                                    MessageBox.Show(
                                        Global.GetResourceString("MessageRackServerLimitExceed"),
                                        Global.GetResourceString("MessageBoxCaption"),
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Information,
                                        MessageBoxDefaultButton.Button1);
                                }
                                else
                                {
                                    // Glued to the virtual rack, not the original one.
                                    ConnectServerWithRack(serverShapeVirtual, virtualRackShape, rackUUsed);
                                }

                                rackUUsed += serverUHeight;

                                if (!isOverflow)
                                {
                                    serverMainShape = serverShapeVirtual;
                                }
                            }

                            // Each host takes up to MaxServerConsolidate minus one servers from
                            // the back; the break stops when the host index reaches the back
                            // pointer, so no row is both a host and absorbed.
                            for (int idx1 = 1; idx1 < Global.MaxServerConsolidate; idx1++)
                            {
                                if (idx >= idxServerRow)
                                    break;
                                intPwrRating = Convert.ToInt32(serverRows[idxServerRow]["PowerRating"], CultureInfo.CurrentCulture);
                                // Only absorbed servers add to these sums, so the totals are the
                                // power and rack space they no longer use.
                                intPwrSum += intPwrRating;

                                intUSpaceUsed = Convert.ToInt32(serverRows[idxServerRow]["RackSpaceUsed"], CultureInfo.CurrentCulture);
                                intUSum += intUSpaceUsed;

                                // Each absorbed server's name goes into a numbered property on the
                                // host, suffixes 1 up to MaxServerConsolidate minus one, built on
                                // the FieldVirtualServer resource string.
                                Document.UpdateShapeProperty(serverShapeVirtual, (short)VisSectionIndices.visSectionProp, Global.GetResourceString("FieldVirtualServer") + idx1.ToString(CultureInfo.CurrentCulture), serverRows[idxServerRow]["ServerRowName"].ToString());
                                idxServerRow--;
                            }

                            // When the virtual rack is already full the host is removed, but the
                            // servers it absorbed still count toward the power and space totals.
                            if (isOverflow && (serverShapeVirtual != null))
                            {
                                serverShapeVirtual.Delete();
                            }
                        }

                        // Non-candidates follow the hosts on the virtual rack, continuing the same
                        // offset and overflow state.
                        foreach (DataRow virtSvrRow in virtServerRows)
                        {
                            int virtSvrShapeID = Convert.ToInt32(virtSvrRow["ServerRowID"], CultureInfo.CurrentCulture);
                            serverShapeVirtual = detailPage.DropLinked(stencilMasterServer, 0.0, 0.0, ServerDR.ID, virtSvrShapeID, false);
                            if (!isOverflow)
                            {
                                UpdateServerVirtualizableProp(serverShapeVirtual);

                                strUCount = Document.GetShapePropertyResult(serverShapeVirtual, "Prop.UCount");
                                serverUHeight = 0;
                                if (!String.IsNullOrEmpty(strUCount))
                                {
                                    doubleValue = Convert.ToDouble(strUCount, CultureInfo.CurrentCulture);
                                    serverUHeight = Convert.ToInt16(doubleValue * 2, CultureInfo.CurrentCulture);
                                }

                                if (rackUUsed + serverUHeight > 102)//102 Is the maximum item space in the rack.
                                {
                                    isOverflow = true;
                                    //Display MessageBox to inform user why the connection of the servers stopped.
                                    MessageBox.Show(
                                        Global.GetResourceString("MessageRackServerLimitExceed"),
                                        Global.GetResourceString("MessageBoxCaption"),
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Information,
                                        MessageBoxDefaultButton.Button1);
                                }
                                else
                                {
                                    ConnectServerWithRack(serverShapeVirtual, virtualRackShape, rackUUsed);
                                }
                                rackUUsed += serverUHeight;

                                if (!isOverflow)
                                {
                                    serverMainShape = serverShapeVirtual;
                                }
                            }
                            if (isOverflow && (serverShapeVirtual != null))
                            {
                                serverShapeVirtual.Delete();
                            }
                        }
                        // Totals go out as current-culture text; absorbed ratings of 450 and 300
                        // give 750, shown later as 750W.
                        AddSavedShape(detailPage, virtualRackShape, serverMainShape, intPwrSum.ToString(CultureInfo.CurrentCulture), intUSum.ToString(CultureInfo.CurrentCulture));
                    }
                    else//No servers to consolidate
                    {
                        Document.UpdateShapeProperty(visioShape, (short)VisSectionIndices.visSectionUser, "RackVirtualizable", "0");
                    }
                }

                // Runs for both the plain view and the virtualize path, after every shape is
                // placed.
                Document.DropPageLabel(detailPage);
                //Deselect the page
                if (detailPage != null && detailPage.Application != null && detailPage.Application.ActiveWindow != null)
                {
                    // Each link in the guard is checked so a missing window or application ends
                    // the method normally instead of throwing here.
                    detailPage.Application.ActiveWindow.DeselectAll();
                }
            }
            catch (RackException rackEx1)
            {
                // Same rewrapping as in VirtualizeRack, so the label becomes View Rack Details
                // over the original inner exception.
                throw new RackException("View Rack Details", rackEx1.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("View Rack Details", ex);
            }
        }

        ///<summary>
        /// Creates a summary of power loss and space saved. Drops the shape in current page.
        ///</summary>
        private static void AddSavedShape(Page visioPage, Shape rackShape, Shape serverShape, string powerSaved, string spaceSaved)
        {
            Shape powerDropShape = null;
            Shape spaceSavedShape = null;
            Shape savingsTitle = null;
            Master powerMaster = null;
            Master spaceMaster = null;
            Master savingsMaster = null;

            try
            {
                // Same stencil lookup as ViewRackDetails; a missing stencil shows the message and
                // draws none of the three annotations.
                Masters rackStencilMaster = Global.VisioApp.Documents[Global.RackServerStencil].Masters;

                powerMaster = rackStencilMaster.get_ItemU("Side brace");
                spaceMaster = rackStencilMaster.get_ItemU("45 Degree Double");
                savingsMaster = rackStencilMaster.get_ItemU("Balloon vertical");
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                MessageBox.Show(
                    string.Format(CultureInfo.CurrentCulture, Global.GetResourceString("MessageFileNotFound"), Global.RackServerStencil),
                    Global.GetResourceString("MessageBoxCaption"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
                return;
            }

            //Determind X and Y position of Power Drop
            double length = rackShape.get_CellsSRC((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormHeight).ResultIU;
            // All six values come from the transform cells in internal units; the rack supplies
            // the anchor for both annotations, and the server supplies the end of the space
            // marker.
            double width = rackShape.get_CellsSRC((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormWidth).ResultIU;
            double pinX = rackShape.get_CellsSRC((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinX).ResultIU;
            double pinY = rackShape.get_CellsSRC((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinY).ResultIU;
            double serverHeight = serverShape.get_CellsSRC((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormHeight).ResultIU;
            double serverPinY = serverShape.get_CellsSRC((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormPinY).ResultIU;

            // With the pin at the rack's centre these give its top-left corner: a rack 2 wide and
            // 8 tall pinned at (2.375, 5) yields (1.375, 9).
            double powerDropX = pinX - width / 2;
            double powerDropY = pinY + length / 2;

            //Add PowerDrop
            powerDropShape = visioPage.Drop(powerMaster, powerDropX, powerDropY);
            // Appends the total to the master's own text, so 750 adds " 750W"; the shape's width
            // is then set to the rack's height.
            powerDropShape.Text = powerDropShape.Text + " " + powerSaved + "W";
            powerDropShape.get_CellsSRC((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXFormOut, (short)VisCellIndices.visXFormWidth).FormulaU = length.ToString(CultureInfo.CurrentCulture);
            //-------------------------

            //Determind X and Y position of Space Saved
            double spaceSavedX = pinX;
            // One full rack height above the pin, used as the marker's begin Y.
            double spaceSavedY = pinY + length;//begining from top of rack
            // Server pin Y plus the server's full height, used as the marker's end Y.
            double spaceSavedHeight = serverPinY + serverHeight;

            //Add SpaceSaved
            spaceSavedShape = visioPage.Drop(spaceMaster, spaceSavedX, 0.0);
            // The marker is dropped at Y 0, and then its begin and end Y cells are written
            // directly, so the drop fixes only its X.
            spaceSavedShape.Text = spaceSavedShape.Text + " " + spaceSaved + "U";
            spaceSavedShape.get_CellsSRC((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXForm1D, (short)VisCellIndices.vis1DBeginY).ResultIU = spaceSavedY;
            spaceSavedShape.get_CellsSRC((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXForm1D, (short)VisCellIndices.vis1DEndY).ResultIU = spaceSavedHeight;
            //------------------------

            //Add SavingsTitle.
            savingsTitle = visioPage.Drop(savingsMaster, 7.4167, 9.2292);

            // The balloon sits at a fixed page position and repeats both totals as shape data,
            // with the same W and U suffixes.
            Document.UpdateShapeProperty(savingsTitle, (short)VisSectionIndices.visSectionProp, "PowerDrop", powerSaved + "W");
            Document.UpdateShapeProperty(savingsTitle, (short)VisSectionIndices.visSectionProp, "SpaceSaved", spaceSaved + "U");
            //--------------------
        }


        ///<summary>
        /// Adds labels to the virtualization shapes.
        ///</summary>
        private static void AddLabel(Page currPage, string labelName, string labelValue, double labelX1, double labelY1, double labelX2, double labelY2)
        {
            Shape rectTop = null;
            try
            {
                // Reuses a shape already named labelName; the lookup throws COMException when
                // there is none, and a rectangle is drawn over the given corners instead.
                rectTop = currPage.Shapes[labelName];
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                rectTop = currPage.DrawRectangle(labelX1, labelY1, labelX2, labelY2);
            }
            //Add Top Label
            rectTop.Text = labelValue;
            rectTop.TextStyle = "Normal";
            rectTop.LineStyle = "Text Only";
            rectTop.FillStyle = "Text Only";
            // The name is set last so a later call on the same page finds this shape rather than
            // drawing another.
            rectTop.NameU = labelName;
        }

        ///<summary>
        /// Updates the server virtualizablility.
        ///</summary>
        private static void UpdateServerVirtualizableProp(Shape serverShape)
        {
            try
            {
                // Codes written to User.ServerVirtualizable: 0 for no CPU data, 2 for CPU reported
                // as N/A, 1 for CPU at or below Global.CpuUsageThreshold and not flagged virtual,
                // 3 otherwise.
                string strCPUUsage = Document.GetShapeProperty(serverShape, "Prop.CPUUsage").Trim('%');//the default value is empty.
                string strVirtual = Document.GetShapeProperty(serverShape, "Prop._VisDM_Virtual_Server").Trim(' ');

                if (String.IsNullOrEmpty(strCPUUsage))//Check if CPU Usage Data available or not
                {
                    Document.UpdateShapeProperty(serverShape, (short)VisSectionIndices.visSectionUser, "ServerVirtualizable", "0");
                    return;
                }
                if (string.Compare(strCPUUsage, Global.NA) == 0) ///Check if CPU Usage value is "N/A" or not
                {
                    Document.UpdateShapeProperty(serverShape, (short)VisSectionIndices.visSectionUser, "ServerVirtualizable", "2");
                    return;
                }
                //Check if Server capable for virtualization or not
                Int32 CPUUsage = Convert.ToInt32(strCPUUsage, CultureInfo.CurrentCulture);
                // The virtual flag test ignores case, so True and TRUE both count; with a
                // threshold of 20, a non-virtual server at 15% gets 1 and at 25% gets 3.
                if (CPUUsage <= Global.CpuUsageThreshold && string.Compare(strVirtual, "TRUE", true, CultureInfo.CurrentCulture) != 0)
                    Document.UpdateShapeProperty(serverShape, (short)VisSectionIndices.visSectionUser, "ServerVirtualizable", "1");
                else///non-virtualizable server
                    Document.UpdateShapeProperty(serverShape, (short)VisSectionIndices.visSectionUser, "ServerVirtualizable", "3");
            }
            catch (RackException rackEx)
            {
                throw new RackException("Update ServerVirtualizable Prop", rackEx.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Update ServerVirtualizable Prop", ex);
            }
        }

        ///<summary>
        /// Funtion will connect server to Rack.
        ///</summary>
        private static bool ConnectServerWithRack(Shape serverShape, Shape rackShape, Int16 begin)
        {
            try
            {
                //Glue the begin point of the Server to the connection point of the rack at the given position.
                Cell serverConnectLeft = serverShape.get_CellsSRC((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXForm1D, (short)VisCellIndices.vis1DBeginX);
                // The server is a 1-D shape: its begin X is glued to connection-point row begin
                // and its end X to row begin+1, so offset 4 uses rows 4 and 5.
                serverConnectLeft.GlueTo(rackShape.get_CellsSRC((short)VisSectionIndices.visSectionConnectionPts, begin, (short)VisCellIndices.visX));

                //Glue the end point of the Server to the next connection point of the rack.
                Cell serverConnectRight = serverShape.get_CellsSRC((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowXForm1D, (short)VisCellIndices.vis1DEndX);
                serverConnectRight.GlueTo(rackShape.get_CellsSRC((short)VisSectionIndices.visSectionConnectionPts, Convert.ToInt16(begin + 1), (short)VisCellIndices.visX));
            }
            catch (RackException rackEx)
            {
                throw new RackException("Update ServerVirtualizable Prop", rackEx.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Update ServerVirtualizable Prop", ex);
            }
            // Returns false on this path, and the shown callers ignore the result.
            return false;
        }


        ///<summary>
        /// Create table for server to virtualize.
        ///</summary>
        private void CreateServerTable(ArrayList dataArr)
        {
            try
            {
                // The schema is built on first use only; later calls just add rows, so this column
                // order must match the order in which ViewRackDetails fills the ArrayList.
                if (serverTable == null)
                {
                    serverTable = new DataTable("ServerTable");
                    // The locale governs how Select compares and sorts string columns such as
                    // IsVirtual.
                    serverTable.Locale = CultureInfo.CurrentCulture;

                    serverTable.Columns.Add("ServerRowID", typeof(System.Object));
                    serverTable.Columns.Add("ServerRowName", typeof(System.String));
                    serverTable.Columns.Add("PowerRating", typeof(System.Int32));
                    serverTable.Columns.Add("RackSpaceUsed", typeof(System.Int32));
                    serverTable.Columns.Add("CpuUsage", typeof(System.Int32));
                    serverTable.Columns.Add("MemUsage", typeof(System.Int32));
                    serverTable.Columns.Add("IsVirtual", typeof(System.String));
                    serverTable.Columns.Add("NetUsage", typeof(System.String));
                }
                // Rows.Add assigns values by position; with fewer values than columns, the
                // trailing columns keep their default empty value.
                serverTable.Rows.Add(dataArr.ToArray());
            }
            catch (RackException rackEx)
            {
                throw new RackException("Create Server Table", rackEx.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Create Server Table", ex);
            }
        }

    }
}
