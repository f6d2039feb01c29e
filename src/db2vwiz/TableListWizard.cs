/*
 * Adds a Table drop-down ahead of the subclass's entries. The drop-down is filled from the
 * assistant when the form loads, with the schema.name the wizard was opened on selected. Picked
 * splits the selection at its first dot, and its parts feed the INVSCHEMA and INVNAME the base
 * writes and PickedTable in statements. The assistant's connection must be set through the
 * DataListAssistant property before the form loads.
 */
using System;
using System.Windows.Forms;
using IBM.Data.Tools.db2vcxml;

namespace IBM.Data.Tools.db2vwiz
{
    /// <summary>
    /// A wizard for an object on a table (index, trigger): the table is picked from the
    /// connection's tables, the one the wizard was opened on already picked.
    /// </summary>
    public abstract class TableListWizard : CreateWizard
    {
        public readonly ComboBox TableBox;
        private readonly DataListAssistant m_lists = new DataListAssistant();
        private readonly string m_preSelected;

        protected TableListWizard(string type, string title, string preSelectedTableName, string preSelectedSchemaName, ComboBox tableBox, params Control[] entries)
            : base(type, title, Prepend(Entry("Table", tableBox), entries))
        {
            TableBox = tableBox;
            TableBox.DropDownStyle = ComboBoxStyle.DropDownList;
            // Example: table EMP in schema ADMIN gives "ADMIN.EMP", the same form as the GetTables
            // items, so SelectedItem finds it; a name not in the list leaves nothing selected.
            m_preSelected = preSelectedSchemaName + "." + preSelectedTableName;
            Load += delegate
            {
                // A filled list is kept with its selection, so the tables are queried again only
                // while the list is empty.
                if (TableBox.Items.Count > 0)
                    return;
                TableBox.Items.AddRange(m_lists.GetTables().ToArray());
                TableBox.SelectedItem = m_preSelected;
            };
        }

        private static Control[] Prepend(Control first, Control[] rest)
        {
            Control[] all = new Control[rest.Length + 1];
            all[0] = first;
            rest.CopyTo(all, 1);
            return all;
        }

        public DataListAssistant DataListAssistant
        {
            get { return m_lists; }
        }

        protected override string InvokingSchema
        {
            get { return Picked()[0]; }
        }

        protected override string InvokingName
        {
            get { return Picked()[1]; }
        }

        /// <summary>The schema and name of the table picked.</summary>
        protected string[] Picked()
        {
            // While nothing is selected, the preselected name stands in; e.g. "ADMIN.EMP" gives
            // ADMIN and EMP.
            string table = (string)TableBox.SelectedItem ?? m_preSelected;
            int dot = table.IndexOf('.');
            return new string[] { table.Substring(0, dot), table.Substring(dot + 1) };
        }

        protected string PickedTable
        {
            get { return Qualified(Picked()[0], Picked()[1]); }
        }
    }
}
