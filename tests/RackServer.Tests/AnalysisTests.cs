/*
 * Tests Analyze through the toolbar, the menu and a rack's shape action, with WMI and SCOM data.
 * The status window's list, its Cancel button and the resulting recordset fields and shape cells
 * are checked. Lab gives a drawing with Analysis.xlsx imported. The helpers select racks, click
 * items, queue a shape action as a marker event, and read the server recordset and the status
 * window's controls. WaitForAnalysis ends each run by pumping until the status window shows its
 * closing line with Cancel disabled. xUnit makes a new instance for each test and calls Dispose
 * after it, which resets the OPSMGR_DATA variable and every Global setting these tests change,
 * because those statics are shared by all tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Office.Core;
using RackServerManager;
using UtilityManager;
using Xunit;
using Visio = Microsoft.Office.Interop.Visio;

namespace RackServer.Tests
{
    /// <summary>
    /// Analyze as the example host drives it: the toolbar, the menu and the rack's shape action, with the WMI and
    /// the Operations Manager stand-ins; the status window and its Cancel. Analysis.xlsx holds colo Lab: R1 five
    /// servers of this machine, R2 the unknown "ghost", R3 the servers of the Operations Manager data file and "web09".
    /// </summary>
    public class AnalysisTests : IDisposable
    {
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("OPSMGR_DATA", null);
            // Puts back the values other tests start from: WMI data, a threshold of 20, 4 servers
            // to consolidate and no credentials.
            Global.DTOption = Global.DataOption.WMI;
            Global.CpuUsageThreshold = 20;
            Global.MaxServerConsolidate = 4;
            Global.ServerName = Global.UserName = Global.Password = string.Empty;
            Global.UserCredentials = false;
        }

        /// <summary>A drawing with Analysis.xlsx imported; its server "thismachine" is renamed to this machine's name.</summary>
        internal static AddinHost Lab()
        {
            AddinHost host = new AddinHost();
            // With null sheets and columns, the wizard uses the add-in's own layout and waits
            // until every rack is drawn.
            host.Import(WizardTests.DataFile("Analysis.xlsx"), null, null);
            Visio.DataRecordset servers = host.Drawing.DataRecordsets.Cast<Visio.DataRecordset>().Single(r => r.Name == Global.ServerDataRecordSetName);
            // Rewrites the server recordset from its own XML with the quoted value "thismachine"
            // replaced, so this machine is read under its real name. The quotes keep longer values
            // that contain the word unchanged.
            servers.RefreshUsingXML(servers.DataAsXML.Replace("\"thismachine\"", "\"" + Environment.MachineName + "\""));
            return host;
        }

        internal static string Cell(Visio.Shape shape, string name)
        {
            // Returns null when the cell does not exist, so tests can tell a rack never marked (no
            // User cell) from a cell holding an empty string.
            return shape.get_CellExistsU(name, 0) == 0 ? null : shape.get_CellsU(name).get_ResultStr(string.Empty);
        }

        internal static Visio.Shape Rack(AddinHost host, string name)
        {
            // Single makes rack names unique across all pages of the drawing.
            return AddinHost.RackShapes(host.Drawing).Single(s => Cell(s, "Prop.RackName") == name);
        }

        /// <summary>A column of a server's row in the server recordset.</summary>
        internal static string Field(AddinHost host, string server, string column)
        {
            Visio.DataRecordset servers = host.Drawing.DataRecordsets.Cast<Visio.DataRecordset>().Single(r => r.Name == Global.ServerDataRecordSetName);
            // Row 0 of GetRowData holds the column names. The column's position found there
            // indexes the data rows, and rows are matched on their first field, the server name.
            int index = Array.IndexOf((object[])servers.GetRowData(0), column);
            // Single throws if the server occurs in no row or in more than one.
            return servers.GetDataRowIDs(string.Empty).Cast<int>().Select(id => (object[])servers.GetRowData(id)).Single(r => (string)r[0] == server)[index].ToString();
        }

        internal static void Select(AddinHost host, params string[] racks)
        {
            // Clears the selection first so only the named racks are selected.
            host.App.ActiveWindow.DeselectAll();
            foreach (string rack in racks)
                host.App.ActiveWindow.Select(Rack(host, rack), (short)Visio.VisSelectArgs.visSelect);
        }

        /// <summary>Executes a button of the add-in's toolbar, or of its menu.</summary>
        internal static void Click(AddinHost host, string caption, bool menu = false)
        {
            CommandBars bars = (CommandBars)host.App.CommandBars;
            // With menu set, looks in the "Rack Server" popup on the Menu Bar; otherwise looks on
            // the "Rack Server" toolbar.
            CommandBarControls controls = menu ? bars["Menu Bar"].Controls.Cast<CommandBarControl>().OfType<CommandBarPopup>().Single(c => c.Caption == "Rack Server").Controls : bars["Rack Server"].Controls;
            controls.Cast<CommandBarControl>().Single(c => c.Caption == caption).Execute();
        }

        /// <summary>Runs a shape's action as Visio does: the marker context of its Act row plus the document, page and shape.</summary>
        internal static void Action(AddinHost host, Visio.Shape shape, string menu)
        {
            short section = (short)Visio.VisSectionIndices.visSectionAction;
            // Finds the one Actions row whose menu text equals menu; Single fails on none or on
            // several.
            short row = Enumerable.Range(0, shape.get_RowCount(section)).Select(r => (short)r)
                .Single(r => shape.get_CellsSRC(section, r, (short)Visio.VisCellIndices.visActionMenu).get_ResultStr(string.Empty) == menu);
            string action = shape.get_CellsSRC(section, row, (short)Visio.VisCellIndices.visActionAction).FormulaU;
            // Takes the text between the quotes of QUEUEMARKEREVENT in the action formula.
            string context = Regex.Match(action, "QUEUEMARKEREVENT\\(\"(.*)\"\\)").Groups[1].Value;
            // The document and page are given by their Index and the shape by its Name, appended
            // as /doc, /page and /shape switches.
            host.App.QueueMarkerEvent(context + " /doc=" + shape.Document.Index + " /page=" + shape.ContainingPage.Index + " /shape=" + shape.Name);
        }

        /// <summary>A control of the status window's form.</summary>
        internal static Control Status(AddinHost host, string name)
        {
            Visio.Window pane = host.App.ActiveWindow.Windows.Cast<Visio.Window>().Single(w => w.Type == (short)Visio.VisWinTypes.visAnchorBarAddon);
            // Wraps the anchor window's handle as a WinForms control and searches its whole tree;
            // [0] throws if no control has that name.
            return Control.FromHandle(new IntPtr(pane.WindowHandle32)).Controls.Find(name, true)[0];
        }

        internal static string[] Lines(AddinHost host)
        {
            return ((ListBox)Status(host, "lstStatus")).Items.Cast<string>().ToArray();
        }

        /// <summary>Pumps until the status window's last line is the closing one and its Cancel is disabled again.</summary>
        internal static void WaitForAnalysis(AddinHost host, string closing = "StatusAnalyzeComplete")
        {
            // The closing line alone is not enough; Cancel must also be disabled again. On a
            // timeout after 60 s, the status lines and the host's Messages explain the failure.
            Assert.True(AddinHost.Pump(() => Lines(host).LastOrDefault() == Global.GetResourceString(closing) && !Status(host, "btnCancel").Enabled, 60000),
                string.Join("\n", Lines(host).Concat(host.Messages)));
        }

        private static string Line(string key, params object[] args)
        {
            // Formats a status resource, e.g. StatusAnalyzeServerComplete with "Lab", "R1" and
            // this machine's name.
            return string.Format(Global.GetResourceString(key), args);
        }

        [Fact]
        public void WmiReadsThisMachineAndMarksOnlyTheSelectedRacks()
        {
            using (AddinHost host = Lab())
            {
                // A threshold of 100 keeps this machine's CPU reading, which changes between runs,
                // from changing R1's result.
                Global.CpuUsageThreshold = 100;
                Select(host, "R1", "R2");
                Click(host, "Analyze");
                WaitForAnalysis(host);
                Assert.Empty(host.Messages);
                // R3 was not selected, so its User.RackVirtualizable cell is never added and Cell
                // returns null.
                Assert.Equal(new[] { "1", "2", null }, new[] { "R1", "R2", "R3" }.Select(r => Cell(Rack(host, r), "User.RackVirtualizable")));
                // app01 sits in R3, so its CPU field is left empty.
                Assert.Equal(string.Empty, Field(host, "app01", Global.ServerFieldCpuUsage));

                // This machine by its name (the local scope) and as localhost (a remote scope): its readings.
                string os = File.ReadLines("/etc/os-release").First(l => l.StartsWith("PRETTY_NAME=")).Substring(12).Trim('"');
                // The expected operating system name and total memory are read from this system's
                // files and compared with what the analysis stored.
                string memory = Regex.Match(File.ReadLines("/proc/meminfo").First(l => l.StartsWith("MemTotal:")), "\\d+").Value;
                foreach (string server in new[] { Environment.MachineName, "localhost" })
                {
                    IPAddress.Parse(Field(host, server, Global.ServerFieldIPAdress));
                    // The stored operating system text ends with a space.
                    Assert.Equal(os + " ", Field(host, server, Global.ServerFieldOperatingSystem));
                    Assert.Matches("^\\d{1,3}%$", Field(host, server, Global.ServerFieldCpuUsage));
                    Assert.Equal(memory, Field(host, server, Global.ServerFieldTotalMem));
                    Assert.Matches("^\\d+$", Field(host, server, Global.ServerFieldAvailMem));
                    Assert.Equal("False", Field(host, server, Global.ServerFieldIsVirtual));
                    Assert.Matches("^\\d+$", Field(host, server, Global.ServerFieldNetworkUsage));
                }
                // "ghost" cannot be reached, so every field of it is set to Global.NA.
                Assert.All(new[] { Global.ServerFieldIPAdress, Global.ServerFieldOperatingSystem, Global.ServerFieldCpuUsage, Global.ServerFieldTotalMem,
                    Global.ServerFieldAvailMem, Global.ServerFieldProcessor, Global.ServerFieldIsVirtual, Global.ServerFieldNetworkUsage },
                    f => Assert.Equal(Global.NA, Field(host, "ghost", f)));
                string[] lines = Lines(host);
                Assert.Equal(Global.GetResourceString("StatusAnalyzeStart"), lines[0]);
                Assert.Contains(Line("StatusAnalyzeServerComplete", "Lab", "R1", Environment.MachineName), lines);
                // The error line carries the exception text, here "The RPC server is
                // unavailable.".
                Assert.Contains(Line("StatusAnalyzeServerError", "Lab", "R2", "ghost", "The RPC server is unavailable."), lines);
            }
        }

        [Fact]
        public void AnalyzeRackActionAnalysesThatRackOnly()
        {
            using (AddinHost host = Lab())
            {
                // Queues R2's "Analyze Rack" action instead of using a selection or a command bar
                // item.
                Action(host, Rack(host, "R2"), "Analyze Rack");
                WaitForAnalysis(host);
                Assert.Empty(host.Messages);
                // Only R2 gets the cell; R1 and R3 stay unmarked.
                Assert.Equal(new[] { null, "2", null }, new[] { "R1", "R2", "R3" }.Select(r => Cell(Rack(host, r), "User.RackVirtualizable")));
                // The whole status list is compared. Blank lines come before and after the rack's
                // block, between the start line and the complete line.
                Assert.Equal(new[] { Line("StatusAnalyzeStart"), string.Empty, Line("StatusAnalyzeServerStart", "Lab", "R2", "ghost"),
                    Line("StatusAnalyzeServerError", "Lab", "R2", "ghost", "The RPC server is unavailable."), string.Empty, Line("StatusAnalyzeComplete") }, Lines(host));
            }
        }

        [Fact]
        public void OperationsManagerDataOnARackPageFromTheMenu()
        {
            // Set before the host is built, so the SCOM data is read from this file.
            Environment.SetEnvironmentVariable("OPSMGR_DATA", WizardTests.DataFile("opsmgr"));
            using (AddinHost host = Lab())
            {
                Global.DTOption = Global.DataOption.SCOM;
                Global.ServerName = "opsmgr-test";
                Global.CpuUsageThreshold = 50;
                // The View Rack Details action leads to the rack's page "LabR3", which the next
                // line makes active so the menu's Analyze works on that page.
                Action(host, Rack(host, "R3"), "View Rack Details");
                host.App.ActiveWindow.Page = host.Drawing.Pages["LabR3"];
                Click(host, "Analyze", true);
                WaitForAnalysis(host);
                Assert.Empty(host.Messages);

                // app01 10 % and not virtual; vm03 25 % but virtual; db02 80 %; web09 is not in the data.
                Assert.Equal(new[] { "app01=1", "vm03=3", "db02=3", "web09=2" }, host.App.ActivePage.Shapes.Cast<Visio.Shape>()
                    .Where(s => s.Master != null && s.Master.NameU == "Server").Select(s => Cell(s, "Prop.NetworkName") + "=" + Cell(s, "User.ServerVirtualizable")));
                Assert.Equal("2", Cell(Rack(host, "R3"), "User.RackVirtualizable"));
                // All of app01's fields, in the order of the field list, as taken from the data
                // file.
                Assert.Equal(new[] { "10.0.0.11", "Microsoft Windows Server 2008 R2 Enterprise Service Pack 1", "Intel Xeon E5-2620", "10%", "8192", "3100", "False", "2" },
                    new[] { Global.ServerFieldIPAdress, Global.ServerFieldOperatingSystem, Global.ServerFieldProcessor, Global.ServerFieldCpuUsage, Global.ServerFieldTotalMem,
                        Global.ServerFieldAvailMem, Global.ServerFieldIsVirtual, Global.ServerFieldNetworkUsage }.Select(f => Field(host, "app01", f)));
                // Joins four fields into one string so a single assertion checks them.
                Assert.Equal("80% 4 True NA", Field(host, "db02", Global.ServerFieldCpuUsage) + " " + Field(host, "db02", Global.ServerFieldNetworkUsage)
                    + " " + Field(host, "vm03", Global.ServerFieldIsVirtual) + " " + Field(host, "web09", Global.ServerFieldCpuUsage));
                Assert.Contains(Line("StatusAnalyzeServerError", "Lab", "R3", "web09", Global.GetResourceString("StatusAnalyzeServerSCOM")), Lines(host));

                // An unknown server name ends the run with one message box, whose text names the
                // server in quotes.
                Global.ServerName = "nosuch";
                Click(host, "Analyze", true);
                WaitForAnalysis(host);
                Assert.Contains("'nosuch'", Assert.Single(host.Messages));
            }
        }

        [Fact]
        public void SecondAnalyzeAndVirtualizeAreRefusedWhileOneRunsAndCancelStopsIt()
        {
            using (AddinHost host = new AddinHost())
            {
                // FullRack.xlsx has colo Hall with rack H1, whose servers include localhost.
                host.Import(WizardTests.DataFile("FullRack.xlsx"), null, null);
                Click(host, "Analyze");
                string done = Line("StatusAnalyzeServerComplete", "Hall", "H1", "localhost");
                string analyzing = Line("StatusAnalyzeServerStart", "Hall", "H1", "localhost");
                // Waits until at least one server is done, so the run is surely in progress.
                Assert.True(AddinHost.Pump(() => Lines(host).Contains(done)));
                Click(host, "Analyze");
                Click(host, "Virtualize");
                // Both refusals come as message boxes while the first run goes on.
                Assert.Equal(new[] { Global.GetResourceString("DocumentAnalyzeStartText"), Global.GetResourceString("DocumentVirtualizeStartAnalyze") }, host.Messages);

                // Cancel while a server is being read (each reading takes half a second).
                Assert.True(AddinHost.Pump(() => Lines(host).Last() == analyzing));
                ((Button)Status(host, "btnCancel")).PerformClick();
                // A cancelled run ends on the StatusAnalyzeAbort line instead of the complete
                // line.
                WaitForAnalysis(host, "StatusAnalyzeAbort");
                int count = Lines(host).Length;
                AddinHost.Pump(() => false, 1500);
                // No line is added in the 1.5 s after the abort, so the worker really stopped.
                Assert.True(count == Lines(host).Length, string.Join("\n", Lines(host)));
                // Some servers finished before Cancel; the bounds accept any count from 1 to 50.
                Assert.InRange(Lines(host).Count(l => l == done), 1, 50);
                // The cancelled run marked no rack.
                Assert.Null(Cell(Rack(host, "H1"), "User.RackVirtualizable"));
                // Cancel raised no message beyond the two refusals.
                Assert.Equal(2, host.Messages.Count);
            }
        }

        [Fact]
        public void NamedCredentialsWithoutPasswordShowTheSettingsFirstAndCancelThereAborts()
        {
            using (AddinHost host = Lab())
            using (Timer timer = new Timer { Interval = 50 })
            {
                Global.UserCredentials = true;
                Global.UserName = "admin";
                bool shown = false;
                // This extra timer answers the settings form, which the host's timer does not
                // handle.
                timer.Tick += delegate
                {
                    FrmConfig config = Application.OpenForms.OfType<FrmConfig>().FirstOrDefault();
                    if (config != null && !shown)
                    {
                        // Shown is true only if the missing-credentials box came and was closed
                        // before the settings form opened.
                        shown = host.Messages.Count == 1;
                        ((Button)config.Controls.Find("btnCancel", true)[0]).PerformClick();
                    }
                };
                timer.Start();
                // Click returns only after the modal settings form has been cancelled.
                Click(host, "Analyze");
                Assert.True(shown);
                Assert.Equal(new[] { Global.GetResourceString("ErrorUserCredentailsMissing") }, host.Messages);
                // The status window stays empty: the run aborts before it starts.
                Assert.Empty(Lines(host));
                Assert.Null(Cell(Rack(host, "R1"), "User.RackVirtualizable"));
            }
        }
    }
}
