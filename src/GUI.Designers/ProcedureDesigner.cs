using System.Text.RegularExpressions;
using System.Windows.Forms;
using IBM.Data.Tools.IBMObjects;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Provider.Package.Common;
using IBM.Data.Tools.Utilities.Common;

namespace IBM.Data.Tools.GUI.Designers
{
    /// <summary>
    /// The procedure designer (D7C2005F): the procedure's CREATE statement to edit, and Deploy,
    /// which runs it and refreshes the procedures folder. On an IBMCore it starts from a template
    /// for the server type handed in UserData[2]; on an opened procedure Deploy replaces it; a
    /// clone must be given a new name before it is deployed.
    /// </summary>
    public class ProcedureDesigner : IBMVSScriptDesigner
    {
        protected override IBMVSDesignerView[] CreateViews()
        {
            return new IBMVSDesignerView[] { new ProcedureTextView() };
        }

        public class ProcedureTextView : IBMVSDesignerView
        {
            public readonly TextBox TextBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false };
            public readonly Button DeployButton = new Button { Text = "Deploy", Dock = DockStyle.Bottom };

            public ProcedureTextView()
            {
                Controls.Add(TextBox);
                Controls.Add(DeployButton);
                DeployButton.Click += delegate { Deploy(); };
            }

            private VSConnection Connection
            {
                get { return ((DataConn)Designer.DesignerObject.Parent).VsConnInst; }
            }

            public override void RefreshViewData()
            {
                AlterProcedure procedure = Designer.DesignerObject as AlterProcedure;
                string text;
                if (procedure == null)
                    text = "CREATE PROCEDURE PROCEDURE1 (IN PARM1 INTEGER)\nLANGUAGE SQL\n" +
                        ((string)Designer.UserData[2] == "OS390" ? "VERSION V1\nISOLATION LEVEL CS\n" : "") + "BEGIN\n  -- statements\nEND";
                else if (Designer.Mode == IBMVSCodeGenerator.CodeGeneratorMode.ClonePackage)
                    text = Regex.Replace(procedure.Text, @"^\s*CREATE\s+OR\s+REPLACE\s+", "CREATE ", RegexOptions.IgnoreCase);
                else
                    text = procedure.Text;
                TextBox.Text = text.Replace("\r\n", "\n").Replace("\n", "\r\n");
            }

            public void Deploy()
            {
                AlterProcedure procedure = Designer.DesignerObject as AlterProcedure;
                string error = "";
                if (procedure != null && procedure.InvocationMenu == AlterProcedure.InvocationMenus.OPEN_DEFINITION
                    && Designer.Mode != IBMVSCodeGenerator.CodeGeneratorMode.ClonePackage && !Regex.IsMatch(TextBox.Text, @"^\s*CREATE\s+OR\s+REPLACE\b", RegexOptions.IgnoreCase))
                    error = Connection.ExecuteScriptNative("DROP SPECIFIC PROCEDURE " + SQLIdentifierFormatter.FormatModelIdentifier(procedure.getSchema()) + "."
                        + SQLIdentifierFormatter.FormatModelIdentifier(procedure.getSpecificName()));
                if (error.Length == 0)
                    error = Connection.ExecuteScript(TextBox.Text);
                if (error.Length > 0)
                {
                    string message = CNLS.loadString("DB2_GENERAL_ERROR", new object[] { error });
                    VSServiceProvider.OutputManagerInst.AddMessage(message);
                    MessageBox.Show(message, Designer.Text);
                    return;
                }
                VSServiceProvider.OutputManagerInst.AddMessage(CNLS.loadString("executedSuccessfully"));
                Connection.ProceduresFolderProvider.AddNodeToTree();
            }
        }
    }
}
