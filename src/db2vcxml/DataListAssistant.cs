/*
 * SetConnection must be called before either list is requested, since both lookups go through the
 * stored connection.
 */
using System.Collections.Generic;
using System.Data;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.db2vcxml
{
    /// <summary>
    /// Gives a wizard the lists it offers: the connection's tables and their columns.
    /// </summary>
    public class DataListAssistant
    {
        private VSConnection m_vsConn;

        public void SetConnection(VSConnection vsConn)
        {
            m_vsConn = vsConn;
        }

        /// <summary>The tables and views as schema.name.</summary>
        public List<string> GetTables()
        {
            List<string> tables = new List<string>();
            // Reads SYSCAT.TABLES, sorted by schema and then by name, and joins each pair unquoted
            // with a dot; e.g. ADMIN and EMP give "ADMIN.EMP".
            foreach (DataRow row in m_vsConn.CreateCommand("SELECT TABSCHEMA, TABNAME FROM SYSCAT.TABLES ORDER BY TABSCHEMA, TABNAME").GetDataTable().Rows)
                tables.Add(row[0] + "." + row[1]);
            return tables;
        }

        public List<string> GetColumns(string schemaName, string tableName)
        {
            List<string> columns = new List<string>();
            // Column names come from the COLNAME field of the provider's detail table, in that
            // table's row order.
            foreach (DataRow row in m_vsConn.TablesFolderProvider.GetDataTableDbObjectDetails(schemaName, tableName).Rows)
                columns.Add((string)row["COLNAME"]);
            return columns;
        }
    }
}
