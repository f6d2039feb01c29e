// Stand-in for the host's reader over an ADO.NET DataTable.
using System.Data;

namespace Microsoft.VisualStudio.Data.AdoDotNet
{
    public class AdoDotNetDataTableReader : DataReader
    {
        private readonly DataTable m_table;
        private int m_row = -1;

        public AdoDotNetDataTableReader(DataTable dataTable)
        {
            m_table = dataTable;
        }

        public override bool Read()
        {
            return ++m_row < m_table.Rows.Count;
        }

        public override int ItemCount
        {
            get { return m_table.Columns.Count; }
        }

        public override string GetName(int index)
        {
            return m_table.Columns[index].ColumnName;
        }

        public override object GetItem(int index)
        {
            return m_table.Rows[m_row][index];
        }

        public override void Close()
        {
            m_row = m_table.Rows.Count;
        }
    }
}
