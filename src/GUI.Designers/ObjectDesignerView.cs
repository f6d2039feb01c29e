using System.Windows.Forms;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.GUI.Designers
{
    /// <summary>
    /// The view of a designer that creates a database object: the object's schema and name at the
    /// top, what the object is made of in the middle, and Save, which creates the object on the
    /// server and adds its node, or changes an existing object, whose designer stays open. What the
    /// server refuses goes to the output window and to the user.
    /// </summary>
    public abstract class ObjectDesignerView : IBMVSDesignerView
    {
        public readonly TextBox SchemaBox = new TextBox { Dock = DockStyle.Top };
        public readonly TextBox NameBox = new TextBox { Dock = DockStyle.Top };
        public readonly Button SaveButton = new Button { Text = "Save", Dock = DockStyle.Bottom };

        protected ObjectDesignerView(Control body)
        {
            body.Dock = DockStyle.Fill;
            Controls.Add(body);
            Controls.Add(NameBox);
            Controls.Add(new Label { Text = "Name", Dock = DockStyle.Top });
            Controls.Add(SchemaBox);
            Controls.Add(new Label { Text = "Schema", Dock = DockStyle.Top });
            Controls.Add(SaveButton);
            SaveButton.Click += delegate { Save(); };
        }

        protected VSConnection Connection
        {
            get { return ((DataConn)Designer.DesignerObject.Parent).VsConnInst; }
        }

        /// <summary>Whether the designer holds an object that exists on the server.</summary>
        protected virtual bool Existing
        {
            get { return false; }
        }

        /// <summary>Adds the node of the created object to the explorer.</summary>
        protected abstract void AddNode(string schemaName, string name);

        /// <summary>Creates the object on the server as the user entered it, or changes the existing one.</summary>
        /// <returns>The server's message, or an empty string when it is created.</returns>
        protected abstract string Create();

        public void Save()
        {
            if (!ReportDeployment(Create()) || Existing)
                return;
            AddNode(SchemaBox.Text, NameBox.Text);
            Designer.Close();
        }
    }
}
