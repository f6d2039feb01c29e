using System;
using System.Data;
using System.Windows.Forms;
using IBM.Data.Tools.IBMObjects;

namespace IBM.Data.Tools.GUI.Designers
{
    /// <summary>
    /// The table designer (660CCF19) on a TableObj: the table's columns (name, type, length,
    /// scale, nullable, key, identity) in a grid. A new table takes the default name handed in
    /// UserData[2]; an opened table is shown as stored and is not saved again.
    /// </summary>
    public class TableDesigner : IBMVSDesigner
    {
        protected override IBMVSDesignerView[] CreateViews()
        {
            return new IBMVSDesignerView[] { new TableView() };
        }

        public class TableView : ObjectDesignerView
        {
            public readonly DataTable Columns = new DataTable("Columns");

            public TableView() : this(new DataGridView())
            {
            }

            private TableView(DataGridView grid) : base(grid)
            {
                Columns.Columns.Add("Name", typeof(string));
                Columns.Columns.Add("Type", typeof(string));
                Columns.Columns.Add("Length", typeof(int)).DefaultValue = 0;
                Columns.Columns.Add("Scale", typeof(int)).DefaultValue = 0;
                Columns.Columns.Add("Nullable", typeof(bool)).DefaultValue = true;
                Columns.Columns.Add("Key", typeof(bool)).DefaultValue = false;
                Columns.Columns.Add("Identity", typeof(bool)).DefaultValue = false;
                grid.DataSource = Columns;
            }

            private TableObj Table
            {
                get { return (TableObj)Designer.DesignerObject; }
            }

            public override void RefreshViewData()
            {
                bool isNew = Designer.Mode == IBMVSCodeGenerator.CodeGeneratorMode.NEW;
                NameBox.Text = isNew ? (string)Designer.UserData[2] : Table.Name;
                SchemaBox.Text = isNew ? Connection.CurrentSchema : Table.Schema;
                SaveButton.Enabled = Designer.Mode != IBMVSCodeGenerator.CodeGeneratorMode.CODEGENMODE_EXEC;
                Columns.Rows.Clear();
                foreach (TableObj.Column column in Table.Columns)
                    Columns.Rows.Add(column.Name, column.Type, column.Length, column.Scale, column.Nullable, column.KeySeq > 0, column.Identity);
            }

            /// <summary>The table as entered; an identity column keeps the start and increment it had, else 1 and 1.</summary>
            protected override string Create()
            {
                TableObj table = Table;
                TableObj.Column[] before = table.Columns.ToArray();
                table.SetSchema(SchemaBox.Text);
                table.Name = NameBox.Text;
                table.SetColumns(Columns);
                foreach (TableObj.Column column in table.Columns)
                {
                    TableObj.Column old = Array.Find(before, c => c.Name == column.Name);
                    if (old != null && old.Identity)
                    {
                        column.Start = old.Start;
                        column.Increment = old.Increment;
                    }
                }
                return Connection.ExecuteScript(table.GetCreateStatement());
            }

            protected override void AddNode(string schemaName, string name)
            {
                Connection.TablesFolderProvider.AddNodeToTree(schemaName, name);
            }
        }
    }
}
