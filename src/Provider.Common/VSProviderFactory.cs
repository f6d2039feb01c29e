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

        /// <summary>
        /// Whether a z/OS server has the feature (named as the ProviderFeature in capitals): the
        /// XML schema repository and its objects come with DB2 9 for z/OS.
        /// </summary>
        public static bool isZOSFeatureSupported(DB2Connection connection, string feature)
        {
            string version = connection.ServerVersion;
            bool xmlSchemas = feature == "PROVIDER_FEATURE_XML_SCHEMA" || feature == "SUPPORTSZOSXSROBJECTS";
            return xmlSchemas && version.StartsWith("DSN") && int.Parse(version.Substring(3, 2)) >= 9;
        }

        /// <summary>The schemas the connection's schema filter names, separated by commas; empty without a filter.</summary>
        public static string getSchemaFilter(string connString, ConnFilterInfo filterInfo)
        {
            return string.Join(",", filterInfo.SchemaFilter.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// Adds to the condition a WHERE clause that keeps the rows whose column is one of the
        /// schemas (upper-cased on iSeries, which keeps names so) and, when asked, leaves out the
        /// system schemas (SYS...).
        /// </summary>
        public static string addMultipleSchFiltering(string columnName, string filterCondition, string[] schemas, bool isAS400, bool excludeSystemSchemas, DbConnection connection)
        {
            string[] literals = new string[schemas.Length];
            for (int i = 0; i < schemas.Length; i++)
                literals[i] = "'" + (isAS400 ? schemas[i].ToUpperInvariant() : schemas[i]).Trim().Replace("'", "''") + "'";
            return filterCondition + " WHERE " + columnName + " IN (" + string.Join(", ", literals) + ")"
                + (excludeSystemSchemas ? " AND UPPER(" + columnName + ") NOT LIKE 'SYS%'" : "");
        }
    }
}
