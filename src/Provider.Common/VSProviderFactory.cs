using System;
using System.Data.Common;
using IBM.Data.DB2;
using IBM.Data.Tools.Provider.Package.Common;

namespace IBM.Data.Tools.Provider.Common
{
    public class VSProviderFactory
    {
        public VSProviderFactory()
        {
        }

        /// <summary>
        /// Opens a connection through the provider the invariant name names, and enters it in the
        /// explorer's list of connections under the name the explorer shows (server.database).
        /// </summary>
        public VSConnection CreateConnection(string connectionString, string invariantName)
        {
            if (invariantName != "IBM.Data.DB2")
                throw new VSConnectionException("No provider for " + invariantName);
            DB2Connection connection = new DB2Connection(connectionString);
            connection.Open();
            string connectionName = connection.DataSource.Split(':')[0] + "." + connection.Database;
            VSServiceProvider.AddToVSCache(connectionString, invariantName, connectionName);
            return new VSConnection(connection, invariantName, connectionName);
        }

        public static bool isZOSFeatureSupported(DB2Connection connection, string feature)
        {
            throw new NotImplementedException("tables and views (issue 4)");
        }

        public static string getSchemaFilter(string connString, ConnFilterInfo filterInfo)
        {
            throw new NotImplementedException("XML schemas (issue 10)");
        }

        public static string addMultipleSchFiltering(string columnName, string filterCondition, string[] schemas, bool isAS400, bool excludeSystemSchemas, DbConnection connection)
        {
            throw new NotImplementedException("XML schemas (issue 10)");
        }
    }
}
