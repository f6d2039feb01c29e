using System.Data;
using System.Windows.Forms;

namespace IBM.Data.Tools.GUI.Designers
{
    /// <summary>
    /// The data view (68E2DA2F): a grid of the DataTable in UserData[0], or one grid for each
    /// table of a DataSet there. Columns flagged read-only or auto-increment by the handler stay
    /// so in the grid.
    /// </summary>
    public class DataViewDesigner : IBMVSDesigner
    {
        protected override IBMVSDesignerView[] CreateViews()
        {
            return new IBMVSDesignerView[] { new DataGridsView() };
        }

        /// <summary>The grids of the data.</summary>
        public class DataGridsView : IBMVSDesignerView
        {
            private readonly TabControl m_tabs = new TabControl { Dock = DockStyle.Fill };

            public DataGridsView()
            {
                Controls.Add(m_tabs);
            }

            /// <summary>The tables shown, one grid each.</summary>
            public DataTable[] Tables { get; private set; }

            public override void RefreshViewData()
            {
                object data = Designer.UserData[0];
                DataSet dataSet = data as DataSet;
                if (dataSet != null)
                {
                    Tables = new DataTable[dataSet.Tables.Count];
                    dataSet.Tables.CopyTo(Tables, 0);
                }
                else
                    Tables = new DataTable[] { (DataTable)data };
                m_tabs.TabPages.Clear();
                foreach (DataTable table in Tables)
                {
                    TabPage page = new TabPage(table.TableName);
                    page.Controls.Add(new DataGridView { Dock = DockStyle.Fill, DataSource = table });
                    m_tabs.TabPages.Add(page);
                }
            }
        }
    }
}
