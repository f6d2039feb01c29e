using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Windows.Forms;
using IBM.Data.Tools.db2vcmui.gui;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.GUI.Dialogs
{
    /// <summary>
    /// Invokes an operation of a data web service: the operations are read from the service's
    /// WSDL location, the one chosen is carried out on the connection with the values entered
    /// (converted to the parameters' types, a DATE bound as a date), and its result is shown.
    /// The values grid lists the operation's parameters and takes no new rows.
    /// </summary>
    public class webServiceInvocationDlgWindow : Form
    {
        public readonly ComboBox OperationBox = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        public readonly DataTable Values = new DataTable("Values");
        public readonly DataGridView ResultGrid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true };
        public readonly Button InvokeButton = new Button { Text = "Invoke", Dock = DockStyle.Bottom };
        private DataTable m_operations;

        public webServiceInvocationDlgWindow()
        {
            Text = "Invoke web service";
            Width = 600;
            Height = 450;
            Values.Columns.Add("Name").ReadOnly = true;
            Values.Columns.Add("Type").ReadOnly = true;
            Values.Columns.Add("Value");
            Controls.Add(ResultGrid);
            Controls.Add(new DataGridView { Dock = DockStyle.Top, Height = 120, DataSource = Values, AllowUserToAddRows = false });
            Controls.Add(OperationBox);
            Controls.Add(InvokeButton);
            Button close = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            Controls.Add(close);
            CancelButton = close;
            OperationBox.SelectedIndexChanged += delegate
            {
                Values.Rows.Clear();
                foreach (string parameter in ((string)m_operations.Rows[OperationBox.SelectedIndex]["PARAMETERS"]).Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries))
                    Values.Rows.Add(parameter.Substring(0, parameter.IndexOf(' ')), parameter.Substring(parameter.IndexOf(' ') + 1), null);
            };
            InvokeButton.Click += delegate { InvokeOperation(); };
            Load += delegate
            {
                using (FileStream definition = File.OpenRead(new Uri(wsURL).LocalPath))
                    m_operations = DWSUtility.ReadBinary(definition).Tables[0];
                foreach (DataRow operation in m_operations.Rows)
                    OperationBox.Items.Add(operation["NAME"]);
                if (OperationBox.Items.Count > 0)
                    OperationBox.SelectedIndex = 0;
            };
        }

        public VSConnection vsConn;

        public string wsURL;

        /// <summary>Carries out the chosen operation; what the server refuses is shown with its message.</summary>
        public void InvokeOperation()
        {
            VSCommand command = vsConn.CreateCommand((string)m_operations.Rows[OperationBox.SelectedIndex]["STATEMENT"]);
            try
            {
                foreach (DataRow value in Values.Rows)
                    if (!(value["Name"] is DBNull))
                        VSDbProviderObjectBase.AddParameter(command, (string)value["Name"], (string)value["Type"], ParameterDirection.Input, value["Value"]);
                ResultGrid.DataSource = command.GetDataTable();
            }
            catch (Exception e)
            {
                if (!(e is DbException || e is FormatException))
                    throw;
                MessageBox.Show(e.Message, Text);
            }
        }
    }
}
