/*
 * Exercises WmiManager against the local machine's live WMI service, so these tests need Windows
 * with WMI running. Query strings built by CreateWmiQuery feed GetHostData through a
 * ManagementScope from GetWmiScope. Results land in a Hashtable keyed by property name.
 */
using System;
using System.Collections;
using System.Management;
using DataManager;
using Xunit;

namespace RackServer.Tests
{
    public class WmiManagerTests
    {
        [Fact]
        public void CreateWmiQueryWritesTheColumnsAndTheCondition()
        {
            WmiManager manager = new WmiManager();

            // The expected text joins columns with " , " and leaves two spaces before "from". An
            // empty condition adds no where clause.
            Assert.Equal("Select Caption , CSDVersion  from Win32_OperatingSystem",
                manager.CreateWmiQuery("Win32_OperatingSystem", string.Empty, "Caption", "CSDVersion"));
            Assert.Equal("Select PercentProcessorTime  from Win32_PerfFormattedData_PerfOS_Processor where Name = '_Total'",
                manager.CreateWmiQuery("Win32_PerfFormattedData_PerfOS_Processor", "Name = '_Total'", "PercentProcessorTime"));
            // The same instance asks for a column of an earlier query again.
            Assert.Equal("Select Caption  from Win32_OperatingSystem",
                manager.CreateWmiQuery("Win32_OperatingSystem", string.Empty, "Caption"));
        }

        [Fact]
        public void GetWmiScopeConnectsToThisMachineAndReportsAnUnreachableHost()
        {
            string errMsg = string.Empty;
            Assert.NotNull(WmiManager.GetWmiScope(Environment.MachineName, ref errMsg));
            Assert.NotNull(WmiManager.GetWmiScope("localhost", ref errMsg));
            // errMsg stays empty because both local connections succeed.
            Assert.Equal(string.Empty, errMsg);

            // An unreachable host yields null rather than an exception, and the failure text is
            // written into errMsg.
            Assert.Null(WmiManager.GetWmiScope("no-such-host", ref errMsg));
            Assert.StartsWith("The RPC server is unavailable.", errMsg);

            // The overload that takes credentials fails the same way, because the host is never
            // reached.
            Assert.Null(WmiManager.GetWmiScope("no-such-host", "user", "secret", ref errMsg));
            Assert.StartsWith("The RPC server is unavailable.", errMsg);
        }

        [Fact]
        public void GetHostDataFillsTheTableAndJoinsRepeatedProperties()
        {
            string errMsg = string.Empty;
            ManagementScope scope = WmiManager.GetWmiScope(Environment.MachineName, ref errMsg);
            ArrayList queries = new ArrayList
            {
                new WmiManager().CreateWmiQuery("Win32_OperatingSystem", string.Empty, "Caption", "FreePhysicalMemory"),
                new WmiManager().CreateWmiQuery("Win32_ComputerSystem", string.Empty, "TotalPhysicalMemory"),
                new WmiManager().CreateWmiQuery("Win32_PerfFormattedData_PerfOS_Processor", "Name = '_Total'", "PercentProcessorTime"),
                "Select Caption  from Win32_OperatingSystem",
            };
            Hashtable table = new Hashtable();

            WmiManager.GetHostData(scope, queries, ref table);

            Assert.True(Convert.ToUInt64(table["TotalPhysicalMemory"]) > 0);
            // The processor counter comes from the _Total instance, which reports a percentage
            // from 0 to 100.
            Assert.InRange(Convert.ToInt32(table["PercentProcessorTime"]), 0, 100);
            string caption = (string)table["Caption"];
            // Repeated values are joined with ';', so a caption "X" read twice becomes "X;X", and
            // its two halves must match.
            Assert.Equal(caption.Substring(0, caption.IndexOf(';')), caption.Substring(caption.IndexOf(';') + 1));
        }
    }
}
