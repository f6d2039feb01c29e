// Stand-in for the DB2 client provider's command: it hands the statement on to the DB2
// replacement, after DB2Statements has turned what only DB2 knows into what the replacement runs.
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Npgsql;

namespace IBM.Data.DB2
{
    public sealed class DB2Command : DbCommand
    {
        private readonly NpgsqlCommand m_inner;
        private DB2Connection m_connection;

        public DB2Command(DB2Connection connection)
        {
            m_connection = connection;
            m_inner = connection.InnerConnection.CreateCommand();
        }

        public override string CommandText { get; set; }

        public override int CommandTimeout
        {
            get { return m_inner.CommandTimeout; }
            set { m_inner.CommandTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return m_inner.CommandType; }
            set { m_inner.CommandType = value; }
        }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource
        {
            get { return m_inner.UpdatedRowSource; }
            set { m_inner.UpdatedRowSource = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return m_connection; }
            set { m_connection = (DB2Connection)value; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return m_inner.Parameters; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return m_inner.Transaction; }
            set { m_inner.Transaction = (NpgsqlTransaction)value; }
        }

        public override void Cancel()
        {
            m_inner.Cancel();
        }

        /// <summary>
        /// Prepare does nothing in this stub, unlike the IBM provider, which prepares the statement
        /// on the server.
        /// </summary>
        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return m_inner.CreateParameter();
        }

        private NpgsqlCommand Translated()
        {
            m_inner.CommandText = CommandType == CommandType.Text ? DB2Statements.Translate(CommandText) : CommandText;
            Match call = Regex.Match(m_inner.CommandText, @"^\s*CALL\s+(""[^""]+""|\w+)\s*\.\s*(""[^""]+""|\w+)(\s*\(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (call.Success && m_connection.ServerVersion.StartsWith("DSN") && CreateVersion(call.Groups[1].Value.Trim('"'), call.Groups[2].Value.Trim('"')))
                m_inner.CommandText = "CALL pg_temp." + call.Groups[2].Value + call.Groups[3].Value;
            return m_inner;
        }

        /// <summary>
        /// z/OS runs the version of a native procedure that CURRENT ROUTINE VERSION names, when the
        /// procedure has one by that name: when it is not the active one, the replacement makes it
        /// in the session's own schema to be called there.
        /// </summary>
        private bool CreateVersion(string schema, string name)
        {
            NpgsqlCommand version = new NpgsqlCommand("SELECT pgtext FROM sysibm.sysroutineversions WHERE routineschema = @s AND routinename = @n " +
                "AND version = current_setting('db2.routine_version', true) AND active = 'N'", m_inner.Connection, m_inner.Transaction);
            version.Parameters.AddWithValue("s", schema);
            version.Parameters.AddWithValue("n", name);
            string text = version.ExecuteScalar() as string;
            if (text == null)
                return false;
            version.CommandText = Regex.Replace(text, @"(CREATE\s+OR\s+REPLACE\s+PROCEDURE\s+)(?:""[^""]+""|\w+)\s*\.\s*", "$1pg_temp.", RegexOptions.IgnoreCase);
            version.ExecuteNonQuery();
            return true;
        }

        public override int ExecuteNonQuery()
        {
            return Translated().ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            return Translated().ExecuteScalar();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return Translated().ExecuteReader(behavior);
        }
    }

    /// <summary>Fills data sets through DB2 commands.</summary>
    public sealed class DB2DataAdapter : DbDataAdapter
    {
    }

    /// <summary>Makes the provider's connections and data adapters.</summary>
    public sealed class DB2Factory : DbProviderFactory
    {
        /// <summary>
        /// This factory makes only connections and data adapters. CreateCommand, CreateParameter
        /// and the rest keep DbProviderFactory's defaults, which give null, whereas IBM's
        /// DB2Factory makes DB2 objects for them.
        /// </summary>
        public static readonly DB2Factory Instance = new DB2Factory();

        public override DbConnection CreateConnection()
        {
            return new DB2Connection();
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new DB2DataAdapter();
        }
    }
}
