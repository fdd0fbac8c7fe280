// Stand-in for WMI (System.Management). Mono's System.Management throws NotImplementedException, so this
// assembly answers the WQL queries the add-in sends for this machine from /proc, /etc/os-release, /sys and the
// network interfaces. Only the members WmiManager calls are here; any host other than this one is unreachable.
namespace System.Management
{
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using System.Threading;

    public enum ImpersonationLevel { Impersonate = 3 }

    public enum AuthenticationLevel { Default = 0 }

    public class ConnectionOptions
    {
        public string Authority { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public ImpersonationLevel Impersonation { get; set; }
        public AuthenticationLevel Authentication { get; set; }
        public bool EnablePrivileges { get; set; }
    }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }

    public class ManagementScope
    {
        private readonly string path;

        public ManagementScope(string path, ConnectionOptions options)
        {
            this.path = path;
            Options = options ?? new ConnectionOptions();
        }

        public ConnectionOptions Options { get; }

        /// <summary>Connects when the path names this machine; any other host is unreachable.</summary>
        public void Connect()
        {
            // Only the bare \ROOT\CIMV2 path, the machine name or localhost count as this machine
            // here, while WMI also takes "." for it; the connection options are never checked.
            Match m = Regex.Match(path, @"^\\\\([^\\]+)\\root\\cimv2$", RegexOptions.IgnoreCase);
            bool local = string.Equals(path, @"\ROOT\CIMV2", StringComparison.OrdinalIgnoreCase)
                || (m.Success && (string.Equals(m.Groups[1].Value, Environment.MachineName, StringComparison.OrdinalIgnoreCase)
                                  || string.Equals(m.Groups[1].Value, "localhost", StringComparison.OrdinalIgnoreCase)));
            if (!local)
            {
                throw new COMException("The RPC server is unavailable. (Exception from HRESULT: 0x800706BA)", unchecked((int)0x800706BA));
            }
        }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string queryString)
        {
            QueryString = queryString;
        }

        public string QueryString { get; }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public object Value { get; private set; }
    }

    /// <summary>
    /// Properties can only be enumerated here, while System.Management also looks a property up by
    /// name.
    /// </summary>
    public class PropertyDataCollection : IEnumerable
    {
        private readonly List<PropertyData> items;

        internal PropertyDataCollection(List<PropertyData> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class ManagementBaseObject
    {
        internal ManagementBaseObject(List<PropertyData> properties)
        {
            Properties = new PropertyDataCollection(properties);
        }

        public PropertyDataCollection Properties { get; private set; }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(List<PropertyData> properties) : base(properties) { }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly ObjectQuery query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            // The scope is ignored and need not be connected; the query always runs on this
            // machine.
            this.query = query;
        }

        /// <summary>Runs a WQL query of the form "Select a , b from Class [where X = 'y']" on this machine.</summary>
        public ManagementObjectCollection Get()
        {
            // Only one class and at most one equality test are understood here, while WQL also
            // accepts AND, OR and other operators.
            Match m = Regex.Match(query.QueryString, @"^\s*select\s+(.+?)\s+from\s+(\w+)\s*(?:where\s+(\w+)\s*=\s*'?([^']*?)'?\s*)?$", RegexOptions.IgnoreCase);
            if (!m.Success)
            {
                throw new ManagementException("Invalid query");
            }
            string[] columns = m.Groups[1].Value.Split(',').Select(c => c.Trim()).ToArray();
            List<ManagementObject> result = new List<ManagementObject>();
            foreach (Dictionary<string, object> instance in LocalMachine.Instances(m.Groups[2].Value))
            {
                if (m.Groups[3].Success && m.Groups[3].Length > 0)
                {
                    object value;
                    instance.TryGetValue(m.Groups[3].Value, out value);
                    if (!string.Equals(Convert.ToString(value), m.Groups[4].Value, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                }
                List<PropertyData> properties = new List<PropertyData>();
                foreach (string column in columns)
                {
                    object value;
                    // A "*" column gives a single property named "*" with a null value, while WMI
                    // returns every property of the class.
                    if (!instance.TryGetValue(column, out value) && column != "*")
                    {
                        throw new ManagementException("Invalid query");
                    }
                    properties.Add(new PropertyData(column, value));
                }
                result.Add(new ManagementObject(properties));
            }
            return new ManagementObjectCollection(result);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>The WMI classes the add-in asks for, read from this machine; what it can't tell is null.</summary>
    internal static class LocalMachine
    {
        private const int SampleMilliseconds = 250;

        internal static IEnumerable<Dictionary<string, object>> Instances(string className)
        {
            switch (className.ToLowerInvariant())
            {
                case "win32_networkadapterconfiguration":
                    return NetworkInterface.GetAllNetworkInterfaces()
                        .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                        .Select(n => new Dictionary<string, object>
                        {
                            { "IPEnabled", n.OperationalStatus == OperationalStatus.Up && n.GetIPProperties().UnicastAddresses.Count > 0 },
                            { "IPAddress", n.GetIPProperties().UnicastAddresses.Select(a => a.Address.ToString()).ToArray() },
                        }).ToList();
                case "win32_operatingsystem":
                    Dictionary<string, string> meminfo = ReadMemInfo();
                    return One("Caption", OsName(), "CSDVersion", null, "FreePhysicalMemory", Kilobytes(meminfo, "MemAvailable"));
                case "win32_computersystem":
                    object total = Kilobytes(ReadMemInfo(), "MemTotal");
                    return One("TotalPhysicalMemory", total == null ? null : (object)((ulong)total * 1024));
                case "win32_processor":
                    // One instance per physical package; the model name where /proc/cpuinfo gives one.
                    string[] cpuinfo = File.ReadAllLines("/proc/cpuinfo");
                    string model = CpuInfoValues(cpuinfo, "model name").FirstOrDefault();
                    int packages = Math.Max(1, CpuInfoValues(cpuinfo, "physical id").Distinct().Count());
                    return Enumerable.Range(0, packages).Select(i => new Dictionary<string, object> { { "Name", model } }).ToList();
                case "win32_perfformatteddata_perfos_processor":
                    // Only the _Total instance is given, while WMI also gives one per processor,
                    // and the reading blocks the caller for SampleMilliseconds.
                    return One("Name", "_Total", "PercentProcessorTime", ProcessorTime());
                case "win32_baseboard":
                    string vendorFile = "/sys/class/dmi/id/board_vendor";
                    return One("Manufacturer", File.Exists(vendorFile) ? File.ReadAllText(vendorFile).Trim() : null);
                case "win32_perfformatteddata_tcpip_networkinterface":
                    // Instance names are the Linux interface names rather than WMI's adapter
                    // names, and the reading blocks the caller for SampleMilliseconds.
                    return NetworkBytesPerSecond().Select(kv => new Dictionary<string, object> { { "Name", kv.Key }, { "BytesTotalPersec", kv.Value } }).ToList();
                default:
                    throw new ManagementException("Invalid class");
            }
        }

        private static List<Dictionary<string, object>> One(params object[] pairs)
        {
            Dictionary<string, object> instance = new Dictionary<string, object>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                instance.Add((string)pairs[i], pairs[i + 1]);
            }
            return new List<Dictionary<string, object>> { instance };
        }

        private static IEnumerable<string> CpuInfoValues(string[] cpuinfo, string key)
        {
            return cpuinfo.Where(l => l.StartsWith(key, StringComparison.Ordinal)).Select(l => l.Substring(l.IndexOf(':') + 1).Trim());
        }

        private static Dictionary<string, string> ReadMemInfo()
        {
            return File.ReadAllLines("/proc/meminfo")
                .Select(l => l.Split(':'))
                .Where(p => p.Length == 2)
                .ToDictionary(p => p[0].Trim(), p => p[1].Trim());
        }

        private static object Kilobytes(Dictionary<string, string> meminfo, string key)
        {
            string value;
            if (!meminfo.TryGetValue(key, out value))
            {
                return null;
            }
            return ulong.Parse(value.Split(' ')[0]);
        }

        private static string OsName()
        {
            string file = "/etc/os-release";
            if (!File.Exists(file))
            {
                return null;
            }
            string line = File.ReadAllLines(file).FirstOrDefault(l => l.StartsWith("PRETTY_NAME=", StringComparison.Ordinal));
            return line == null ? null : line.Substring("PRETTY_NAME=".Length).Trim('"');
        }

        /// <summary>Processor load in percent over a short interval, from two readings of /proc/stat.</summary>
        private static ulong ProcessorTime()
        {
            ulong[] first = CpuTimes();
            Thread.Sleep(SampleMilliseconds);
            ulong[] second = CpuTimes();
            ulong total = second[0] - first[0];
            ulong idle = second[1] - first[1];
            return total == 0 ? 0 : (total - idle) * 100 / total;
        }

        private static ulong[] CpuTimes()
        {
            ulong[] fields = File.ReadLines("/proc/stat").First().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Skip(1).Select(ulong.Parse).ToArray();
            // idle + iowait are the idle time.
            return new[] { (ulong)fields.Aggregate(0UL, (a, b) => a + b), fields[3] + (fields.Length > 4 ? fields[4] : 0) };
        }

        /// <summary>Bytes received and sent per second of each interface but loopback, from two readings of /proc/net/dev.</summary>
        private static Dictionary<string, ulong> NetworkBytesPerSecond()
        {
            Dictionary<string, ulong> first = NetworkBytes();
            Thread.Sleep(SampleMilliseconds);
            Dictionary<string, ulong> second = NetworkBytes();
            return second.Where(kv => first.ContainsKey(kv.Key))
                .ToDictionary(kv => kv.Key, kv => (kv.Value - first[kv.Key]) * 1000 / SampleMilliseconds);
        }

        private static Dictionary<string, ulong> NetworkBytes()
        {
            Dictionary<string, ulong> bytes = new Dictionary<string, ulong>();
            foreach (string line in File.ReadAllLines("/proc/net/dev").Skip(2))
            {
                string[] parts = line.Split(':');
                string name = parts[0].Trim();
                if (parts.Length != 2 || name == "lo")
                {
                    continue;
                }
                string[] values = parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                bytes[name] = ulong.Parse(values[0]) + ulong.Parse(values[8]);
            }
            return bytes;
        }
    }
}
