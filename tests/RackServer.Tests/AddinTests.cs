/*
 * Drives the add-in through AddinHost much as Visio would. Each test builds a host, which connects
 * the add-in and makes a drawing from the template. It then acts through command bar items,
 * document methods or the import wizard, and checks pages, shapes, cells, recordsets and the
 * message box texts the host gathered in Messages. Each host is disposed by a using block, which
 * closes its drawings. The static Global settings and the template file on disk outlive a host, so
 * the tests that change them put them back in finally blocks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Office.Core;
using UtilityManager;
using Xunit;
using Visio = Microsoft.Office.Interop.Visio;

namespace RackServer.Tests
{
    /// <summary>
    /// The add-in as Visio drives it: a drawing from the template, Import Data through the wizard,
    /// save, open, and the guards while a diagram is drawn.
    /// </summary>
    public class AddinTests
    {
        /// <summary>
        /// Sheets in wizard order: the host's wizard step gives sheets[0], [1] and [2] to the colo,
        /// rack and server combos.
        /// </summary>
        private static readonly string[] InventorySheets = { "Sites$", "Racks$", "Servers$" };

        /// <summary>
        /// Each entry is "combo=column", split at '=' by the host's wizard step. One workbook
        /// column, such as Site, may feed several combos. A combo name that is not on the columns
        /// page makes Find's [0] throw, and the host's Tick handler puts that exception text in
        /// Messages.
        /// </summary>
        private static readonly string[] InventoryColumns =
        {
            "cmbColoName3=Site", "cmbColoMaxUnits=Units",
            "cmbRackName2=Rack", "cmbPowerRating2=Watts", "cmbMaxUnits=Height", "cmbColoName2=Site",
            "cmbNetworkName=Host", "cmbPowerRating1=Power", "cmbSpaceUsed=Units", "cmbRackName1=Rack", "cmbColoName1=Site",
        };

        /// <summary>
        /// Reads the cell's evaluated result as text, not its formula, so tests compare values such
        /// as "Colo" or "35".
        /// </summary>
        private static string Cell(Visio.Shape shape, string name)
        {
            return shape.get_CellsU(name).get_ResultStr(string.Empty);
        }

        private static void ImportInventory(AddinHost host, bool wait = true, string bar = null)
        {
            // The wizard's txtFile gets this full path. With wait false, Import returns once the
            // Import Data command has run, without pumping for racks.
            host.Import(Path.GetFullPath("Data/Inventory.xlsx"), InventorySheets, InventoryColumns, wait, bar);
        }

        [Fact]
        public void NewDrawingGetsMenuToolbarAndFlag()
        {
            using (AddinHost host = new AddinHost())
            {
                // Both bars are compared item by item in order, so adding, removing or moving an
                // item on either one breaks this test.
                CommandBars bars = (CommandBars)host.App.CommandBars;
                CommandBarPopup menu = bars["Menu Bar"].Controls.OfType<CommandBarPopup>().Single(c => c.Caption == "Rack Server");
                Assert.Equal(new[] { "Import Data", "Analyze", "Virtualize", "Status Window" },
                    menu.Controls.Cast<CommandBarControl>().Select(c => c.Caption));
                Assert.Equal(new[] { "Configure", "Import Data", "Analyze", "Virtualize" },
                    bars["Rack Server"].Controls.Cast<CommandBarControl>().Select(c => c.Caption));
                // Reads the formula rather than the result; the add-in sets this cell to TRUE on
                // the drawing made from its template.
                Assert.Equal("TRUE", host.Drawing.DocumentSheet.get_CellsU("User.IsServerVirtualization").FormulaU);
            }
        }

        [Fact]
        public void ImportDrawsAPagePerColoWithLinkedRacks()
        {
            using (AddinHost host = new AddinHost())
            {
                // The toolbar was built for the drawing made last; once that one is closed it acts on the one left.
                host.App.Documents.Add(Global.RackServerTemplate).Close();
                // Passing the bar name makes Command look only on the "Rack Server" toolbar, not
                // in the menu.
                ImportInventory(host, bar: "Rack Server");
                Assert.Empty(host.Messages);
                // The import fills the host's own, still empty drawing, which stays the active
                // document.
                Assert.Same(host.Drawing, host.App.ActiveDocument);
                // One page per colo, named after it.
                Assert.Equal(new[] { "London", "Paris" }, host.Drawing.Pages.Cast<Visio.Page>().Select(p => p.NameU));
                Visio.DataRecordset racks = host.Drawing.DataRecordsets.Cast<Visio.DataRecordset>().Single(r => r.Name == Global.RackDataRecordSetName);
                foreach (Visio.Page page in host.Drawing.Pages)
                {
                    Assert.Equal("Colo", Cell(page.PageSheet, "User.PageType"));
                    Assert.Contains(page.Shapes.Cast<Visio.Shape>(), s => s.Text == "Rack Server Layout");
                    Assert.Contains(page.Shapes.Cast<Visio.Shape>(), s => s.Text == "Legend");
                    // Each page holds as many shapes with legend text as Global.AddLegends has
                    // keys.
                    Assert.Equal(Global.AddLegends().Count, page.Shapes.Cast<Visio.Shape>().Count(s => Global.AddLegends().ContainsKey(s.Text)));
                }
                // Joins page, RackName, ColoName and the linked recordset row (fields joined with
                // "|"), so one string checks both the shape's properties and its data link. For
                // example, R1 on London is linked to the row R1|5000|42|London.
                var drawn = AddinHost.RackShapes(host.Drawing).Select(s => s.ContainingPage.NameU + ":" + Cell(s, "Prop.RackName")
                    + ":" + Cell(s, "Prop.ColoName") + ":" + string.Join("|", (object[])racks.GetRowData(s.GetLinkedDataRow(racks.ID))));
                // Listed in RackShapes order, page by page, then shape by shape within each page.
                Assert.Equal(new[] { "London:R1:London:R1|5000|42|London", "London:R2:London:R2|3000|42|London", "Paris:R3:Paris:R3|4000|24|Paris" },
                    drawn);
            }
        }

        [Fact]
        public void ColoPastHundredTwentyRacksInOwnLayoutGetsSecondPage()
        {
            using (AddinHost host = new AddinHost())
            {
                // Null sheets select rbManual, so the wizard skips the sheet and column pages and
                // goes through the add-in's own layout to Finish.
                host.Import(Path.GetFullPath("Data/BigColo.xlsx"), null, null);
                Assert.Empty(host.Messages);
                // The 125 racks of colo Big split into 120 on its page and the remaining 5 on a
                // second page named "Big-2".
                Assert.Equal(new[] { "Big:120", "Big-2:5" }, host.Drawing.Pages.Cast<Visio.Page>()
                    .Select(p => p.NameU + ":" + AddinHost.RackShapes(host.Drawing).Count(s => s.ContainingPage == p)));
                Visio.Page second = host.Drawing.Pages[2];
                // The first rack on the second page is B121, the one after the 120 that fill the
                // first page.
                Assert.Equal("B121", Cell(AddinHost.RackShapes(host.Drawing).First(s => s.ContainingPage == second), "Prop.RackName"));
                Assert.Equal("Colo", Cell(second.PageSheet, "User.PageType"));
                Assert.Contains(second.Shapes.Cast<Visio.Shape>(), s => s.Text == "Legend");
            }
        }

        [Fact]
        public void ImportIntoDrawingInUseOpensNewDrawingFromTemplate()
        {
            using (AddinHost host = new AddinHost())
            {
                // The second import targets a drawing that already holds racks, so the add-in puts
                // it in a new drawing.
                ImportInventory(host);
                ImportInventory(host);
                Visio.Document other = host.App.ActiveDocument;
                Assert.Empty(host.Messages);
                Assert.NotSame(host.Drawing, other);
                // Template holds only the file name of the template the new drawing came from.
                Assert.Equal("RackServer.vtx", other.Template);
                Assert.Equal("TRUE", other.DocumentSheet.get_CellsU("User.IsServerVirtualization").FormulaU);
                Assert.Equal(new[] { "London", "Paris" }, other.Pages.Cast<Visio.Page>().Select(p => p.NameU));
                Assert.Equal(3, AddinHost.RackShapes(other).Count());
                // The first drawing keeps its own three racks; the second import does not touch
                // it.
                Assert.Equal(3, AddinHost.RackShapes(host.Drawing).Count());

                // A template the host can't read is reported, and the add-in goes on.
                string template = File.ReadAllText(Global.RackServerTemplate);
                // An empty template file makes adding a drawing from it fail. The add-in reports
                // this in a message box, which the host closes and records.
                File.WriteAllText(Global.RackServerTemplate, string.Empty);
                try
                {
                    // Wait is false because nothing gets drawn. The test pumps until the one
                    // message box has been handled, then 500 ms more so that any late second box
                    // would show up.
                    ImportInventory(host, false);
                    Assert.True(AddinHost.Pump(() => host.Messages.Count == 1));
                    AddinHost.Pump(() => false, 500);
                }
                finally
                {
                    // Restores the template even when an assertion fails, because every later host
                    // makes its drawing from this file.
                    File.WriteAllText(Global.RackServerTemplate, template);
                }
                Assert.StartsWith(Global.GetResourceString("Exception_UsrMsg"), host.Messages[0]);
                // The failed import left no third drawing behind.
                Assert.Equal(2, host.App.Documents.Cast<Visio.Document>().Count(d => d.Type == Visio.VisDocumentTypes.visTypeDrawing));
            }
        }

        [Fact]
        public void SaveStoresSettingsAndOpeningReadsThemBack()
        {
            string file = Path.Combine(Path.GetTempPath(), "AddinTests.vdx");
            try
            {
                using (AddinHost host = new AddinHost())
                {
                    // Global settings are static, so they are set before the save, which writes
                    // them into document cells.
                    Global.CpuUsageThreshold = 35;
                    Global.ServerName = "opsmgr01";
                    host.Drawing.SaveAs(file);
                    Assert.Equal("35", Cell(host.Drawing.DocumentSheet, "User.CpuUsageThreshold"));
                    Assert.Equal("TRUE", host.Drawing.DocumentSheet.get_CellsU("User.IsServerVirtualization").FormulaU);
                    // Saved stays true, so writing the settings does not leave the drawing marked
                    // as changed after SaveAs.
                    Assert.True(host.Drawing.Saved);
                    // A Visio without the add-in sees what the file holds.
                    Assert.Equal("FALSE", new Visio.Application().Documents.OpenEx(file, 0).DocumentSheet.get_CellsU("User.IsServerVirtualization").FormulaU);

                    host.Drawing.Close();
                    Global.CpuUsageThreshold = 20;
                    // Closing the drawing and resetting the statics ensures that the values
                    // checked below come back from the opened file.
                    Global.ServerName = string.Empty;
                    Visio.Document opened = host.App.Documents.OpenEx(file, 0);
                    Assert.Equal(35, Global.CpuUsageThreshold);
                    Assert.Equal("opsmgr01", Global.ServerName);
                    Assert.Equal("TRUE", opened.DocumentSheet.get_CellsU("User.IsServerVirtualization").FormulaU);
                    Assert.Empty(host.Messages);
                }
            }
            finally
            {
                // Puts back the values other tests start from: a threshold of 20 and no server
                // name.
                Global.CpuUsageThreshold = 20;
                Global.ServerName = string.Empty;
                File.Delete(file);
            }
        }

        /// <summary>
        /// Imports the big colo and returns as soon as the worker has added its first recordset: it sets its flag before
        /// that, and reads two more recordsets and draws 125 racks after it (some 30 ms), while this thread does not pump.
        /// </summary>
        private static void StartBigImport(AddinHost host)
        {
            // Wait is false, so control comes back once the wizard has closed, while the worker is
            // still drawing.
            host.Import(Path.GetFullPath("Data/BigColo.xlsx"), null, null, false);
            Stopwatch watch = Stopwatch.StartNew();
            while (host.Drawing.DataRecordsets.Count == 0)
                Assert.True(watch.ElapsedMilliseconds < 10000, string.Join("; ", host.Messages));
        }

        [Fact]
        public void PageDeleteDuringDiagramGenerationIsRefused()
        {
            using (AddinHost host = new AddinHost())
            {
                StartBigImport(host);
                Visio.Page first = host.Drawing.Pages[1];
                // Delete returns only after the refusal box is closed. The host's timer closes it
                // from within the box's own message loop, so Messages is already filled here.
                first.Delete(0);
                Assert.Equal(new[] { Global.GetResourceString("DocumentPageDeleteDiagram") }, host.Messages);
                // The refused page is still the first page.
                Assert.Same(first, host.Drawing.Pages[1]);

                // Once all 125 racks are drawn and 300 ms more have passed, the guard is lifted:
                // Big-2 is deleted and no new message appears.
                Assert.True(AddinHost.Pump(() => AddinHost.RackShapes(host.Drawing).Count() == 125));
                AddinHost.Pump(() => false, 300);
                host.Drawing.Pages["Big-2"].Delete(0);
                Assert.Equal(1, host.Drawing.Pages.Count);
                Assert.Single(host.Messages);
            }
        }

        [Fact]
        public void CloseDuringDiagramGenerationAsksAndNoKeepsDrawing()
        {
            using (AddinHost host = new AddinHost())
            {
                // The close prompt gets "No", so the drawing stays open and the worker finishes
                // drawing it.
                host.Answer = "No";
                StartBigImport(host);
                host.Drawing.Close();
                Assert.Equal(new[] { Global.GetResourceString("DocumentDiaGenCloseText") }, host.Messages);
                Assert.Contains(host.Drawing, host.App.Documents.Cast<Visio.Document>());
                Assert.True(AddinHost.Pump(() => AddinHost.RackShapes(host.Drawing).Count() == 125));
            }
        }

        [Fact]
        public void StatusWindowItemShowsAndHidesTheWindowAndFollowsItsState()
        {
            using (AddinHost host = new AddinHost())
            {
                CommandBarButton item = (CommandBarButton)host.Command("Status Window");
                // Single requires exactly one add-in anchor window in the active window.
                Func<Visio.Window> pane = () => host.App.ActiveWindow.Windows.Cast<Visio.Window>().Single(w => w.Type == (short)Visio.VisWinTypes.visAnchorBarAddon);
                Assert.False(pane().Visible);
                item.Execute();
                Assert.True(pane().Visible);
                Assert.Equal(MsoButtonState.msoButtonDown, item.State);
                item.Execute();
                Assert.False(pane().Visible);
                Assert.Equal(MsoButtonState.msoButtonUp, item.State);

                // The user closes the shown window: the item is unchecked, and the next click shows a new one.
                item.Execute();
                // The window is closed directly rather than through the item. The item's state
                // must still follow, to msoButtonUp.
                pane().Close();
                Assert.Equal(MsoButtonState.msoButtonUp, item.State);
                // After such a close, the next click shows a new window and sets the item down
                // again.
                item.Execute();
                Assert.True(pane().Visible);
                Assert.Equal(MsoButtonState.msoButtonDown, item.State);
            }
        }
    }
}
