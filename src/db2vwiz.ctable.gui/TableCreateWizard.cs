/*
 * Column rows typed into a grid bound to the Columns DataTable are handed, with the name and
 * schema, to TableObj, whose GetCreateStatement produces the statement text.
 */
using System.Data;
using System.Windows.Forms;
using IBM.Data.Tools.IBMObjects;

namespace IBM.Data.Tools.db2vwiz.ctable.gui
{
    /// <summary>The table wizard: the table's columns (name, type, length, scale, nullable, key).</summary>
    public class TableCreateWizard : CreateWizard
    {
        /// <summary>
        /// The grid edits this table directly, and its column names and types are what SetColumns
        /// receives.
        /// </summary>
        public readonly DataTable Columns = new DataTable("Columns");

        public TableCreateWizard(string connectionXml, bool flag) : this(new DataGridView())
        {
        }

        private TableCreateWizard(DataGridView grid) : base("TABLE", "Create Table", Entry("Columns", grid))
        {
            Columns.Columns.Add("Name", typeof(string));
            Columns.Columns.Add("Type", typeof(string));
            // The defaults fill each new grid row with length 0, scale 0, nullable and not a key,
            // so only a name and a type must be typed.
            Columns.Columns.Add("Length", typeof(int)).DefaultValue = 0;
            Columns.Columns.Add("Scale", typeof(int)).DefaultValue = 0;
            Columns.Columns.Add("Nullable", typeof(bool)).DefaultValue = true;
            Columns.Columns.Add("Key", typeof(bool)).DefaultValue = false;
            grid.DataSource = Columns;
        }

        protected override string Statement()
        {
            // This uses the raw name and schema, not QualifiedName, so any quoting is left to
            // TableObj.
            TableObj table = new TableObj { Name = getName() };
            table.SetSchema(getSchema());
            table.SetColumns(Columns);
            return table.GetCreateStatement();
        }
    }
}
