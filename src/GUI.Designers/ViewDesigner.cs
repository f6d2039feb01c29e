using System.Windows.Forms;
using IBM.Data.Tools.IBMObjects;
using IBM.Data.Tools.Utilities.Common;

namespace IBM.Data.Tools.GUI.Designers
{
    /// <summary>
    /// The view designer (B7420DCC) on an IV: the view's SELECT. A new view takes the default
    /// name handed in UserData[0]; Save runs CREATE VIEW, or replaces an opened view: DROP VIEW
    /// and CREATE VIEW together, so that a refused SELECT leaves the view as it was.
    /// </summary>
    public class ViewDesigner : IBMVSDesigner
    {
        protected override IBMVSDesignerView[] CreateViews()
        {
            return new IBMVSDesignerView[] { new ViewView() };
        }

        public class ViewView : ObjectDesignerView
        {
            public readonly TextBox SqlBox;

            public ViewView() : this(new TextBox { Multiline = true, ScrollBars = ScrollBars.Both })
            {
            }

            private ViewView(TextBox sqlBox) : base(sqlBox)
            {
                SqlBox = sqlBox;
            }

            private IV View
            {
                get { return (IV)Designer.DesignerObject; }
            }

            protected override bool Existing
            {
                get { return Designer.Mode == IBMVSCodeGenerator.CodeGeneratorMode.NEW && !string.IsNullOrEmpty(View.Name); }
            }

            public override void RefreshViewData()
            {
                bool isNew = Designer.Mode == IBMVSCodeGenerator.CodeGeneratorMode.NEW && string.IsNullOrEmpty(View.Name);
                NameBox.Text = isNew ? (string)Designer.UserData[0] : View.Name;
                SchemaBox.Text = isNew ? Connection.DefaultUserID : View.Schema;
                SqlBox.Text = IV.FullSelect(View.ViewShowSQL ?? View.Text);
            }

            protected override string Create()
            {
                string create = "CREATE VIEW " + SQLIdentifierFormatter.FormatModelIdentifier(SchemaBox.Text) + "."
                    + SQLIdentifierFormatter.FormatModelIdentifier(NameBox.Text) + " AS " + SqlBox.Text;
                if (!Existing)
                    return Connection.ExecuteScript(create);
                return Connection.ExecuteScriptInTransaction("DROP VIEW " + SQLIdentifierFormatter.FormatModelIdentifier(View.Schema) + "."
                    + SQLIdentifierFormatter.FormatModelIdentifier(View.Name) + Core.StatementSeparator + create);
            }

            protected override void AddNode(string schemaName, string name)
            {
                Connection.ViewsFolderProvider.AddNodeToTree(schemaName, name);
            }
        }
    }
}
