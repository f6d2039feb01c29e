using System;
using System.Data;
using System.Data.Common;

namespace IBM.Data.Tools.Provider.Common
{
    /// <summary>
    /// A command on a connection of the explorer. What the server refuses reaches the caller as a
    /// VSCommandException.
    /// </summary>
    public class VSCommand
    {
        private readonly VSConnection m_vsConn;
        private readonly DbCommand m_command;

        public VSCommand(VSConnection vsConn, DbCommand command)
        {
            m_vsConn = vsConn;
            m_command = command;
        }

        public DbCommand DbCommandInst
        {
            get { return m_command; }
        }

        public DataTable GetDataTable()
        {
            return Run(() =>
            {
                DataTable table = new DataTable();
                using (DbDataReader reader = m_command.ExecuteReader())
                    table.Load(reader);
                return table;
            });
        }

        /// <summary>
        /// The option says how the connection is used; each command of the explorer runs on the
        /// connection's one open connection, so every option reads the same rows.
        /// </summary>
        public DataTable GetDataTable(VSTransactionOption option)
        {
            return GetDataTable();
        }

        public VSDataReader ExecuteReader()
        {
            return Run(() => new VSDataReader(m_command.ExecuteReader()));
        }

        public void ExecuteCommand()
        {
            Run(m_command.ExecuteNonQuery);
        }

        private static T Run<T>(Func<T> command)
        {
            try
            {
                return command();
            }
            catch (DbException e)
            {
                throw new VSCommandException(e);
            }
        }
    }
}
