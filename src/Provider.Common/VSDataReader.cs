using System.Data;
using System.Data.Common;

namespace IBM.Data.Tools.Provider.Common
{
    /// <summary>
    /// The rows a VSCommand returned. They are read at once, so the command's connection is
    /// free for the next command whether or not the caller reads them.
    /// </summary>
    public class VSDataReader
    {
        private readonly DataTable m_rows = new DataTable();

        public VSDataReader(DbDataReader reader)
        {
            using (reader)
                m_rows.Load(reader);
        }

        public DbDataReader DbDataReaderInst
        {
            get { return m_rows.CreateDataReader(); }
        }
    }
}
