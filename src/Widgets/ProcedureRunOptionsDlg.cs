using System;
using System.Windows.Forms;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Provider.Package.Common;

namespace IBM.Data.Tools.Widgets
{
    /// <summary>
    /// Asks for the values of a routine's parameters and runs it: Run keeps the dialog open with
    /// the server's message (also in the output window) when the server refuses the run, and
    /// closes it with OK otherwise.
    /// </summary>
    public class ProcedureRunOptionsDlg : Form
    {
        private readonly ProcParamDataView m_widget;
        public readonly Button RunButton = new Button { Text = "Run", Dock = DockStyle.Bottom };
        public readonly Button CancelButton2 = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };

        /// <summary>A procedure, named by its unique name (specific name or signature).</summary>
        public ProcedureRunOptionsDlg(ProcParamDataView.MODE mode, VSConnection vsConn, string schemaName, string uniqueName, string nodeID)
            : this(new ProcParamDataView(mode, vsConn, schemaName, uniqueName, false), nodeID)
        {
        }

        /// <summary>A version of a z/OS native procedure, named by its specific name.</summary>
        public ProcedureRunOptionsDlg(ProcParamDataView.MODE mode, VSConnection vsConn, string schemaName, string specificName, string procName, string version)
            : this(new ProcParamDataView(mode, vsConn, schemaName, specificName, false), procName + " " + version)
        {
            m_widget.Version = version;
        }

        /// <summary>A function, scalar or table.</summary>
        public ProcedureRunOptionsDlg(ProcParamDataView.MODE mode, VSConnection vsConn, string schemaName, string uniqueName, bool scalar, bool table, string nodeID)
            : this(new ProcParamDataView(mode, vsConn, schemaName, uniqueName, table), nodeID)
        {
        }

        private ProcedureRunOptionsDlg(ProcParamDataView widget, string title)
        {
            m_widget = widget;
            Text = title;
            Width = 600;
            Height = 350;
            widget.Dock = DockStyle.Fill;
            Controls.Add(widget);
            Controls.Add(RunButton);
            Controls.Add(CancelButton2);
            CancelButton = CancelButton2;
            RunButton.Click += delegate
            {
                try
                {
                    m_widget.Run();
                    DialogResult = DialogResult.OK;
                }
                catch (Exception e)
                {
                    VSServiceProvider.OutputManagerInst.AddMessage(e.Message);
                    MessageBox.Show(e.Message, Text);
                }
            };
        }

        public ProcParamDataView ProcedureRuntOptionWidget
        {
            get { return m_widget; }
        }
    }
}
