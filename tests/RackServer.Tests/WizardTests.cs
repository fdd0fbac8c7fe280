/*
 * Walks the import wizard page by page: FrmImport, then either FrmSelectWorksheet and
 * FrmSelectColumns or, for the manual option, FrmDataSummary. It checks the Global queries built
 * at Finish by running them through ExcelServiceManager. The class also supplies DataFile, Find
 * and Click, which the other test classes use. Each test gets a fresh wizard shown without a modal
 * loop, and Dispose resets every Global field the wizard may have set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ExcelManager;
using RackServerManager;
using UtilityManager;
using Xunit;

namespace RackServer.Tests
{
    /// <summary>
    /// The import wizard as a user goes through it: BaseWizardForm shown without a modal loop, its pages'
    /// controls found by name, its buttons clicked.
    /// </summary>
    public class WizardTests : IDisposable
    {
        // Inventory.xlsx: Sites (Site, Units), Racks (Rack, Watts, Height, Site), Servers (Host, Power, Units, Rack, Site).
        private static readonly string[] InventoryColumns =
        {
            "cmbColoName3=Site", "cmbColoMaxUnits=Units",
            "cmbRackName2=Rack", "cmbPowerRating2=Watts", "cmbMaxUnits=Height", "cmbColoName2=Site",
            "cmbNetworkName=Host", "cmbPowerRating1=Power", "cmbSpaceUsed=Units", "cmbRackName1=Rack", "cmbColoName1=Site",
        };

        /// <summary>
        /// The column names every server query must return, in this order.
        /// </summary>
        private static readonly string[] ServerFields =
        {
            "Network Name", "Power Rating", "Rack Space Used", "Rack Name", "Colo Name", "IP Address", "Operating System",
            "Processor", "CPU Usage", "Total Physical Memory", "Available Physical Memory", "Virtual Server", "Network Usage",
        };

        /// <summary>
        /// xUnit creates a new instance for each test, so each test starts with a new wizard.
        /// </summary>
        private readonly BaseWizardForm wizard = new BaseWizardForm();

        public WizardTests()
        {
            wizard.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            wizard.Dispose();
            Global.ExcelSheetsName = Global.ExcelColoColumnNames = Global.ExcelRackColumnNames = Global.ExcelServerColumnNames = null;
            Global.SheetColoSelect = Global.SheetRackSelect = Global.SheetServerSelect = Global.ExcelConnString = null;
            Global.ColoSelectQuery = Global.RackSelectQuery = Global.ServerSelectQuery = null;
            Global.CmbColoIndex = Global.CmbRackIndex = Global.CmbServerIndex = -1;
            Global.IPOption = Global.InputDataOption.EXCELWIZARD;
            Global.RecordSetCreated = false;
        }

        internal static string DataFile(string name)
        {
            return Path.Combine(Path.GetDirectoryName(new Uri(typeof(WizardTests).Assembly.CodeBase).LocalPath), "Data", name);
        }

        internal static T Find<T>(Control form, string name) where T : Control
        {
            // Searches all nested controls; Single throws if the name matches none or several.
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>Clicks the button and returns the texts of the message boxes it showed.</summary>
        internal static List<string> Click(Control form, string button)
        {
            // The click and the DoEvents that follows both run inside Run, so message boxes raised
            // by the handlers are closed and their texts returned.
            return DialogHelper.Run(() =>
            {
                Find<Button>(form, button).PerformClick();
                Application.DoEvents();
            });
        }

        /// <summary>The name of the one page shown.</summary>
        private string ActivePage()
        {
            // Exactly one page must be visible.
            return wizard.Controls.OfType<AddIn.Windows.Forms.WizardPage>().Single(p => p.Visible).Name;
        }

        private static object[] Row(DataTable table, int index)
        {
            return table.Rows[index].ItemArray;
        }

        /// <summary>FrmImport with Inventory.xlsx → FrmSelectWorksheet with its three sheets → FrmSelectColumns.</summary>
        private void OpenColumnsPage()
        {
            Find<TextBox>(wizard, "txtFile").Text = DataFile("Inventory.xlsx");
            Assert.Empty(Click(wizard, "btnNext"));
            Assert.Equal("FrmSelectWorksheet", ActivePage());
            Find<ComboBox>(wizard, "cmbSelectColo").SelectedItem = "Sites$";
            Find<ComboBox>(wizard, "cmbSelectRack").SelectedItem = "Racks$";
            Find<ComboBox>(wizard, "cmbSelectServer").SelectedItem = "Servers$";
            Assert.Empty(Click(wizard, "btnNext"));
            Assert.Equal("FrmSelectColumns", ActivePage());
        }

        private void MapColumns(IEnumerable<string> mapping)
        {
            // Splits "cmbRackName2=Rack" into the combo name and the column to choose.
            foreach (string[] pair in mapping.Select(m => m.Split('=')))
            {
                ComboBox combo = Find<ComboBox>(wizard, pair[0]);
                combo.SelectedItem = pair[1];
                // This assert fails if the combo did not take the column name as its selection.
                Assert.Equal(pair[1], combo.SelectedItem);
            }
        }

        [Fact]
        public void MappedColumnsOfAnyWorkbookGiveQueriesReturningTheFieldNames()
        {
            OpenColumnsPage();
            Assert.Equal(Global.InputDataOption.EXCELWIZARD, Global.IPOption);
            MapColumns(InventoryColumns);

            Assert.Empty(Click(wizard, "btnFinish"));

            Assert.Equal(DialogResult.OK, wizard.DialogResult);
            Assert.True(wizard.IsDisposed);
            Assert.True(Global.RecordSetCreated);
            // The colo query renames the mapped worksheet columns to the add-in's field names.
            Assert.Equal("SELECT [Site] as [Colo Name], [Units] as [Max Units] FROM [Sites$]", Global.ColoSelectQuery);
            DataTable racks = ExcelServiceManager.GetDataFromExcel(Global.RackSelectQuery);
            Assert.Equal(new[] { "Rack Name", "Power Rating", "Max Units", "Colo Name" }, racks.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // Row 2 is the third rack; its numbers come back as text.
            Assert.Equal(new object[] { "R3", "4000", "24", "Paris" }, Row(racks, 2));
            DataTable servers = ExcelServiceManager.GetDataFromExcel(Global.ServerSelectQuery);
            Assert.Equal(ServerFields, servers.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // Server fields with no mapped column come back as empty strings.
            Assert.Equal(new object[] { "db01", "800", "4", "R1", "London", "", "", "", "", "", "", "", "" }, Row(servers, 1));
        }

        [Fact]
        public void MissingWorkbookOrUnmappedFieldKeepsTheWizardOnItsPageWithAWarning()
        {
            Find<TextBox>(wizard, "txtFile").Text = DataFile("NoSuchWorkbook.xlsx");
            // A missing file shows one warning and the wizard stays on FrmImport.
            Assert.Equal(new[] { Global.GetResourceString("FormImportNoFile_Text") }, Click(wizard, "btnNext"));
            Assert.Equal("FrmImport", ActivePage());

            OpenColumnsPage();
            MapColumns(InventoryColumns.Where(m => !m.StartsWith("cmbMaxUnits=")));
            // A combo left unmapped still shows the default placeholder entry.
            Assert.Equal(Global.GetResourceString("FormSelectDefaultCombo_Text"), Find<ComboBox>(wizard, "cmbMaxUnits").SelectedItem);

            // Finish is refused with a single message; the wizard stays open and no query or
            // record set is created.
            Assert.Equal(new[] { "Select a worksheet column for every field." }, Click(wizard, "btnFinish"));
            Assert.False(wizard.IsDisposed);
            Assert.Equal("FrmSelectColumns", ActivePage());
            Assert.False(Global.RecordSetCreated);
            Assert.Null(Global.RackSelectQuery);

            // Back shows the worksheets chosen before.
            Assert.Empty(Click(wizard, "btnBack"));
            Assert.Equal("FrmSelectWorksheet", ActivePage());
            // Back keeps the worksheets chosen before.
            Assert.Equal("Racks$", Find<ComboBox>(wizard, "cmbSelectRack").SelectedItem);
        }

        [Fact]
        public void SummaryOfAWorkbookInTheAddinLayoutShowsItsTablesAndFinishBuildsRunnableQueries()
        {
            // With the manual option, a workbook already in the add-in layout goes straight to the
            // summary page.
            Find<RadioButton>(wizard, "rbManual").Checked = true;
            Find<TextBox>(wizard, "txtFile").Text = DataFile("Layout.xlsx");
            Assert.Empty(Click(wizard, "btnNext"));
            Assert.Equal("FrmDataSummary", ActivePage());
            // Going Back and Next again must reach the summary with the same grid contents, as
            // checked below.
            Assert.Empty(Click(wizard, "btnBack"));
            Assert.Equal("FrmImport", ActivePage());
            Assert.Empty(Click(wizard, "btnNext"));

            Assert.Equal("FrmDataSummary", ActivePage());
            Assert.Equal(Global.InputDataOption.EXCELMANUAL, Global.IPOption);
            Assert.Equal(2, Find<DataGridView>(wizard, "dataGridViewColo").Rows.Count);
            Assert.Equal(2, Find<DataGridView>(wizard, "dataGridViewRack").Rows.Count);
            DataGridView serverGrid = Find<DataGridView>(wizard, "dataGridViewServer");
            Assert.True(serverGrid.ReadOnly);
            Assert.Equal(3, serverGrid.Rows.Count);
            // Grid cells are indexed by field name, so the summary columns carry the add-in's
            // field names.
            Assert.Equal("app01", serverGrid.Rows[2].Cells["Network Name"].Value);

            Assert.Empty(Click(wizard, "btnFinish"));

            // Finish on the summary page closes the wizard and builds queries that run against
            // Layout.xlsx.
            Assert.True(wizard.IsDisposed);
            Assert.True(Global.RecordSetCreated);
            DataTable colos = ExcelServiceManager.GetDataFromExcel(Global.ColoSelectQuery);
            Assert.Equal(new[] { "Colo Name", "Max Units" }, colos.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new object[] { "Paris", "24" }, Row(colos, 1));
            Assert.Equal(new object[] { "R1", "5000", "42", "London" }, Row(ExcelServiceManager.GetDataFromExcel(Global.RackSelectQuery), 0));
            DataTable servers = ExcelServiceManager.GetDataFromExcel(Global.ServerSelectQuery);
            Assert.Equal(ServerFields, servers.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new object[] { "web01", "400", "2", "R1", "London", "", "", "", "", "", "", "", "" }, Row(servers, 0));
        }
    }
}
