// Stand-in for the Operations Manager SDK's Microsoft.EnterpriseManagement.Common namespace: the exceptions the add-in catches.
using System;

namespace Microsoft.EnterpriseManagement.Common
{
    public class ServiceNotRunningException : Exception
    {
        public ServiceNotRunningException(string message)
            : base(message)
        {
        }
    }

    public class ServerDisconnectedException : Exception
    {
    }

    public class UnauthorizedAccessMonitoringException : Exception
    {
    }
}
