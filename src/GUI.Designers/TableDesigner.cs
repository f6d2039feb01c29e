using System;
using System.Data;
using System.Windows.Forms;
using IBM.Data.Tools.IBMObjects;

namespace IBM.Data.Tools.GUI.Designers
{
    /// <summary>
    /// The table designer (660CCF19) on a TableObj: the table's columns (name, type, length,
    /// scale, nullable, key, identity) in a grid. A new table takes the default name handed in
    /// UserData[2]; an opened table (CODEGENMODE_EXEC) is shown as stored, and Save carries out on
    /// it what changed in the grid.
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
                Columns.Rows.Clear();
                foreach (TableObj.Column column in Table.Columns)
                    Columns.Rows.Add(column.Name, column.Type, column.Length, column.Scale, column.Nullable, column.KeySeq > 0, column.Identity);
            }

            protected override bool Existing
            {
                get { return Designer.Mode == IBMVSCodeGenerator.CodeGeneratorMode.CODEGENMODE_EXEC; }
            }

            /// <summary>
            /// The table as entered; an identity column keeps the start and increment it had, else
            /// 1 and 1. An opened table is altered as a whole or not at all, and then shown as stored.
            /// </summary>
            protected override string Create()
            {
                TableObj table = Table;
                TableObj.Column[] before = table.Columns.ToArray();
                if (!Existing)
                {
                    table.SetSchema(SchemaBox.Text);
                    table.Name = NameBox.Text;
                }
                table.SetColumns(Columns);
                if (Existing)
                {
                    string error = Connection.ExecuteScriptInTransaction(table.GetAlterStatement(before));
                    table.SetXML(Connection.TablesFolderProvider.GetXmlDbObjectDetailsDeep(table.Schema, table.Name));
                    if (error.Length == 0)
                        RefreshViewData();
                    return error;
                }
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
