using System;
using System.Data;
using System.Data.Common;
using System.Text;
using IBM.Data.Tools.IBMObjects;
using Microsoft.VisualStudio.Data;

namespace IBM.Data.Tools.Provider.Common
{
    /// <summary>
    /// An open connection of the explorer: the provider's DbConnection, what the designers know
    /// of it (DataConn), the server's features, and the providers of its folders.
    /// </summary>
    public class VSConnection
    {
        private readonly DbConnection m_dbConnection;
        private readonly string m_invariantName;
        private readonly DataConn m_dataConn;
        private readonly ProviderFeatureList m_features;
        private readonly ConnFilterInfo m_filters;
        private VSTable m_tables;
        private VSView m_views;
        private VSProc m_procedures;
        private VSFunc m_functions;
        private VSWebService m_webServices;

        public VSConnection(DbConnection dbConnection, string invariantName, string connectionName)
        {
            m_dbConnection = dbConnection;
            m_invariantName = invariantName;
            m_dataConn = new DataConn(this, connectionName);
            m_features = new ProviderFeatureList(m_dataConn);
            m_filters = new ConnFilterInfo(dbConnection.ConnectionString);
        }

        /// <summary>The explorer tree of the connection, handed in by the host.</summary>
        public DataViewHierarchyAccessor Hierarchy { get; set; }

        public DataConn DataConn
        {
            get { return m_dataConn; }
        }

        public DbConnection DbConnectionInst
        {
            get { return m_dbConnection; }
        }

        public string InvariantName
        {
            get { return m_invariantName; }
        }

        public ConnFilterInfo ConnFilterInfo
        {
            get { return m_filters; }
        }

        public ProviderFeatureList ListOfFeatures
        {
            get { return m_features; }
        }

        public string CurrentSchema
        {
            get { return Convert.ToString(CreateCommand("SELECT CURRENT_SCHEMA FROM SYSIBM.SYSDUMMY1").DbCommandInst.ExecuteScalar()).Trim(); }
        }

        public string DefaultUserID
        {
            get { return m_dataConn.UserName; }
        }

        public VSTable TablesFolderProvider
        {
            get { return m_tables ?? (m_tables = new VSTable(this)); }
        }

        public VSView ViewsFolderProvider
        {
            get { return m_views ?? (m_views = new VSView(this)); }
        }

        public VSProc ProceduresFolderProvider
        {
            get { return m_procedures ?? (m_procedures = new VSProc(this)); }
        }

        public VSFunc FuncFolderProvider
        {
            get { return m_functions ?? (m_functions = new VSFunc(this)); }
        }

        public VSTrigger TriggerObjectProvider
        {
            get { return new VSTrigger(this); }
        }

        public VSIndex IndexObjectProvider
        {
            get { return new VSIndex(this); }
        }

        public VSPrivilege PrivilegeRoutineObjectProvider
        {
            get { return new VSPrivilege(this); }
        }

        public VSWebService WebServiceFolderProvider
        {
            get { return m_webServices ?? (m_webServices = new VSWebService(this)); }
        }

        public IBMWebServiceProvider IBMWebServiceProvider
        {
            get { return new IBMWebServiceProvider(this); }
        }

        /// <summary>
        /// The connection as the designers and wizards receive it.
        /// </summary>
        public string GetXml()
        {
            StringBuilder xml = new StringBuilder();
            using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(xml, new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("connection");
                writer.WriteAttributeString("name", m_dataConn.ConnectionName);
                writer.WriteAttributeString("connectionString", m_dbConnection.ConnectionString);
                writer.WriteAttributeString("invariantName", m_invariantName);
                writer.WriteAttributeString("platform", m_dataConn.DbPlatformName);
                writer.WriteAttributeString("serverVersion", m_dataConn.ServerVersion);
                writer.WriteEndElement();
            }
            return xml.ToString();
        }

        /// <summary>
        /// The same GUID for every connection to the same database with the same string.
        /// </summary>
        public string GetConnGuid()
        {
            return VSProviderUtil.GetConnGuidFromConnStr(m_dbConnection.ConnectionString);
        }

        public bool IsFeatureSupported(ProviderFeature feature)
        {
            return m_features.IsFeatureSupported(feature);
        }

        public VSCommand CreateCommand(string commandText)
        {
            return CreateCommand(commandText, CommandType.Text);
        }

        public VSCommand CreateCommand(string commandText, CommandType commandType)
        {
            if (m_dbConnection.State != ConnectionState.Open)
                m_dbConnection.Open();
            DbCommand command = m_dbConnection.CreateCommand();
            command.CommandText = commandText;
            command.CommandType = commandType;
            return new VSCommand(this, command);
        }

        public VSDataAdapter CreateDataAdapter(VSCommand command)
        {
            DbDataAdapter adapter = DbProviderFactories.GetFactory(m_dbConnection).CreateDataAdapter();
            adapter.SelectCommand = command.DbCommandInst;
            return new VSDataAdapter(adapter);
        }

        /// <summary>
        /// Runs the statements of the script one after the other, each ended by
        /// Core.StatementSeparator, and stops at the first the server refuses.
        /// </summary>
        /// <returns>The server's message for the refused statement, or an empty string.</returns>
        public string ExecuteScript(string script)
        {
            foreach (string statement in script.Split(new string[] { Core.StatementSeparator }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (statement.Trim().Length == 0)
                    continue;
                string error = ExecuteScriptNative(statement);
                if (error.Length > 0)
                    return error;
            }
            return "";
        }

        /// <summary>
        /// Runs the script as ExecuteScript does, in one transaction: when the server refuses a
        /// statement, what the statements before it did is undone.
        /// </summary>
        public string ExecuteScriptInTransaction(string script)
        {
            if (m_dbConnection.State != ConnectionState.Open)
                m_dbConnection.Open();
            using (DbTransaction transaction = m_dbConnection.BeginTransaction())
            {
                string error = ExecuteScript(script);
                if (error.Length > 0)
                    transaction.Rollback();
                else
                    transaction.Commit();
                return error;
            }
        }

        /// <summary>
        /// The script runs as ExecuteScript runs it; the configuration (deploy options of the
        /// designer) is not needed by the server.
        /// </summary>
        public string ExecuteScript(string script, string configXml)
        {
            return ExecuteScript(script);
        }

        /// <summary>
        /// Sends the script to the server as one statement, as written but for a statement
        /// separator at its end (a routine body keeps its own ";").
        /// </summary>
        /// <returns>The server's message, or an empty string when it ran.</returns>
        public string ExecuteScriptNative(string script)
        {
            script = script.Trim();
            if (script.EndsWith(Core.StatementSeparator))
                script = script.Substring(0, script.Length - Core.StatementSeparator.Length);
            try
            {
                CreateCommand(script).ExecuteCommand();
                return "";
            }
            catch (DbException e)
            {
                return e.Message;
            }
        }
    }
}
