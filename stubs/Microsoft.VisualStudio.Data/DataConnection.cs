// Stand-in for the host's data connection, its provider manager and its connection factory.
using System;

namespace Microsoft.VisualStudio.Data
{
    public class DataConnection
    {
        public DataConnection(string connectionString)
        {
            EncryptedConnectionString = connectionString;
        }

        /// <summary>The host keeps the string encrypted; the stand-in keeps it as given.</summary>
        public string EncryptedConnectionString { get; private set; }
    }

    public class DataProviderManager
    {
    }

    public class DataConnectionFactory
    {
    }
}
