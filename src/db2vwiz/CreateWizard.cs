using System.Windows.Forms;
using System.Xml;
using IBM.Data.Tools.Utilities.Common;

namespace IBM.Data.Tools.db2vwiz
{
    /// <summary>
    /// A wizard that asks for what a new database object needs and hands back the statement that
    /// creates it. The plainest window that does it: schema and name at the top, the object's own
    /// entries in the middle, OK and Cancel at the bottom. The entries stay when it is shown again.
    /// </summary>
    public abstract class CreateWizard : Form
    {
        public readonly TextBox SchemaBox = new TextBox { Dock = DockStyle.Top };
        public readonly TextBox NameBox = new TextBox { Dock = DockStyle.Top };
        public readonly Button OkButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
        public readonly Button CancelButton2 = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
        private readonly string m_type;

        protected CreateWizard(string type, string title, params Control[] entries)
        {
            m_type = type;
            Text = title;
            Width = 600;
            Height = 450;
            StartPosition = FormStartPosition.CenterScreen;
            for (int i = entries.Length - 1; i >= 0; i--)
                Controls.Add(entries[i]);
            Controls.Add(NameBox);
            Controls.Add(new Label { Text = "Name", Dock = DockStyle.Top });
            Controls.Add(SchemaBox);
            Controls.Add(new Label { Text = "Schema", Dock = DockStyle.Top });
            Controls.Add(OkButton);
            Controls.Add(CancelButton2);
            AcceptButton = OkButton;
            CancelButton = CancelButton2;
        }

        /// <summary>A labelled entry of the wizard, docked below the ones before it.</summary>
        protected static Control Entry(string label, Control control)
        {
            Panel panel = new Panel { Dock = control is TextBox && ((TextBox)control).Multiline || control is DataGridView || control is CheckedListBox ? DockStyle.Fill : DockStyle.Top, Height = 45 };
            control.Dock = DockStyle.Fill;
            panel.Controls.Add(control);
            panel.Controls.Add(new Label { Text = label, Dock = DockStyle.Top });
            return panel;
        }

        public void showWizard()
        {
            ShowDialog();
        }

        public string getName()
        {
            return NameBox.Text;
        }

        public string getSchema()
        {
            return SchemaBox.Text;
        }

        /// <summary>
        /// What the wizard creates: the object's TYPE, and an XFORMS element with the schema, the
        /// name, the table an index or trigger is on, and the statement as its text.
        /// </summary>
        public XmlDocument getXml()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("WIZARD");
            root.SetAttribute("TYPE", m_type);
            XmlElement xforms = doc.CreateElement("XFORMS");
            xforms.SetAttribute("PROJECT", "NO_PROJECT");
            xforms.SetAttribute("CREATE", "TRUE");
            xforms.SetAttribute("SCHEMA", getSchema());
            xforms.SetAttribute("NAME", getName());
            xforms.SetAttribute("SPECIFICNAME", getName());
            xforms.SetAttribute("INVSCHEMA", InvokingSchema);
            xforms.SetAttribute("INVNAME", InvokingName);
            xforms.InnerText = Statement();
            root.AppendChild(xforms);
            doc.AppendChild(root);
            return doc;
        }

        /// <summary>The statement that creates the object as entered.</summary>
        protected abstract string Statement();

        protected virtual string InvokingSchema
        {
            get { return ""; }
        }

        protected virtual string InvokingName
        {
            get { return ""; }
        }

        /// <summary>The object's name as the statement names it: schema.name, or the name alone without a schema.</summary>
        protected string QualifiedName
        {
            get { return Qualified(getSchema(), getName()); }
        }

        protected static string Qualified(string schemaName, string name)
        {
            string quoted = SQLIdentifierFormatter.FormatModelIdentifier(name);
            return string.IsNullOrWhiteSpace(schemaName) ? quoted : SQLIdentifierFormatter.FormatModelIdentifier(schemaName) + "." + quoted;
        }
    }
}
