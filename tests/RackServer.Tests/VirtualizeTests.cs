/*
 * Drives Virtualize and View Rack Details through an AddinHost, using the helpers imported
 * statically from AnalysisTests (Lab, Action, Rack, Select, Click, WaitForAnalysis, Cell), and
 * checks the Visio pages that get drawn. Glued rebuilds each rack's server list from the page's
 * Connect records, and Shapes picks shapes by master name. AssertConsolidated holds the one
 * expected result that all three Virtualize routes must reproduce. Dispose puts back the threshold
 * and consolidation count that some tests change.
 */
using System;
using System.Linq;
using UtilityManager;
using Xunit;
using Visio = Microsoft.Office.Interop.Visio;
using static RackServer.Tests.AnalysisTests;

namespace RackServer.Tests
{
    /// <summary>
    /// Virtualize and View Rack Details as the example host drives them, on the racks of Analysis.xlsx
    /// (R1: localhost 500 W 1U, this machine 400 W 2U, LOCALHOST 300 W 1U, LocalHost 200 W 2U, localHost 100 W 1U).
    /// </summary>
    public class VirtualizeTests : IDisposable
    {
        public void Dispose()
        {
            Global.CpuUsageThreshold = 20;
            Global.MaxServerConsolidate = 4;
        }

        /// <summary>
        /// The servers glued to a rack, bottom up: server k's begin point on connection row 2k and its end on 2k + 1
        /// (U count 1); each as its name followed by the guests folded into it.
        /// </summary>
        private static string[] Glued(Visio.Page page, Visio.Shape rack)
        {
            // Each server glued to the rack gives two connects, one for BeginX and one for EndX.
            Visio.Connect[] connects = page.Connects.Cast<Visio.Connect>().Where(c => c.ToSheet == rack).ToArray();
            // The number of servers is half the connect count, and k walks them from the bottom.
            return Enumerable.Range(0, connects.Length / 2).Select(k =>
            {
                // For k = 0 the begin point is glued to Connections.X1 and the end point to
                // Connections.X2. Single throws if a row is missing or glued twice.
                Visio.Connect begin = connects.Single(c => c.ToCell.Name == "Connections.X" + (2 * k + 1));
                Assert.Equal("BeginX", begin.FromCell.Name);
                Assert.Same(begin.FromSheet, connects.Single(c => c.ToCell.Name == "Connections.X" + (2 * k + 2) && c.FromCell.Name == "EndX").FromSheet);
                // The server's name, followed by whichever of the three virtual-server properties
                // are set; Cell returns null for the unset ones, and those are dropped.
                return string.Join(",", new[] { "Prop.NetworkName", "Prop.VirtualServer1", "Prop.VirtualServer2", "Prop.VirtualServer3" }
                    .Select(p => Cell(begin.FromSheet, p)).Where(v => v != null));
            }).ToArray();
        }

        private static Visio.Shape[] Shapes(Visio.Page page, string master)
        {
            // Shapes with no master, such as plain text, are excluded.
            return page.Shapes.Cast<Visio.Shape>().Where(s => s.Master != null && s.Master.NameU == master).ToArray();
        }

        /// <summary>
        /// R1's servers from the bottom up, in the same order as the workbook.
        /// </summary>
        private static readonly string[] R1 = { "localhost", Environment.MachineName, "LOCALHOST", "LocalHost", "localHost" };

        /// <summary>Page LabR1 as Virtualize draws it with 3 servers per host: 5 candidates → 2 hosts, the guests from the end.</summary>
        private static void AssertConsolidated(AddinHost host)
        {
            Assert.Equal(new[] { "Lab", "LabR1" }, host.Drawing.Pages.Cast<Visio.Page>().Select(p => p.NameU));
            Visio.Page page = host.Drawing.Pages["LabR1"];
            Visio.Shape[] racks = Shapes(page, "Rack");
            // The original rack stays FALSE, and the rack that Virtualize adds is TRUE.
            Assert.Equal(new[] { "FALSE", "TRUE" }, racks.Select(r => Cell(r, "User.VirtualRack")));
            Assert.Equal(R1, Glued(page, racks[0]));
            // With 3 per host, localhost takes localHost and LocalHost, and this machine takes
            // LOCALHOST. The guests removed add up to 100 + 200 + 300 = 600 W and 1 + 2 + 1 = 4U,
            // which are the savings asserted below. The 7 servers are the 5 on the original rack
            // plus the 2 hosts.
            Assert.Equal(new[] { "localhost,localHost,LocalHost", Environment.MachineName + ",LOCALHOST" }, Glued(page, racks[1]));
            Assert.Equal(7, Shapes(page, "Server").Length);
            Assert.Equal("Power Saved 600W", Assert.Single(Shapes(page, "Side brace")).Text);
            Assert.Equal("Space Saved 4U", Assert.Single(Shapes(page, "45 Degree Double")).Text);
            Visio.Shape balloon = Assert.Single(Shapes(page, "Balloon vertical"));
            Assert.Equal("600W 4U", Cell(balloon, "Prop.PowerDrop") + " " + Cell(balloon, "Prop.SpaceSaved"));
        }

        [Fact]
        public void VirtualizeFoldsGuestsIntoHostsFromToolbarRackPageAndAction()
        {
            using (AddinHost host = Lab())
            {
                // Set before the analysis runs; the counts in AssertConsolidated are worked out
                // for three servers per host.
                Global.CpuUsageThreshold = 100;
                Global.MaxServerConsolidate = 3;
                Action(host, Rack(host, "R1"), "Analyze Rack");
                WaitForAnalysis(host);
                Select(host, "R1");
                Click(host, "Virtualize");
                AssertConsolidated(host);

                // From the Rack page: rebuilt from the rack drawn there, on the same page.
                host.App.ActiveWindow.Page = host.Drawing.Pages["LabR1"];
                Click(host, "Virtualize");
                AssertConsolidated(host);

                host.App.ActiveWindow.Page = host.Drawing.Pages["Lab"];
                // The third route is the rack's action on the Lab page.
                Action(host, Rack(host, "R1"), "Virtualize Rack");
                AssertConsolidated(host);
                Assert.Empty(host.Messages);
            }
        }

        [Fact]
        public void VirtualizeRefusesNothingSelectedNotAnalysedAndNotVirtualizable()
        {
            using (AddinHost host = Lab())
            {
                Click(host, "Virtualize");
                Select(host, "R1");
                Click(host, "Virtualize");
                Action(host, Rack(host, "R2"), "Analyze Rack");
                WaitForAnalysis(host);
                Action(host, Rack(host, "R2"), "Virtualize Rack");
                // Three refusals in order: nothing selected, R1 selected but not analysed, and R2
                // analysed but not virtualizable. A page count of 1 shows that none of them drew
                // anything.
                Assert.Equal(new[] { "MessageSelectRackVirtualize", "MessageRackNotAnalyzed", "MessageRackNonVirtualizable" }.Select(Global.GetResourceString), host.Messages);
                Assert.Equal(1, host.Drawing.Pages.Count);
            }
        }

        [Fact]
        public void ViewRackDetailsDrawsTheRackAsItIsAndReusesItsPage()
        {
            using (AddinHost host = Lab())
            {
                // Run twice to show that the second run reuses the LabR1 page instead of adding
                // another.
                for (int run = 0; run < 2; run++)
                {
                    Action(host, Rack(host, "R1"), "View Rack Details");
                    Assert.Equal(new[] { "Lab", "LabR1" }, host.Drawing.Pages.Cast<Visio.Page>().Select(p => p.NameU));
                    Visio.Page page = host.Drawing.Pages["LabR1"];
                    Assert.Equal("Rack", Cell(page.PageSheet, "User.PageType"));
                    Visio.Shape rack = Assert.Single(Shapes(page, "Rack"));
                    Assert.Equal("FALSE", Cell(rack, "User.VirtualRack"));
                    Assert.Equal(R1, Glued(page, rack));
                    // The detail view marks no server as virtualizable and adds no balloon.
                    Assert.All(Shapes(page, "Server"), s => Assert.Equal("0", Cell(s, "User.ServerVirtualizable")));
                    Assert.Equal(5, Shapes(page, "Server").Length);
                    Assert.Empty(Shapes(page, "Balloon vertical"));
                    // The only shapes without a master are the two captions.
                    Assert.Equal(new[] { "Before virtualization", "Rack Server Layout" }, page.Shapes.Cast<Visio.Shape>().Where(s => s.Master == null).Select(s => s.Text));
                }
                Assert.Empty(host.Messages);
            }
        }

        [Fact]
        public void RackPastHundredTwoConnectionRowsStopsGluingWithMessage()
        {
            using (AddinHost host = new AddinHost())
            {
                // A rack from FullRack.xlsx that holds more servers than its connection rows can
                // take.
                host.Import(WizardTests.DataFile("FullRack.xlsx"), null, null);
                Action(host, Rack(host, "H1"), "View Rack Details");
                Assert.Equal(new[] { Global.GetResourceString("MessageRackServerLimitExceed") }, host.Messages);
                Visio.Page page = host.Drawing.Pages["HallH1"];
                // Gluing stops at 51 servers, which is 102 connection rows at two per server, and
                // the limit message is shown once.
                Assert.Equal(51, Glued(page, Assert.Single(Shapes(page, "Rack"))).Length);
                Assert.Equal(51, Shapes(page, "Server").Length);
            }
        }
    }
}
