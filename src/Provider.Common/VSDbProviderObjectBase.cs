using System;
using System.Data;
using System.Data.Common;
using System.Xml;
using IBM.Data.Tools.db2vcmui.nongui.utilities;
using IBM.Data.Tools.Utilities.Common;

namespace IBM.Data.Tools.Provider.Common
{
    /// <summary>
    /// Base of the providers of a connection's folders (tables, views, routines, ...): each reads
    /// its objects from the server's catalog and changes them through the connection.
    /// </summary>
    public abstract class VSDbProviderObjectBase
    {
        protected readonly VSConnection m_vsConn;

        protected VSDbProviderObjectBase(VSConnection vsConn)
        {
            m_vsConn = vsConn;
        }

        public IDbConnection DbConnection
        {
            get { return m_vsConn.DbConnectionInst; }
        }

        /// <summary>The object's definition as XML, with its parts (columns, parameters, ...).</summary>
        public virtual string GetXmlDbObjectDetailsDeep(string schemaName, string objectName)
        {
            throw new NotImplementedException(GetType().Name + ": web services (issue 9)");
        }

        public virtual void ExecuteDropObject(string schemaName, string routineName, string versionId)
        {
            throw new NotImplementedException(GetType().Name + ": z/OS native procedures (issue 7)");
        }

        /// <summary>The clause that limits a SELECT to its first rows.</summary>
        public string GetSQLForMaxRowsSQL(int maxRows)
        {
            return "FETCH FIRST " + maxRows + " ROWS ONLY";
        }

        /// <summary>
        /// The columns of a table or view as the catalog describes them: COLNAME, TYPENAME,
        /// LENGTH, SCALE, NULLS, IDENTITY (Y), START and INCREMENT of an identity, KEYSEQ (the
        /// place in the primary key). The names may be given in quotes.
        /// </summary>
        public DataTable GetDataTableDbObjectDetails(string schemaName, string objectName)
        {
            return Query("SELECT c.COLNAME AS \"COLNAME\", c.TYPENAME AS \"TYPENAME\", c.LENGTH AS \"LENGTH\", c.SCALE AS \"SCALE\", " +
                "c.NULLS AS \"NULLS\", c.IDENTITY AS \"IDENTITY\", i.START AS \"START\", i.INCREMENT AS \"INCREMENT\", c.KEYSEQ AS \"KEYSEQ\", " +
                "c.\"default\" AS \"DEFAULT\" FROM SYSCAT.COLUMNS c LEFT JOIN SYSCAT.COLIDENTATTRIBUTES i " +
                "ON i.TABSCHEMA = c.TABSCHEMA AND i.TABNAME = c.TABNAME AND i.COLNAME = c.COLNAME " +
                "WHERE c.TABSCHEMA = @p0 AND c.TABNAME = @p1 ORDER BY c.COLNO",
                SQLObjectListBuilder.UnquoteIdentifier(schemaName), SQLObjectListBuilder.UnquoteIdentifier(objectName));
        }

        /// <summary>Runs a catalog query; the values are its parameters @p0, @p1, ...</summary>
        protected DataTable Query(string sql, params object[] values)
        {
            VSCommand command = m_vsConn.CreateCommand(sql);
            AddParameters(command, values);
            return command.GetDataTable();
        }

        /// <summary>Gives the command the values as its parameters @p0, @p1, ... (null as NULL).</summary>
        internal static void AddParameters(VSCommand command, params object[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                DbParameter parameter = command.DbCommandInst.CreateParameter();
                parameter.ParameterName = "p" + i;
                parameter.Value = values[i] ?? DBNull.Value;
                command.DbCommandInst.Parameters.Add(parameter);
            }
        }

        /// <summary>
        /// The definition of a table or view: a root element of the given kind named after the
        /// object, with a column element for each of its columns.
        /// </summary>
        protected XmlDocument ObjectDetailsXml(string kind, string schemaName, string objectName)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement(kind);
            root.SetAttribute("name", objectName);
            root.SetAttribute("schema", schemaName);
            doc.AppendChild(root);
            foreach (DataRow row in GetDataTableDbObjectDetails(schemaName, objectName).Rows)
            {
                XmlElement column = doc.CreateElement("column");
                foreach (DataColumn field in row.Table.Columns)
                    column.SetAttribute(field.ColumnName.ToLowerInvariant(), Convert.ToString(row[field]).Trim());
                root.AppendChild(column);
            }
            return doc;
        }

        /// <summary>
        /// The definition of a routine (P procedure, F function) named by its specific name, its
        /// name, or its signature name(types): its LANGUAGE first, then name, schema, specific
        /// name, definer, origin and number of result sets, its text and its parameters.
        /// </summary>
        protected string RoutineDetailsXml(string routineType, string schemaName, string key)
        {
            if (key.IndexOf('(') >= 0)
                key = key.Substring(0, key.IndexOf('(')).Trim();
            DataTable routine = Query("SELECT ROUTINENAME, SPECIFICNAME, DEFINER, LANGUAGE, ORIGIN, RESULT_SETS, TEXT FROM SYSCAT.ROUTINES " +
                "WHERE ROUTINESCHEMA = @p0 AND (SPECIFICNAME = @p1 OR ROUTINENAME = @p1) AND ROUTINETYPE = @p2", schemaName, key, routineType);
            if (routine.Rows.Count == 0)
                throw new VSCommandException();
            DataRow row = routine.Rows[0];
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement(routineType == "P" ? "procedure" : "function");
            doc.AppendChild(root);
            root.AppendChild(doc.CreateElement("LANGUAGE")).InnerText = (string)row["LANGUAGE"];
            root.SetAttribute("name", (string)row["ROUTINENAME"]);
            root.SetAttribute("schema", schemaName);
            root.SetAttribute("specificname", (string)row["SPECIFICNAME"]);
            root.SetAttribute("definer", (string)row["DEFINER"]);
            root.SetAttribute("origin", (string)row["ORIGIN"]);
            root.SetAttribute("resultsets", row["RESULT_SETS"].ToString());
            root.AppendChild(doc.CreateElement("text")).InnerText = (string)row["TEXT"];
            foreach (DataRow parameter in Query("SELECT PARMNAME, ORDINAL, ROWTYPE, TYPENAME FROM SYSCAT.ROUTINEPARMS WHERE ROUTINESCHEMA = @p0 AND SPECIFICNAME = @p1 ORDER BY ORDINAL",
                schemaName, row["SPECIFICNAME"]).Rows)
            {
                XmlElement element = doc.CreateElement("parameter");
                foreach (DataColumn column in parameter.Table.Columns)
                    element.SetAttribute(column.ColumnName.ToLowerInvariant(), parameter[column].ToString());
                root.AppendChild(element);
            }
            return doc.OuterXml;
        }

        /// <summary>Adds the node of a new object to the connection's explorer tree.</summary>
        protected void AddNode(string folder, string schemaName, string objectName)
        {
            m_vsConn.Hierarchy.AddObjectNode(folder, new System.Collections.Generic.Dictionary<string, object> { { "schemaName", schemaName }, { "nodeID", objectName } });
        }

        /// <summary>Has the connection's explorer tree list the folder again.</summary>
        protected void RefreshFolder(string folder)
        {
            m_vsConn.Hierarchy.RefreshFolder(folder);
        }

        /// <summary>Drops a routine (PROCEDURE or FUNCTION) named by its specific name, or by its signature name(types).</summary>
        protected void DropRoutine(string kind, string schemaName, string objectName)
        {
            m_vsConn.CreateCommand(objectName.IndexOf('(') < 0
                ? "DROP SPECIFIC " + kind + " " + SQLIdentifierFormatter.FormatModelIdentifier(schemaName) + "." + SQLIdentifierFormatter.FormatModelIdentifier(objectName)
                : "DROP " + kind + " " + SQLIdentifierFormatter.FormatModelIdentifier(schemaName) + "." + objectName).ExecuteCommand();
        }

        /// <summary>Drops a table or view.</summary>
        protected void DropObject(string kind, string schemaName, string objectName)
        {
            m_vsConn.CreateCommand("DROP " + kind + " " + SQLIdentifierFormatter.FormatModelIdentifier(schemaName) + "."
                + SQLIdentifierFormatter.FormatModelIdentifier(objectName)).ExecuteCommand();
        }
    }
}
