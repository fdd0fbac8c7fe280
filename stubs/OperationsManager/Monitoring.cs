// Stand-in for the Operations Manager SDK's Microsoft.EnterpriseManagement.Monitoring namespace: monitoring objects
// and performance data read from the management server's data file, criteria evaluated with DataTable.Select.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Microsoft.EnterpriseManagement.Configuration;

namespace Microsoft.EnterpriseManagement.Monitoring
{
    public class MonitoringObjectGenericCriteria
    {
        internal readonly string Text;

        public MonitoringObjectGenericCriteria(string criteria)
        {
            Text = criteria;
        }
    }

    public class MonitoringPerformanceDataCriteria
    {
        internal readonly string Text;

        public MonitoringPerformanceDataCriteria(string criteria)
        {
            Text = criteria;
        }
    }

    public class MonitoringObject
    {
        private readonly List<MonitoringClassProperty> properties;
        private readonly List<MonitoringPerformanceData> counters;

        internal MonitoringObject(XElement element, DateTime now)
        {
            Name = (string)element.Attribute("name");
            Path = (string)element.Attribute("path") ?? string.Empty;
            DisplayName = (string)element.Attribute("displayName");
            FullName = (string)element.Attribute("fullName");
            HealthState = (HealthState)Enum.Parse(typeof(HealthState), (string)element.Attribute("healthState"));
            properties = element.Elements("property")
                .Select(p => new MonitoringClassProperty((string)p.Attribute("name"), (string)p.Attribute("value"))).ToList();
            counters = element.Elements("counter").Select(c => new MonitoringPerformanceData(c, now)).ToList();
        }

        public string Name { get; private set; }

        public string Path { get; private set; }

        public string DisplayName { get; private set; }

        public string FullName { get; private set; }

        public HealthState HealthState { get; private set; }

        public ReadOnlyCollection<MonitoringClassProperty> GetMonitoringProperties()
        {
            return properties.AsReadOnly();
        }

        /// <summary>
        /// Values come back as the text from the data file; the SDK returns each value in its
        /// property's type.
        /// </summary>
        public object GetMonitoringPropertyValue(MonitoringClassProperty property)
        {
            return property.Value;
        }

        public ReadOnlyCollection<MonitoringPerformanceData> GetMonitoringPerformanceData(MonitoringPerformanceDataCriteria criteria)
        {
            // Only CounterName can appear in the criteria here; the SDK's performance criteria
            // also accept fields such as ObjectName and InstanceName.
            return Criteria.Select(counters, criteria.Text, new[] { "CounterName" }, c => new object[] { c.CounterName });
        }
    }

    public class MonitoringPerformanceData
    {
        private readonly List<MonitoringPerformanceDataValue> samples;

        /// <summary>
        /// Each sample is taken ageDays before now.
        /// </summary>
        internal MonitoringPerformanceData(XElement element, DateTime now)
        {
            CounterName = (string)element.Attribute("name");
            samples = element.Elements("sample").Select(s => new MonitoringPerformanceDataValue(
                now.AddDays(-(double)s.Attribute("ageDays")), (double?)s.Attribute("value"))).ToList();
        }

        public string CounterName { get; private set; }

        public ReadOnlyCollection<MonitoringPerformanceDataValue> GetValues(DateTime from, DateTime to)
        {
            return samples.Where(s => s.TimeSampled >= from && s.TimeSampled <= to).ToList().AsReadOnly();
        }
    }

    public class MonitoringPerformanceDataValue
    {
        internal readonly DateTime TimeSampled;

        internal MonitoringPerformanceDataValue(DateTime timeSampled, double? sampleValue)
        {
            TimeSampled = timeSampled;
            SampleValue = sampleValue;
        }

        public double? SampleValue { get; private set; }
    }

    /// <summary>
    /// Evaluates criteria text as the management server would, over one row of named columns per item.
    /// </summary>
    internal static class Criteria
    {
        internal static ReadOnlyCollection<T> Select<T>(List<T> items, string criteria, string[] columns, Func<T, object[]> values)
        {
            DataTable table = new DataTable();
            foreach (string column in columns)
            {
                table.Columns.Add(column, typeof(string));
            }
            foreach (T item in items)
            {
                table.Rows.Add(values(item));
            }
            HashSet<DataRow> hits = new HashSet<DataRow>(table.Select(criteria));
            return items.Where((item, index) => hits.Contains(table.Rows[index])).ToList().AsReadOnly();
        }
    }
}
