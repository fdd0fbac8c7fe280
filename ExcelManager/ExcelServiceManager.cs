/*
 * Reads spreadsheet workbooks through the ACE OLE DB provider, and writes three data grids to a
 * new Excel workbook through Office automation. GetExcelSheetNames builds the connection string
 * and stores it in Global.ExcelConnString. GetColumnNamesFromExcel and GetDataFromExcel read that
 * stored string, so sheet names must be read first for a given file. ExportToExcel checks the
 * registry for Excel, asks for a target file, fills one sheet per grid and saves, then releases
 * the automation objects it holds in its finally block. All members are static, so the connection,
 * adapter and automation fields are shared by every caller.
 */
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using System;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using UtilityManager;

namespace ExcelManager
{
    public class ExcelServiceManager
    {
        /// <summary>
        /// Used only by GetExcelSheetNames, which creates it on each call and closes and disposes
        /// it in its finally block.
        /// </summary>
        static OleDbConnection excelConnection;
        /// <summary>
        /// Shared by both query methods; each call replaces it with a new adapter and disposes it
        /// before returning.
        /// </summary>
        static OleDbDataAdapter excelAdapter;
        /// <summary>
        /// The automation fields below are set only while ExportToExcel runs, and are reset to null
        /// in its finally block.
        /// </summary>
        private static Microsoft.Office.Interop.Excel.Application ExcelApp;
        private static Workbook WorkBook;
        private static Sheets WorkSheets;
        private static Worksheet WorkSheetColo;
        private static Worksheet WorkSheetRack;
        private static Worksheet WorkSheetServer;
        /// <summary>
        /// A new dialog is created on each export, so no file name or filter choice carries over
        /// from the last one.
        /// </summary>
        private static SaveFileDialog saveFileDialog;

        public static bool ExcelInstalled()
        {
            string keyOffice2007path = @"SOFTWARE\Microsoft\Office\12.0\Excel";
            string keyOffice2003path = @"SOFTWARE\Microsoft\Office\11.0\Excel";
            // Excel 2010 and later (14.0 and up) are found by the Excel.Application class, which
            // every version registers. Any one of the three keys being present counts as installed.
            string keyExcelClasspath = @"SOFTWARE\Classes\Excel.Application";
            // OpenSubKey returns null, rather than throwing, when a key is missing, and the null
            // test below relies on that.
            RegistryKey rk1 = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, Environment.MachineName).OpenSubKey(keyOffice2003path);
            RegistryKey rk2 = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, Environment.MachineName).OpenSubKey(keyOffice2007path); 
            RegistryKey rk3 = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, Environment.MachineName).OpenSubKey(keyExcelClasspath);
            if (rk1 == null && rk2 == null && rk3 == null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Starts Excel on the given file and returns only after that Excel process has exited, so
        /// the calling thread is held until the user closes it.
        /// </summary>
        public static void OpenExcelFile(string fileName)
        {
            Process p = new Process();
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office\12.0\Excel\InstallRoot");
            // When the key is absent, as with other Excel versions, the shell finds EXCEL.EXE
            // through the path Excel registers for it.
            if (rk != null)
            {
                // The registry Path value is joined directly to the executable name with no
                // separator added.
                p.StartInfo.FileName = rk.GetValue("Path").ToString() + "EXCEL.EXE";
            }
            else
            {
                p.StartInfo.FileName = "EXCEL.EXE";
            }
            // The file name is wrapped in quotes so that a path containing spaces reaches Excel as
            // one argument.
            p.StartInfo.Arguments = "\"" + fileName + "\"";
            p.Start();
            // Polls HasExited until Excel closes, and nothing else runs on this thread meanwhile.
            while (p.HasExited == false)
            {
            }
        }
        public static string[] GetExcelSheetNames(string excelFile)
        {
            System.Data.DataTable tbls = null;
            try
            {

                // HDR=YES makes each sheet's first row the column names, and IMEX=1 reads columns
                // of mixed type as text. Mode=Read opens the connection read-only.
                string connString = @"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + excelFile + ";Mode=Read;Extended Properties=\"HDR=YES;IMEX=1;MaxScanRows=0;" + "Excel 12.0;\";Jet OLEDB:Engine Type=35;";
                // The string is stored before the connection opens, so the later query methods
                // point at this same file even if opening then fails.
                Global.ExcelConnString = connString;
                excelConnection = new OleDbConnection(connString);
                excelConnection.Open();
                // The Tables schema gives one row per sheet or named range, and no restrictions
                // are passed, so all of them are returned.
                tbls = excelConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                if (tbls == null)
                {
                    return null;
                }
                // The array is sized from the row count, so a workbook whose schema has no rows
                // yields an empty array rather than null.
                string[] sheetNames = new string[tbls.Rows.Count];
                int j = 0;
                foreach(System.Data.DataRow row in tbls.Rows)
                {
                    sheetNames[j] = row["TABLE_NAME"].ToString();
                    j++;
                }
                return sheetNames;
            }
            catch (OleDbException ex)
            {
                // Provider errors are shown to the user and turned into a null result, so callers
                // must test for null as well as for an empty array.
                MessageBox.Show(ex.Message + Global.GetResourceString("OleDBException_Text"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                return null;
            }
            #region Exception Handling
            catch (RackException rex)
            {
                // A RackException is rebuilt from only its inner exception, so its own message is
                // replaced by this step name.
                throw new RackException("Get Excel Sheets Name", rex.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Get Excel Sheets Name", ex);
            }
            #endregion
            finally
            {
                // The finally block runs on every path, including the null returns, so the
                // workbook file is not left open between calls.
                if (excelConnection != null)
                {
                    excelConnection.Close();
                    excelConnection.Dispose();
                }
                if (tbls != null)
                {
                    tbls.Dispose();
                }
            }
        }
        public static string[] GetColumnNamesFromExcel(string sqlSelect)
        {
       
            try
            {
                System.Data.DataTable dt = new System.Data.DataTable();
                // An invariant locale keeps string comparison in the table independent of the
                // user's regional settings.
                dt.Locale = CultureInfo.InvariantCulture;
                    // The connection string is the one set by GetExcelSheetNames. sqlSelect must
                    // name a sheet or range from that same workbook.
                    excelAdapter = new OleDbDataAdapter(sqlSelect, Global.ExcelConnString);
                    // Fill opens and closes the connection itself and reads all selected rows.
                    // With HDR=YES the names come from the sheet's first row, so a header row
                    // holding Name and Rack yields {"Name", "Rack"}.
                    excelAdapter.Fill(dt);
                    // create an array with column count
                    string[] columns = new string[dt.Columns.Count];
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        columns[i] = dt.Columns[i].ColumnName;
                    }
                    return columns;
            }
            #region Exception Handling
            catch (RackException rex)
            {
                throw new RackException("Get Excel Columns Name", rex.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Get Excel Columns Name", ex);
            }
            #endregion
            finally
            {
                // Disposing the adapter does not affect the returned array, which holds plain
                // strings.
                if (excelAdapter != null)
                {
                    excelAdapter.Dispose();
                }
            }
        }
        /// <summary>
        /// Writes the Colo, Rack and Server grids to three sheets of a new workbook, one grid per
        /// sheet in that order. Nothing happens unless all three grids are given.
        /// </summary>
        public static void ExportToExcel(
            DataGridView dataGridViewColo,
            DataGridView dataGridViewRack,
            DataGridView dataGridViewServer)
        {
            DataGridViewRowCollection RowColo = null;
            DataGridViewRowCollection RowRack = null;
            DataGridViewRowCollection RowServer = null;
            if (dataGridViewColo != null && dataGridViewRack != null && dataGridViewServer != null)
            {
                RowColo = dataGridViewColo.Rows;
                RowRack = dataGridViewRack.Rows;
                RowServer = dataGridViewServer.Rows;
                try
                {
                    saveFileDialog = new SaveFileDialog();
                    if (ExcelInstalled() == false)
                    {
                        MessageBox.Show(Global.GetResourceString("Excel_Install"), Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                        return;
                    }

                    DateTime date = DateTime.Now;
                    CultureInfo provider = new CultureInfo("ur-PK");
                    // Colons and slashes in the formatted time cannot appear in Windows file
                    // names, so both become dashes; for example, 10:15:30 becomes 10-15-30.
                    string timeStamp = Convert.ToString(date, provider).Replace(':', '-').Replace('/', '-');
                    saveFileDialog.FileName = Global.GetResourceString("VirtualRack_ReportName") + timeStamp;
                    saveFileDialog.Title = Global.GetResourceString("ExcelReport_FileDialog_Title");
                    saveFileDialog.InitialDirectory = Global.AppPath(); 
                    saveFileDialog.Filter = Global.GetResourceString("Excel_FileDialog_Filter");
                    DialogResult result = saveFileDialog.ShowDialog();
                    // On cancel, or when Excel is not found above, no automation object exists
                    // yet, so the finally block finds ExcelApp null and has nothing to release.
                    if (result != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }

                    ExcelApp = new Microsoft.Office.Interop.Excel.Application();
                    // Sheets are taken by 1-based index below, so sheets are added after the last
                    // one until the new default workbook holds three.
                    WorkBook = ExcelApp.Workbooks.Add(Type.Missing);
                    WorkSheets = WorkBook.Sheets;
                    while (WorkSheets.Count < 3)
                    {
                        WorkSheets.Add(Type.Missing, WorkSheets[WorkSheets.Count], Type.Missing, Type.Missing);
                    }
                    // Sheets 1, 2 and 3 become Colo, Rack and Server, and this order decides which
                    // grid fills which tab.
                    WorkSheetColo = WorkSheets[1] as Worksheet;
                    WorkSheetColo.Name = @"Colo Details";
                    WorkSheetRack = WorkSheets[2] as Worksheet;
                    WorkSheetRack.Name = @"Rack Details";
                    WorkSheetServer = WorkSheets[3] as Worksheet;
                    WorkSheetServer.Name = @"Server Details";
                    //**********************************************
                    //writing header columns for datagridoview columns
                    int colIndex = 1;
                    // Row 1 holds the header text. Excel cells are 1-based, so the grid's first
                    // column goes to column A.
                    foreach (DataGridViewColumn dc in dataGridViewColo.Columns)
                    {
                        WorkSheetColo.Cells[1, colIndex] = dc.HeaderText;
                        colIndex++;
                    }
                    colIndex = 1;
                    foreach (DataGridViewColumn dc in dataGridViewRack.Columns)
                    {
                        WorkSheetRack.Cells[1, colIndex] = dc.HeaderText;
                        colIndex++;
                    }
                    colIndex = 1;
                    foreach (DataGridViewColumn dc in dataGridViewServer.Columns)
                    {
                        WorkSheetServer.Cells[1, colIndex] = dc.HeaderText;
                        colIndex++;
                    }

                    //set column width of report
                    WorkSheetColo.get_Range("A1:B1", Type.Missing).Font.Bold = true;
                    // Width and centering cover only columns A and B here, and A to D and A to E
                    // for the next two sheets, whatever the grid's column count.
                    WorkSheetColo.get_Range("A1", "B1").ColumnWidth = 15;
                    WorkSheetColo.get_Range("A1", "B1").HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    if (RowColo != null)
                    {
                        // Whole rows 1 through Count+1 cover the header and every data row. With 3
                        // grid rows, wrapping covers 1:4 and left alignment covers the data rows
                        // 2:4.
                        WorkSheetColo.get_Range("1:" + (RowColo.Count + 1), Type.Missing).WrapText = true;
                        WorkSheetColo.get_Range("2:" + (RowColo.Count + 1), Type.Missing).HorizontalAlignment = XlHAlign.xlHAlignLeft;
                    }
                    WorkSheetRack.get_Range("A1:D1", Type.Missing).Font.Bold = true;
                    WorkSheetRack.get_Range("A1", "D1").ColumnWidth = 15;
                    WorkSheetRack.get_Range("A1", "D1").HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    if (RowRack != null)
                    {
                        WorkSheetRack.get_Range("1:" + (RowRack.Count + 1), Type.Missing).WrapText = true;
                        WorkSheetRack.get_Range("2:" + (RowRack.Count + 1), Type.Missing).HorizontalAlignment = XlHAlign.xlHAlignLeft;
                    }
                    WorkSheetServer.get_Range("A1:E1", Type.Missing).Font.Bold = true;
                    WorkSheetServer.get_Range("A1", "E1").ColumnWidth = 15;
                    WorkSheetServer.get_Range("A1", "E1").HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    if (RowServer != null)
                    {
                        WorkSheetServer.get_Range("1:" + (RowServer.Count + 1), Type.Missing).WrapText = true;
                        WorkSheetServer.get_Range("2:" + (RowServer.Count + 1), Type.Missing).HorizontalAlignment = XlHAlign.xlHAlignLeft;
                    }
                    //**********************************************
                    //writing rows from datagridview to excel file
                    if (RowColo != null)
                    {
                        for (int i = 0; i < RowColo.Count; i++)
                        {
                            DataGridViewRow dataGridViewRow = RowColo[i];
                            for (int j = 0; j < dataGridViewColo.Columns.Count; j++)
                            {
                                // Grid row i lands on sheet row i+2 below the header, in column
                                // j+1, so grid cell (0, 0) goes to A2. A null cell value becomes
                                // an empty string through Convert.ToString.
                                WorkSheetColo.Cells[(i + 2), (j + 1)] = Convert.ToString(dataGridViewRow.Cells[j].Value, CultureInfo.InvariantCulture);
                            }
                        }
                    }
                    if (RowRack != null)
                    {
                        for (int i = 0; i < RowRack.Count; i++)
                        {
                            DataGridViewRow dataGridViewRow = RowRack[i];
                            for (int j = 0; j < dataGridViewRack.Columns.Count; j++)
                            {
                                // Same layout as the Colo sheet: each grid row goes one row lower
                                // on the sheet, after the header.
                                WorkSheetRack.Cells[(i + 2), (j + 1)] = Convert.ToString(dataGridViewRow.Cells[j].Value, CultureInfo.InvariantCulture);
                            }
                        }
                    }
                    if (RowServer != null)
                    {
                        for (int i = 0; i < RowServer.Count; i++)
                        {
                            DataGridViewRow dataGridViewRow = RowServer[i];
                            for (int j = 0; j < dataGridViewServer.Columns.Count; j++)
                            {
                                // Same layout again, with the Server grid's own column count
                                // bounding j.
                                WorkSheetServer.Cells[(i + 2), (j + 1)] = Convert.ToString(dataGridViewRow.Cells[j].Value, CultureInfo.InvariantCulture);
                            }
                        }
                    }
                    // FilterIndex is 1-based and follows the order of the dialog filter. Index 1
                    // saves an Open XML workbook and index 2 saves CSV.
                    switch (saveFileDialog.FilterIndex)
                    {
                        case 1:
                            // Passes no password, makes no backup and no read-only recommendation,
                            // adds the file to the recent list, and uses Excel's local language
                            // settings.
                            WorkBook.SaveAs(saveFileDialog.FileName, XlFileFormat.xlOpenXMLWorkbook, Type.Missing, Type.Missing, false, false, XlSaveAsAccessMode.xlNoChange, Type.Missing, true, Type.Missing, Type.Missing, true);
                            break;
                        case 2:
                            WorkBook.SaveAs(saveFileDialog.FileName, XlFileFormat.xlCSV, Type.Missing, Type.Missing, false, false, XlSaveAsAccessMode.xlNoChange, Type.Missing, true, Type.Missing, Type.Missing, true);
                            break;
                        default:
                            break;
                    }

                    // The name shown is the one picked in the dialog, with the extension the
                    // dialog applied.
                    MessageBox.Show(Global.GetResourceString("ExcelSaveData_Text") + saveFileDialog.FileName + ".", Global.GetResourceString("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                }
                #region Exception Handling
                catch (ThreadAbortException)
                {
                }
                catch (RackException rex)
                {
                    // A RackException keeps its message and inner exception. Any other failure is
                    // wrapped with its own message and kept as the inner exception.
                    throw new RackException(rex.Message, rex.InnerException);
                }
                catch (Exception ex)
                {
                    throw new RackException(ex.Message, ex);
                }
                #endregion
                finally
                {
                    if (ExcelApp != null)
                    {
                        if (WorkBook != null)
                        {
                            // Closing with SaveChanges false gives no prompt; any saving has
                            // already happened through SaveAs.
                            WorkBook.Close(false, string.Empty, false);
                        }
                        ExcelApp.Workbooks.Close();
                        // Quit ends the automation server once its workbooks are closed. The COM
                        // releases that follow let the process actually go away.
                        ExcelApp.Quit();
                        // Each interop object held in a static field is released, and the forced
                        // collection then frees any remaining runtime wrappers so the spreadsheet
                        // process can exit.
                        // An export that failed early has not set every field.
                        if (WorkSheetColo != null) Marshal.ReleaseComObject(WorkSheetColo);
                        if (WorkSheetRack != null) Marshal.ReleaseComObject(WorkSheetRack);
                        if (WorkSheetServer != null) Marshal.ReleaseComObject(WorkSheetServer);
                        if (WorkSheets != null) Marshal.ReleaseComObject(WorkSheets);
                        if (WorkBook != null) Marshal.ReleaseComObject(WorkBook);
                        Marshal.ReleaseComObject(ExcelApp);
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        // These are reset so the next export does not find stale references.
                        WorkSheetColo = WorkSheetRack = WorkSheetServer = null;
                        WorkSheets = null;
                        WorkBook = null;
                        ExcelApp = null;
                    }
                }
            }
        }
        /// <summary>
        /// Returns every row selected by sqlSelect from the workbook whose connection string
        /// GetExcelSheetNames stored. The caller owns the returned table.
        /// </summary>
        public static System.Data.DataTable GetDataFromExcel(string sqlSelect)
        {
            try
            {
                System.Data.DataTable dt = new System.Data.DataTable();
                dt.Locale = CultureInfo.InvariantCulture;
                // The connection string is the one set by GetExcelSheetNames, as for
                // GetColumnNamesFromExcel.
                excelAdapter = new OleDbDataAdapter(sqlSelect, Global.ExcelConnString);
                // Fill loads all rows into memory, so the table stays usable after the adapter is
                // disposed below.
                excelAdapter.Fill(dt);
                return dt;
            }
            #region Exception Handling
            catch (RackException rex)
            {
                // As in the other query methods, the RackException's own message is replaced by
                // the step name, and only its inner exception is kept.
                throw new RackException("Get Excel Data", rex.InnerException);
            }
            catch (Exception ex)
            {
                throw new RackException("Get Excel Data", ex);
            }
            #endregion
            finally
            {
                // Runs after the table has been filled or an exception has been wrapped, so the
                // adapter is released on both paths.
                if (excelAdapter != null)
                {
                    excelAdapter.Dispose();
                }
            }
        }
    }
}
