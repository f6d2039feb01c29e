// Stand-in for the host's data connection, its provider manager and its connection factory
// (services of the host, each known by its GUID).
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Data
{
    public class DataConnection
    {
        private readonly DbConnection m_connection;

        public DataConnection(string connectionString)
        {
            EncryptedConnectionString = connectionString;
        }

        internal DataConnection(DbConnection connection, string connectionString) : this(connectionString)
        {
            m_connection = connection;
        }

        /// <summary>The host keeps the string encrypted; the stand-in keeps it as given.</summary>
        public string EncryptedConnectionString { get; private set; }

        /// <summary>Opens the connection through its provider; what the server refuses is thrown.</summary>
        public void Open()
        {
            m_connection.ConnectionString = EncryptedConnectionString;
            m_connection.Open();
        }

        public void Close()
        {
            m_connection.Close();
        }
    }

    /// <summary>The data providers the host has registered, each under its GUID, with the ADO.NET provider it works through.</summary>
    [Guid("a4a8b1d2-5e0c-4f3b-8d27-1c9e6f0b3a51")]
    public class DataProviderManager
    {
        private readonly Dictionary<Guid, KeyValuePair<string, DbProviderFactory>> m_providers = new Dictionary<Guid, KeyValuePair<string, DbProviderFactory>>();

        public void AddProvider(Guid provider, string invariantName, DbProviderFactory factory)
        {
            m_providers[provider] = new KeyValuePair<string, DbProviderFactory>(invariantName, factory);
        }

        /// <summary>The GUID of the provider that works through the ADO.NET provider of that invariant name.</summary>
        public bool TryGetProvider(string invariantName, out Guid provider)
        {
            foreach (KeyValuePair<Guid, KeyValuePair<string, DbProviderFactory>> registered in m_providers)
                if (registered.Value.Key == invariantName)
                {
                    provider = registered.Key;
                    return true;
                }
            provider = Guid.Empty;
            return false;
        }

        internal DbProviderFactory GetFactory(Guid provider)
        {
            return m_providers[provider].Value;
        }
    }

    /// <summary>Makes connections through the host's registered providers.</summary>
    [Guid("e7c3f9a0-2b6d-4c81-9f45-7a0d8e2b6c14")]
    public class DataConnectionFactory
    {
        private readonly DataProviderManager m_providers;

        public DataConnectionFactory(DataProviderManager providers)
        {
            m_providers = providers;
        }

        public DataConnection CreateConnection(Guid provider, string connectionString)
        {
            return new DataConnection(m_providers.GetFactory(provider).CreateConnection(), connectionString);
        }
    }
}
