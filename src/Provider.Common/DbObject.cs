/*
 * Holds a VSCommand and reads its rows as a DataTable whenever asked.
 */
using System.Data;

namespace IBM.Data.Tools.Provider.Common
{
    /// <summary>A catalog object, read by its command.</summary>
    public class DbObject
    {
        private readonly VSCommand m_command;

        public DbObject(VSCommand command)
        {
            m_command = command;
        }

        /// <summary>
        /// Each call runs the command again through VSCommand.GetDataTable.
        /// </summary>
        public DataTable GetDataTable()
        {
            return m_command.GetDataTable();
        }
    }
}
