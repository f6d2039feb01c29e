/*
 * Checks, without connecting, whether a connection string carries both a Server key and a Database
 * key.
 */
using System;
using System.Data.Common;

namespace IBM.Data.Tools.Utilities.Common
{
    public static class DB2ConnUtil
    {
        /// <summary>Whether the connection string names a server and a database.</summary>
        public static bool IsUsable(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
                return false;
            try
            {
                // The builder throws ArgumentException on malformed key=value syntax, which is
                // caught below and counted as unusable; its key lookup ignores case, so "server="
                // also counts.
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
                return builder.ContainsKey("Server") && builder.ContainsKey("Database");
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
