// Stand-in for the Operations Manager SDK's Microsoft.EnterpriseManagement namespace: a management group whose
// server is the data file <server>.xml in the folder named by OPSMGR_DATA (else the current folder).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Xml.Linq;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Monitoring;

namespace Microsoft.EnterpriseManagement
{
    public class ManagementGroup : IDisposable
    {
        private readonly List<MonitoringObject> objects;

        private ManagementGroup(List<MonitoringObject> objects)
        {
            this.objects = objects;
        }

        /// <summary>
        /// This is always true in this stub, unlike the SDK, where it reflects the live connection.
        /// </summary>
        public bool IsConnected
        {
            get { return true; }
        }

        public static ManagementGroup Connect(string serverName)
        {
            return Connect(new ManagementGroupConnectionSettings(serverName));
        }

        /// <summary>
        /// Reads the server's data file; sample times are fixed relative to the moment of connecting.
        /// </summary>
        public static ManagementGroup Connect(ManagementGroupConnectionSettings settings)
        {
            string folder = Environment.GetEnvironmentVariable("OPSMGR_DATA");
            string file = Path.Combine(string.IsNullOrEmpty(folder) ? Directory.GetCurrentDirectory() : folder, settings.ServerName + ".xml");
            if (!File.Exists(file))
            {
                throw new ServiceNotRunningException(string.Format(CultureInfo.CurrentCulture,
                    "The Data Access service on management server '{0}' is not running or cannot be reached.", settings.ServerName));
            }
            DateTime now = DateTime.Now;
            return new ManagementGroup(XDocument.Load(file).Root.Elements("object").Select(e => new MonitoringObject(e, now)).ToList());
        }

        public ReadOnlyCollection<MonitoringObject> GetMonitoringObjects(MonitoringObjectGenericCriteria criteria)
        {
            // Only Name, Path, DisplayName and FullName can be named in the criteria, evaluated as
            // DataTable.Select expressions over text; the SDK's object criteria accept further
            // properties such as Id.
            return Criteria.Select(objects, criteria.Text, new[] { "Name", "Path", "DisplayName", "FullName" },
                o => new object[] { o.Name, o.Path, o.DisplayName, o.FullName });
        }

        public void Dispose()
        {
        }
    }

    public class ManagementGroupConnectionSettings
    {
        internal readonly string ServerName;

        public ManagementGroupConnectionSettings(string serverName)
        {
            ServerName = serverName;
        }

        /// <summary>
        /// UserName and Password are never read here; the SDK uses them to authenticate the
        /// connection.
        /// </summary>
        public string UserName { get; set; }

        public SecureString Password { get; set; }
    }
}
