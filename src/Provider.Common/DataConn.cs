using System.Data.Common;
using IBM.Data.Tools.IBMObjects;

namespace IBM.Data.Tools.Provider.Common
{
    /// <summary>
    /// The connection as the designers see it: its name in the explorer and what the DB2
    /// connection string and the server say about it. It is the parent of the objects the
    /// designers open.
    /// </summary>
    public class DataConn : Core
    {
        private readonly VSConnection m_vsConn;
        private readonly DbConnectionStringBuilder m_keywords;

        public DataConn(VSConnection vsConn, string connectionName)
        {
            m_vsConn = vsConn;
            m_keywords = new DbConnectionStringBuilder { ConnectionString = vsConn.DbConnectionInst.ConnectionString };
            ConnectionName = connectionName;
            Name = connectionName;
        }

        public VSConnection VsConnInst
        {
            get { return m_vsConn; }
        }

        public string ConnectionName { get; set; }

        public string ConnString
        {
            get { return m_vsConn.DbConnectionInst.ConnectionString; }
        }

        public string InvariantName
        {
            get { return m_vsConn.InvariantName; }
        }

        /// <summary>
        /// UW (Linux, Unix and Windows), OS390 (z/OS) or AS400 (iSeries), from the product the
        /// server reports.
        /// </summary>
        public string DbPlatformName
        {
            get
            {
                string version = ServerVersion;
                if (version.StartsWith("DSN"))
                    return "OS390";
                if (version.StartsWith("QSQ"))
                    return "AS400";
                return "UW";
            }
        }

        public string ServerPlatform
        {
            get { return DbPlatformName; }
        }

        public string ServerVersion
        {
            get { return m_vsConn.DbConnectionInst.ServerVersion; }
        }

        public string ServerName
        {
            get { return Keyword("Server"); }
        }

        public string DatabaseAliasName
        {
            get { return m_vsConn.DbConnectionInst.Database; }
        }

        public string UserName
        {
            get { return Keyword("UID"); }
        }

        public string Password
        {
            get { return Keyword("PWD"); }
        }

        private string Keyword(string key)
        {
            object value;
            return m_keywords.TryGetValue(key, out value) ? value.ToString() : "";
        }
    }
}
