/*
 * Builds CREATE [UNIQUE] INDEX over the columns checked in a list. The list is refilled from the
 * picked table whenever the table selection changes. The public constructor creates the controls
 * and passes them through the private one, so they become the base's entries and are stored in the
 * fields too.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using IBM.Data.Tools.Utilities.Common;

namespace IBM.Data.Tools.db2vwiz.cindx.gui
{
    /// <summary>The index wizard: the table, its columns to index, and whether the index is unique.</summary>
    public class CreateIndexWiz : TableListWizard
    {
        public readonly CheckedListBox ColumnsBox;
        public readonly CheckBox UniqueBox;

        public CreateIndexWiz(string connectionXml, bool flag, string preSelectedTableName, string preSelectedSchemaName)
            : this(preSelectedTableName, preSelectedSchemaName, new CheckBox { Text = "Unique" }, new CheckedListBox())
        {
        }

        private CreateIndexWiz(string table, string schema, CheckBox unique, CheckedListBox columns)
            : base("INDEX", "Create Index", table, schema, new ComboBox(), Entry("", unique), Entry("Columns", columns))
        {
            UniqueBox = unique;
            ColumnsBox = columns;
            // The selection change also fires for the preselected table that is set when the form
            // loads, so the columns appear without a click.
            TableBox.SelectedIndexChanged += delegate
            {
                ColumnsBox.Items.Clear();
                ColumnsBox.Items.AddRange(DataListAssistant.GetColumns(Picked()[0], Picked()[1]).ToArray());
            };
        }

        protected override string Statement()
        {
            List<string> columns = new List<string>();
            // CheckedItems follows list order, not the order of checking; e.g. Unique checked with
            // columns A and B gives CREATE UNIQUE INDEX <name> ON <table> (A, B).
            foreach (string column in ColumnsBox.CheckedItems)
                columns.Add(SQLIdentifierFormatter.FormatModelIdentifier(column));
            return "CREATE " + (UniqueBox.Checked ? "UNIQUE " : "") + "INDEX " + QualifiedName + " ON " + PickedTable + " (" + string.Join(", ", columns) + ")";
        }
    }
}
