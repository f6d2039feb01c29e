using System;
using System.Data;
using System.Windows.Forms;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Provider.Package.Common;

namespace IBM.Data.Tools.Widgets
{
    /// <summary>
    /// The definition of a procedure's result sets: one grid of columns (NAME, TYPE) per result
    /// set. Derive fills it from a run of the procedure; OK keeps it for the result-set nodes.
    /// </summary>
    public class ResultsetDefdlg : Form
    {
        public readonly TabControl ResultSets = new TabControl { Dock = DockStyle.Fill };
        public readonly Button DeriveButton = new Button { Text = "Derive", Dock = DockStyle.Bottom };
        public readonly Button OkButton = new Button { Text = "OK", Dock = DockStyle.Bottom };
        public readonly Button CancelButton2 = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
        private DataSet m_definition;
        private VSConnection m_vsConn;
        private string m_schema;
        private string m_procedure;

        public ResultsetDefdlg()
        {
            Width = 600;
            Height = 400;
            Controls.Add(ResultSets);
            Controls.Add(DeriveButton);
            Controls.Add(OkButton);
            Controls.Add(CancelButton2);
            CancelButton = CancelButton2;
            DeriveButton.Click += delegate
            {
                try
                {
                    m_definition = m_vsConn.ProceduresFolderProvider.DeriveResultSetsDS(m_schema, m_procedure);
                    Show(m_definition);
                }
                catch (Exception e)
                {
                    VSServiceProvider.OutputManagerInst.AddMessage(e.Message);
                    MessageBox.Show(e.Message, Text);
                }
            };
            OkButton.Click += delegate
            {
                m_vsConn.ProceduresFolderProvider.KeepResultSetDefinition(m_schema, m_procedure, m_definition);
                DialogResult = DialogResult.OK;
            };
        }

        /// <summary>The definition shown: what the dialog was opened with, or what Derive found.</summary>
        public DataSet Definition
        {
            get { return m_definition; }
        }

        /// <param name="ds">The definition to start from.</param>
        /// <param name="cmd">The command that runs the procedure to derive its result sets.</param>
        public void Initialize(DataSet ds, VSCommand cmd, string schemaName, string routineName, string specificName, VSConnection vsConn, string connectionXml)
        {
            m_vsConn = vsConn;
            m_schema = schemaName;
            m_procedure = specificName;
            m_definition = ds;
            Text = schemaName + "." + routineName;
            Show(ds);
        }

        private void Show(DataSet ds)
        {
            ResultSets.TabPages.Clear();
            foreach (DataTable table in ds.Tables)
            {
                TabPage page = new TabPage(table.TableName);
                page.Controls.Add(new DataGridView { Dock = DockStyle.Fill, DataSource = table });
                ResultSets.TabPages.Add(page);
            }
        }
    }
}
