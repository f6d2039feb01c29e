using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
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
            throw new NotSupportedException(GetType().Name + " has no object definitions");
        }

        public virtual void ExecuteDropObject(string schemaName, string routineName, string versionId)
        {
            throw new NotSupportedException(GetType().Name + " has no versions to drop");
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

        /// <summary>
        /// Where web services are deployed: the folder the setting DB2_WS_DEPLOY_PATH names, else
        /// DbExtension\WebServices under the user's temp folder. It stands in for the web server,
        /// which can't be had here: each service is the files deployment generates for it.
        /// </summary>
        public static string WebServiceDeployPath
        {
            get { return Environment.GetEnvironmentVariable("DB2_WS_DEPLOY_PATH") ?? Path.Combine(Path.GetTempPath(), "DbExtension", "WebServices"); }
        }

        /// <summary>An operation of a web service, or any call of a routine: its statement, with an @name marker for each of its parameters (name and SQL type).</summary>
        protected class WebServiceOperation
        {
            public string Name;
            public string Statement;
            public readonly List<KeyValuePair<string, string>> Parameters = new List<KeyValuePair<string, string>>();
            /// <summary>The parameters whose values the service fixes, with their values.</summary>
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        }

        /// <summary>The name of the web service made from an object: its name as an identifier, with Service after it.</summary>
        protected static string ServiceName(string objectName)
        {
            return Regex.Replace(SQLObjectListBuilder.UnquoteIdentifier(objectName), @"\W", "_") + "Service";
        }

        private static string Qualified(string schemaName, string objectName)
        {
            return SQLIdentifierFormatter.FormatModelIdentifier(SQLObjectListBuilder.UnquoteIdentifier(schemaName)) + "."
                + SQLIdentifierFormatter.FormatModelIdentifier(SQLObjectListBuilder.UnquoteIdentifier(objectName));
        }

        /// <summary>Select; for a table also insert, and update and delete by its primary key (by all its columns when it has none).</summary>
        protected List<WebServiceOperation> TableOperations(string schemaName, string objectName, bool table)
        {
            string qualified = Qualified(schemaName, objectName);
            List<WebServiceOperation> operations = new List<WebServiceOperation> { new WebServiceOperation { Name = "select", Statement = "SELECT * FROM " + qualified } };
            if (!table)
                return operations;
            WebServiceOperation insert = new WebServiceOperation { Name = "insert" }, update = new WebServiceOperation { Name = "update" }, delete = new WebServiceOperation { Name = "delete" };
            DataTable columns = GetDataTableDbObjectDetails(schemaName, objectName);
            DataRow[] keys = columns.Select("KEYSEQ > 0", "KEYSEQ");
            List<string> names = new List<string>(), sets = new List<string>(), conditions = new List<string>();
            foreach (DataRow column in columns.Rows)
            {
                KeyValuePair<string, string> parameter = new KeyValuePair<string, string>((string)column["COLNAME"], (string)column["TYPENAME"]);
                string condition = SQLIdentifierFormatter.FormatModelIdentifier(parameter.Key) + " = @" + parameter.Key;
                names.Add(SQLIdentifierFormatter.FormatModelIdentifier(parameter.Key));
                insert.Parameters.Add(parameter);
                update.Parameters.Add(parameter);
                if (keys.Length == 0 || Array.IndexOf(keys, column) >= 0)
                {
                    conditions.Add(condition);
                    delete.Parameters.Add(parameter);
                }
                else
                    sets.Add(condition);
            }
            insert.Statement = "INSERT INTO " + qualified + " (" + string.Join(", ", names) + ") VALUES (@" + string.Join(", @", insert.Parameters.ConvertAll(p => p.Key)) + ")";
            update.Statement = "UPDATE " + qualified + " SET " + string.Join(", ", sets.Count > 0 ? sets : conditions) + " WHERE " + string.Join(" AND ", conditions);
            delete.Statement = "DELETE FROM " + qualified + " WHERE " + string.Join(" AND ", conditions);
            operations.AddRange(new[] { insert, update, delete });
            return operations;
        }

        /// <summary>
        /// The call of a procedure (OUT parameters given as NULL), or of a scalar or table function,
        /// named by its specific name or name (also as DB2 names its own, in capitals), with its
        /// parameters.
        /// </summary>
        protected WebServiceOperation RoutineOperation(string schemaName, string routineName, bool procedure, bool table)
        {
            WebServiceOperation operation = new WebServiceOperation { Name = SQLObjectListBuilder.UnquoteIdentifier(routineName) };
            DataTable parameters = Query("SELECT r.ROUTINESCHEMA, r.ROUTINENAME, p.PARMNAME, p.TYPENAME, p.ROWTYPE FROM SYSCAT.ROUTINES r LEFT JOIN SYSCAT.ROUTINEPARMS p " +
                "ON p.ROUTINESCHEMA = r.ROUTINESCHEMA AND p.SPECIFICNAME = r.SPECIFICNAME WHERE r.ROUTINESCHEMA IN (@p0, LOWER(@p0)) " +
                "AND (r.SPECIFICNAME = @p1 OR r.ROUTINENAME IN (@p1, LOWER(@p1))) AND r.ROUTINETYPE = @p2 ORDER BY p.ORDINAL", SQLObjectListBuilder.UnquoteIdentifier(schemaName), operation.Name, procedure ? "P" : "F");
            if (parameters.Rows.Count == 0)
                throw new VSCommandException();
            List<string> arguments = new List<string>();
            foreach (DataRow parameter in parameters.Rows)
            {
                if (parameter["PARMNAME"] is DBNull)
                    continue;
                if (parameter["ROWTYPE"].ToString() == "O")
                {
                    if (procedure)
                        arguments.Add("NULL");
                    continue;
                }
                arguments.Add("@" + parameter["PARMNAME"]);
                operation.Parameters.Add(new KeyValuePair<string, string>((string)parameter["PARMNAME"], (string)parameter["TYPENAME"]));
            }
            string call = Qualified((string)parameters.Rows[0]["ROUTINESCHEMA"], (string)parameters.Rows[0]["ROUTINENAME"]) + "(" + string.Join(", ", arguments) + ")";
            operation.Statement = procedure ? "CALL " + call : table ? "SELECT * FROM " + call : "SELECT " + call + " FROM SYSIBM.SYSDUMMY1";
            return operation;
        }

        /// <summary>
        /// The operations of a data web service over the object of the folder (Tables, Views,
        /// Procedures, Functions; a table function when routineType is T), none without an object:
        /// NAME, STATEMENT and PARAMETERS ("name type" for each, separated by commas).
        /// </summary>
        public DataTable DataWebServiceOperations(string folder, string schemaName, string objectName, string routineType)
        {
            List<WebServiceOperation> operations = objectName == null ? new List<WebServiceOperation>()
                : folder == "Tables" || folder == "Views" ? TableOperations(schemaName, objectName, folder == "Tables")
                : new List<WebServiceOperation> { RoutineOperation(schemaName, objectName, folder == "Procedures", routineType == "T") };
            DataTable table = new DataTable("OPERATIONS");
            table.Columns.Add("NAME");
            table.Columns.Add("STATEMENT");
            table.Columns.Add("PARAMETERS");
            foreach (WebServiceOperation operation in operations)
                table.Rows.Add(operation.Name, operation.Statement, string.Join(", ", operation.Parameters.ConvertAll(p => p.Key + " " + p.Value)));
            return table;
        }

        /// <summary>
        /// Deploys the operations as a Microsoft (ASP.NET) web service: in its folder, NAME.asmx
        /// with a web method for each operation, and web.config with the connection.
        /// </summary>
        protected void WriteMSWebService(string serviceName, List<WebServiceOperation> operations)
        {
            string folder = Path.Combine(WebServiceDeployPath, serviceName);
            Directory.CreateDirectory(folder);
            StringBuilder code = new StringBuilder("<%@ WebService Language=\"C#\" Class=\"" + serviceName + "\" %>\nusing System.Configuration;\nusing System.Data;\n" +
                "using System.Web.Services;\nusing IBM.Data.DB2;\n\n[WebService(Namespace = \"http://tempuri.org/\")]\npublic class " + serviceName + " : WebService\n{\n");
            foreach (WebServiceOperation operation in operations)
            {
                code.Append("    [WebMethod]\n    public DataSet " + operation.Name + "(" + string.Join(", ", operation.Parameters.FindAll(p => !operation.Values.ContainsKey(p.Key)).ConvertAll(p => "string " + p.Key)) + ")\n    {\n" +
                    "        DB2Command command = new DB2Command(" + CSharpString(operation.Statement) + ", Connection());\n");
                foreach (KeyValuePair<string, string> parameter in operation.Parameters)
                    code.Append("        command.Parameters.Add(\"@" + parameter.Key + "\", " + (operation.Values.ContainsKey(parameter.Key)
                        ? CSharpString(operation.Values[parameter.Key]) : parameter.Key) + ");\n");
                code.Append("        DataSet result = new DataSet();\n        new DB2DataAdapter(command).Fill(result);\n        return result;\n    }\n\n");
            }
            code.Append("    private static DB2Connection Connection()\n    {\n        return new DB2Connection(ConfigurationManager.ConnectionStrings[\"DB2\"].ConnectionString);\n    }\n}\n");
            File.WriteAllText(Path.Combine(folder, serviceName + ".asmx"), code.ToString());
            XmlDocument config = new XmlDocument();
            config.LoadXml("<configuration><connectionStrings><add name=\"DB2\" providerName=\"IBM.Data.DB2\"/></connectionStrings></configuration>");
            ((XmlElement)config.SelectSingleNode("//add")).SetAttribute("connectionString", m_vsConn.DataConn.ConnString);
            config.Save(Path.Combine(folder, "web.config"));
        }

        /// <summary>The value as a C# string literal.</summary>
        private static string CSharpString(string value)
        {
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// Deploys the operations as an IBM (WORF) web service: its DADX file in the deploy
        /// folder's worf group, recorded for the connection with its endpoint, WSDL location, test
        /// page and the object it was made from (source: kind, schema, name, routine type).
        /// </summary>
        protected void WriteIBMWebService(string serviceName, List<WebServiceOperation> operations, params string[] source)
        {
            string folder = Path.Combine(WebServiceDeployPath, "worf");
            Directory.CreateDirectory(folder);
            XmlDocument dadx = new XmlDocument();
            XmlElement root = (XmlElement)dadx.AppendChild(dadx.CreateElement("DADX", "http://schemas.ibm.com/db2/dxx/dadx"));
            foreach (WebServiceOperation operation in operations)
            {
                XmlElement element = (XmlElement)root.AppendChild(dadx.CreateElement("operation", root.NamespaceURI));
                element.SetAttribute("name", operation.Name);
                string kindName = operation.Statement.StartsWith("SELECT") ? "query" : operation.Statement.StartsWith("CALL") ? "call" : "update";
                XmlElement kind = (XmlElement)element.AppendChild(dadx.CreateElement(kindName, root.NamespaceURI));
                kind.AppendChild(dadx.CreateElement("SQL_" + kindName, root.NamespaceURI)).InnerText = Regex.Replace(operation.Statement, @"@(\w+)", ":$1");
                foreach (KeyValuePair<string, string> parameter in operation.Parameters)
                {
                    XmlElement parameterElement = (XmlElement)kind.AppendChild(dadx.CreateElement("parameter", root.NamespaceURI));
                    parameterElement.SetAttribute("name", parameter.Key);
                    parameterElement.SetAttribute("type", parameter.Value);
                }
            }
            string file = Path.Combine(folder, serviceName + ".dadx");
            dadx.Save(file);
            string endpoint = new Uri(file).AbsoluteUri;
            Dictionary<string, string> properties = new Dictionary<string, string> { { CNLS.loadString("WEB_SERVICES_END_PT"), endpoint },
                { CNLS.loadString("WEB_SERVICES_WSDL_LOCN"), endpoint + "/WSDL" }, { "TestUrl", endpoint + "/TEST" }, { "source", string.Join("|", source) } };
            VSCache.Model.createMaster().SetVSSpecialObject(m_vsConn.WebServiceFolderProvider, serviceName, properties);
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
        /// Gives the command a parameter of a routine or operation: its name and direction, its
        /// SQL type as a DbType, and the value entered converted to that type (null as NULL).
        /// </summary>
        internal static void AddParameter(VSCommand command, string name, string sqlType, ParameterDirection direction, object value)
        {
            DbType dbType;
            Type type;
            switch (sqlType)
            {
                case "SMALLINT": dbType = DbType.Int16; type = typeof(short); break;
                case "INTEGER": dbType = DbType.Int32; type = typeof(int); break;
                case "BIGINT": dbType = DbType.Int64; type = typeof(long); break;
                case "DECIMAL": dbType = DbType.Decimal; type = typeof(decimal); break;
                case "DOUBLE": dbType = DbType.Double; type = typeof(double); break;
                case "DATE": dbType = DbType.Date; type = typeof(DateTime); break;
                default: dbType = DbType.String; type = typeof(string); break;
            }
            DbParameter parameter = command.DbCommandInst.CreateParameter();
            parameter.ParameterName = name;
            parameter.Direction = direction;
            parameter.Value = value == null || value is DBNull ? DBNull.Value : Convert.ChangeType(value, type);
            parameter.DbType = dbType;
            command.DbCommandInst.Parameters.Add(parameter);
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
