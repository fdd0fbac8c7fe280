/*
 * Tests ExcelServiceManager's static workbook reading against Data/Inventory.xlsx beside the test
 * assembly. GetColumnNamesFromExcel and GetDataFromExcel take only a query and no path, so each
 * test calls GetExcelSheetNames on the workbook first. The last test shows that a missing workbook
 * is reported in a message box, which DialogHelper closes and captures.
 */
using System;
using System.Data;
using System.IO;
using ExcelManager;
using Xunit;

namespace RackServer.Tests
{
    public class ExcelManagerTests
    {
        // Inventory.xlsx: sheets Sites (Site, Units), Racks (Rack, Watts, Height, Site) and
        // Servers (Host, Power, Units, Rack, Site), numbers stored as numbers.
        private static readonly string Workbook = Path.Combine(
            Path.GetDirectoryName(new Uri(typeof(ExcelManagerTests).Assembly.CodeBase).LocalPath), "Data", "Inventory.xlsx");

        [Fact]
        public void GetExcelSheetNamesListsTheSheetsEndingInDollar()
        {
            Assert.Equal(new[] { "Sites$", "Racks$", "Servers$" }, ExcelServiceManager.GetExcelSheetNames(Workbook));
        }

        [Fact]
        public void GetColumnNamesFromExcelGivesTheHeadersInOrder()
        {
            // Called only so that the query below runs against this workbook.
            ExcelServiceManager.GetExcelSheetNames(Workbook);

            Assert.Equal(new[] { "Rack", "Watts", "Height", "Site" }, ExcelServiceManager.GetColumnNamesFromExcel("SELECT * FROM [Racks$]"));
        }

        [Fact]
        public void GetDataFromExcelRunsTheRenamingSelectOfTheColumnsPage()
        {
            ExcelServiceManager.GetExcelSheetNames(Workbook);

            // The shape of the server query FrmSelectColumns writes.
            DataTable servers = ExcelServiceManager.GetDataFromExcel("SELECT [Host] as [Network Name], [Power] as [Power Rating], "
                + "'' as [IP Address],  '' as [CPU Usage] FROM [Servers$]");

            Assert.Equal(new[] { "Network Name", "Power Rating", "IP Address", "CPU Usage" },
                System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<DataColumn>(servers.Columns), c => c.ColumnName));
            Assert.Equal(3, servers.Rows.Count);
            // Row 1 is the second data row: the power value comes back as the text "800" even
            // though the workbook stores a number, and the two literal '' columns come back as
            // empty strings.
            Assert.Equal(new object[] { "db01", "800", "", "" }, servers.Rows[1].ItemArray);
        }

        [Fact]
        public void GetExcelSheetNamesReportsAMissingWorkbookInAMessageBox()
        {
            string missing = Path.Combine(Path.GetTempPath(), "NoSuchInventory.xlsx");
            // Starts as an empty array so that Assert.Null proves the call itself returned null.
            string[] names = new string[0];

            // Without DialogHelper.Run the message box would block the test thread.
            var texts = DialogHelper.Run(() => names = ExcelServiceManager.GetExcelSheetNames(missing));

            Assert.Null(names);
            Assert.Single(texts);
            Assert.Contains(missing, texts[0]);
        }
    }
}
