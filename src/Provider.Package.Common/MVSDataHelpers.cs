using System;
using Microsoft.VisualStudio.Data;

namespace IBM.Data.Tools.Provider.Package.Common
{
    public static class MVSDataHelpers
    {
        public static bool GetServiceGuidForDbProvider(DataProviderManager manager, string invariantName, out Guid providerGuid)
        {
            throw new NotImplementedException("z/OS native procedures (issue 7)");
        }

        public static bool Test_DB_Connectivity(DataConnectionFactory factory, Guid providerGuid, string encryptedConnectionString, ref string message)
        {
            throw new NotImplementedException("z/OS native procedures (issue 7)");
        }
    }
}
