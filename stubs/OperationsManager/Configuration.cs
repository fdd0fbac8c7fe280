// Stand-in for the Operations Manager SDK's Microsoft.EnterpriseManagement.Configuration (health state, class
// properties) and the namespaces the add-in imports without using anything from them.
namespace Microsoft.EnterpriseManagement.Configuration
{
    public enum HealthState
    {
        Uninitialized = 0,
        Success = 1,
        Warning = 2
    }

    public class MonitoringClassProperty
    {
        internal readonly object Value;

        internal MonitoringClassProperty(string displayName, object value)
        {
            DisplayName = displayName;
            Value = value;
        }

        public string DisplayName { get; private set; }
    }
}

namespace Microsoft.EnterpriseManagement.Configuration.Values
{
    internal class Placeholder
    {
    }
}

namespace Microsoft.EnterpriseManagement.Administration
{
    internal class Placeholder
    {
    }
}
