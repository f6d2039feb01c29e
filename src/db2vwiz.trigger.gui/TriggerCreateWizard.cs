using System.Windows.Forms;

namespace IBM.Data.Tools.db2vwiz.trigger.gui
{
    /// <summary>
    /// The trigger wizard: the table, when the trigger fires (timing and event) and the statement
    /// it runs for each row, in which N is the new row (O the old one for DELETE).
    /// </summary>
    public class TriggerCreateWizard : TableListWizard
    {
        public readonly ComboBox TimingBox;
        public readonly ComboBox EventBox;
        public readonly TextBox BodyBox;

        public TriggerCreateWizard(string connectionXml, bool flag, string preSelectedTableName, string preSelectedSchemaName)
            : this(preSelectedTableName, preSelectedSchemaName, Choice("AFTER", "NO CASCADE BEFORE", "INSTEAD OF"), Choice("INSERT", "UPDATE", "DELETE"), new TextBox { Multiline = true })
        {
        }

        private TriggerCreateWizard(string table, string schema, ComboBox timing, ComboBox triggerEvent, TextBox body)
            : base("TRIGGER", "Create Trigger", table, schema, new ComboBox(), Entry("Timing", timing), Entry("Event", triggerEvent), Entry("Body", body))
        {
            TimingBox = timing;
            EventBox = triggerEvent;
            BodyBox = body;
        }

        private static ComboBox Choice(params string[] items)
        {
            ComboBox box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            box.Items.AddRange(items);
            box.SelectedIndex = 0;
            return box;
        }

        protected override string Statement()
        {
            return "CREATE TRIGGER " + QualifiedName + " " + TimingBox.SelectedItem + " " + EventBox.SelectedItem + " ON " + PickedTable
                + ((string)EventBox.SelectedItem == "DELETE" ? " REFERENCING OLD AS O" : " REFERENCING NEW AS N") + " FOR EACH ROW MODE DB2SQL " + BodyBox.Text;
        }
    }
}
