using System.Data.Common;

namespace IBM.Data.Tools.Provider.Common
{
    /// <summary>
    /// The connection's filter settings, given as keywords of the connection string
    /// (SchemaFilter, XmlSchemaFilter, DiscoverResultSets, ExcludeSystemSchemas). A filter is a
    /// condition on the schema column, such as "LIKE 'DB2%'"; empty means no filter.
    /// </summary>
    public class ConnFilterInfo
    {
        private readonly DbConnectionStringBuilder m_keywords;

        public ConnFilterInfo(string connectionString)
        {
            m_keywords = new DbConnectionStringBuilder { ConnectionString = connectionString };
        }

        public bool DiscoverResultSets
        {
            get { return Keyword("DiscoverResultSets", "true").ToLowerInvariant() == "true"; }
        }

        public string SchemaFilter
        {
            get { return Keyword("SchemaFilter", ""); }
        }

        public string XmlSchemaFilter
        {
            get { return Keyword("XmlSchemaFilter", ""); }
        }

        public bool ExcludeSystemSchemas
        {
            get { return Keyword("ExcludeSystemSchemas", "true").ToLowerInvariant() == "true"; }
        }

        private string Keyword(string key, string defaultValue)
        {
            object value;
            return m_keywords.TryGetValue(key, out value) ? value.ToString() : defaultValue;
        }
    }
}
