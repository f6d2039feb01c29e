// Stand-in for the DB2 client provider's connection. It takes a DB2 connection string
// (Server=host:port;Database=...;UID=...;PWD=...) and hands the work on to the DB2 replacement,
// a PostgreSQL server, through Npgsql. The platform the server reports comes from the
// replacement's own keyword Platform (OS390 or AS400; LUW when absent).
using System;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace IBM.Data.DB2
{
    public sealed class DB2Connection : DbConnection
    {
        private readonly NpgsqlConnection m_inner = new NpgsqlConnection();
        private string m_connectionString = "";
        private string m_database = "";
        private string m_platform = "";

        public DB2Connection()
        {
        }

        public DB2Connection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>The replacement's connection, for the provider's commands.</summary>
        public NpgsqlConnection InnerConnection
        {
            get { return m_inner; }
        }

        public override string ConnectionString
        {
            get { return m_connectionString; }
            set
            {
                DbConnectionStringBuilder db2 = new DbConnectionStringBuilder { ConnectionString = value ?? "" };
                NpgsqlConnectionStringBuilder pg = new NpgsqlConnectionStringBuilder();
                string server = Get(db2, "Server") ?? "localhost:50000";
                int colon = server.LastIndexOf(':');
                pg.Host = colon < 0 ? server : server.Substring(0, colon);
                pg.Port = colon < 0 ? 50000 : int.Parse(server.Substring(colon + 1));
                m_database = Get(db2, "Database") ?? "SAMPLE";
                pg.Database = m_database;
                pg.Username = Get(db2, "UID") ?? Get(db2, "User ID");
                pg.Password = Get(db2, "PWD") ?? Get(db2, "Password");
                m_platform = (Get(db2, "Platform") ?? "").ToUpperInvariant();
                m_inner.ConnectionString = pg.ConnectionString;
                m_connectionString = value ?? "";
            }
        }

        private static string Get(DbConnectionStringBuilder builder, string key)
        {
            object value;
            return builder.TryGetValue(key, out value) ? value.ToString() : null;
        }

        public override string Database
        {
            get { return m_database; }
        }

        public override string DataSource
        {
            get { return m_inner.Host + ":" + m_inner.Port; }
        }

        /// <summary>The product and version in DB2's form: SQL (LUW), DSN (z/OS) or QSQ (iSeries).</summary>
        public override string ServerVersion
        {
            // The string is fixed by the Platform keyword alone and the server is never asked,
            // unlike the IBM provider, which reports the version of the server it is connected to.
            get
            {
                if (m_platform == "OS390")
                    return "DSN09015";
                if (m_platform == "AS400")
                    return "QSQ06010";
                return "SQL09050";
            }
        }

        public override ConnectionState State
        {
            get { return m_inner.State; }
        }

        public override void Open()
        {
            m_inner.Open();
        }

        public override void Close()
        {
            m_inner.Close();
        }

        public override void ChangeDatabase(string databaseName)
        {
            m_inner.ChangeDatabase(databaseName);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return m_inner.BeginTransaction(isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new DB2Command(this);
        }

        /// <summary>
        /// The "Columns" collection: a COLUMN_NAME row for each column of the tables that the
        /// restrictions (catalog, schema, table, column; names may be in quotes) leave, in
        /// column order. Other collections are the replacement's own.
        /// </summary>
        public override DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            if (string.Compare(collectionName, "Columns", true) != 0)
                return m_inner.GetSchema(collectionName, restrictionValues);
            NpgsqlCommand command = m_inner.CreateCommand();
            // Only four columns come back (TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME, DATA_TYPE),
            // fewer than the IBM provider's Columns collection holds. DATA_TYPE carries
            // PostgreSQL's type names from information_schema, such as character varying, rather
            // than DB2's, such as VARCHAR.
            command.CommandText = "SELECT table_schema AS \"TABLE_SCHEMA\", table_name AS \"TABLE_NAME\", column_name AS \"COLUMN_NAME\", data_type AS \"DATA_TYPE\" " +
                "FROM information_schema.columns WHERE (@schema IS NULL OR table_schema = @schema) AND (@table IS NULL OR table_name = @table) " +
                "AND (@column IS NULL OR column_name = @column) ORDER BY table_schema, table_name, ordinal_position";
            string[] names = { "catalog", "schema", "table", "column" };
            for (int i = 1; i < names.Length; i++)
            {
                string value = restrictionValues != null && restrictionValues.Length > i ? restrictionValues[i] : null;
                command.Parameters.Add(new NpgsqlParameter(names[i], NpgsqlTypes.NpgsqlDbType.Text) { Value = value == null ? (object)DBNull.Value : value.Trim('"') });
            }
            DataTable columns = new DataTable("Columns");
            using (DbDataReader reader = command.ExecuteReader())
                columns.Load(reader);
            return columns;
        }

        protected override DbProviderFactory DbProviderFactory
        {
            get { return DB2Factory.Instance; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
