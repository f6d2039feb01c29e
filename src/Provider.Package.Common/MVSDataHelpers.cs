using System;
using Microsoft.VisualStudio.Data;

namespace IBM.Data.Tools.Provider.Package.Common
{
    /// <summary>The host's data providers and connections, as the extension reaches them.</summary>
    public static class MVSDataHelpers
    {
        /// <summary>The GUID under which the host registered the provider of the ADO.NET provider of that invariant name.</summary>
        /// <returns>Whether the host has one.</returns>
        public static bool GetServiceGuidForDbProvider(DataProviderManager manager, string invariantName, out Guid providerGuid)
        {
            providerGuid = Guid.Empty;
            return manager != null && manager.TryGetProvider(invariantName, out providerGuid);
        }

        /// <summary>Opens and closes a connection through the host's provider.</summary>
        /// <returns>Whether it opened; when not, message is what was refused.</returns>
        public static bool Test_DB_Connectivity(DataConnectionFactory factory, Guid providerGuid, string encryptedConnectionString, ref string message)
        {
            try
            {
                DataConnection connection = factory.CreateConnection(providerGuid, encryptedConnectionString);
                connection.Open();
                connection.Close();
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }
        }
    }
}
