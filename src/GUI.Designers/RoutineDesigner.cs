using System.Text.RegularExpressions;
using System.Windows.Forms;
using IBM.Data.Tools.IBMObjects;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Utilities.Common;

namespace IBM.Data.Tools.GUI.Designers
{
    /// <summary>
    /// The procedure designer (D7C2005F), the function designer (B6C55FCB), the OLE DB table
    /// function designer (B1ED73B1) and the web-service function designer (EC1137DA): the
    /// routine's CREATE statement to edit, and Deploy, which runs it and refreshes the routine's
    /// folder. A new routine starts from a template: a procedure (on an IBMCore) for the server
    /// type handed in UserData[2], a function named by UserData[2], an OLE DB function named by
    /// UserData[0], a web-service function by its object's name. On an opened routine Deploy
    /// replaces it, the drop and the create together, so that a refused change leaves it as it
    /// was; a clone must be given a new name before it is deployed. A version of a z/OS
    /// native procedure, opened or added, is deployed by the ALTER PROCEDURE that replaces or adds it.
    /// </summary>
    public class RoutineDesigner : IBMVSScriptDesigner
    {
        protected override IBMVSDesignerView[] CreateViews()
        {
            return new IBMVSDesignerView[] { new RoutineTextView() };
        }

        public class RoutineTextView : IBMVSDesignerView
        {
            public readonly TextBox TextBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false };
            public readonly Button DeployButton = new Button { Text = "Deploy", Dock = DockStyle.Bottom };

            public RoutineTextView()
            {
                Controls.Add(TextBox);
                Controls.Add(DeployButton);
                DeployButton.Click += delegate { Deploy(); };
            }

            private VSConnection Connection
            {
                get { return ((DataConn)Designer.DesignerObject.Parent).VsConnInst; }
            }

            private bool IsClone
            {
                get { return Designer.Mode == IBMVSCodeGenerator.CodeGeneratorMode.ClonePackage || Designer.Mode == IBMVSCodeGenerator.CodeGeneratorMode.CLONE; }
            }

            /// <summary>Whether the routine was opened to be changed, so that Deploy replaces it.</summary>
            private bool IsOpened
            {
                get
                {
                    AlterProcedure procedure = Designer.DesignerObject as AlterProcedure;
                    return !IsClone && (procedure != null ? procedure.InvocationMenu == AlterProcedure.InvocationMenus.OPEN_DEFINITION : Designer.Mode == IBMVSCodeGenerator.CodeGeneratorMode.OPEN);
                }
            }

            public override void RefreshViewData()
            {
                RoutineObject routine = Designer.DesignerObject as RoutineObject;
                string text;
                if (Designer.DesignerObject is TableFunction)
                    text = "CREATE FUNCTION " + Designer.UserData[0] + " ()\nRETURNS TABLE (COLUMN1 VARCHAR(100))\nLANGUAGE OLEDB\n" +
                        "EXTERNAL NAME '!TABLE1!Provider=PROVIDER;Data Source=SOURCE;'";
                else if (Designer.DesignerObject is WSFunction)
                    text = "CREATE FUNCTION " + Designer.DesignerObject.Name + " (PARM1 VARCHAR(100))\nRETURNS VARCHAR(3000)\nLANGUAGE SQL\n" +
                        "RETURN DB2XML.SOAPHTTPNV('http://host/service', 'urn:operation', '<operation><parm1>' || PARM1 || '</parm1></operation>')";
                else if (routine == null)
                    text = "CREATE PROCEDURE PROCEDURE1 (IN PARM1 INTEGER)\nLANGUAGE SQL\n" +
                        ((string)Designer.UserData[2] == "OS390" ? "VERSION V1\nISOLATION LEVEL CS\n" : "") + "BEGIN\n  -- statements\nEND";
                else if (routine.Text == null)
                    text = "CREATE FUNCTION " + Designer.UserData[2] + " (PARM1 INTEGER)\nRETURNS INTEGER\nLANGUAGE SQL\nRETURN PARM1";
                else if (Designer.DesignerObject is AlterProcedure && (((AlterProcedure)routine).InvocationMenu == AlterProcedure.InvocationMenus.ADD_VERSION || !string.IsNullOrEmpty(((AlterProcedure)routine).getVersion())))
                    text = VersionText((AlterProcedure)routine);
                else if (IsClone)
                    text = Regex.Replace(routine.Text, @"^\s*CREATE\s+OR\s+REPLACE\s+", "CREATE ", RegexOptions.IgnoreCase);
                else
                    text = routine.Text;
                TextBox.Text = text.Replace("\r\n", "\n").Replace("\n", "\r\n");
            }

            /// <summary>
            /// A version of a z/OS native procedure as the ALTER PROCEDURE that changes it (REPLACE
            /// VERSION), or that adds a new one (ADD VERSION NEWVERSION, the id to be changed).
            /// </summary>
            private static string VersionText(AlterProcedure procedure)
            {
                bool add = procedure.InvocationMenu == AlterProcedure.InvocationMenus.ADD_VERSION;
                Match create = Regex.Match(procedure.Text, @"^\s*CREATE\s+(?:OR\s+REPLACE\s+)?PROCEDURE\s+(?:""[^""]+""|\w+)(?:\s*\.\s*(?:""[^""]+""|\w+))?\s*" +
                    @"(\((?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!))\))?(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                return "ALTER PROCEDURE " + procedure.getnativeProcName() + (add ? " ADD VERSION NEWVERSION " : " REPLACE VERSION " + procedure.getVersion() + " ")
                    + create.Groups[1].Value + new Regex(@"\s*\bVERSION\s+\w+", RegexOptions.IgnoreCase).Replace(create.Groups[2].Value, "", 1);
            }

            public void Deploy()
            {
                RoutineObject routine = Designer.DesignerObject as RoutineObject;
                string script = TextBox.Text;
                if (IsOpened && !Regex.IsMatch(TextBox.Text, @"^\s*(CREATE\s+OR\s+REPLACE|ALTER)\b", RegexOptions.IgnoreCase))
                    script = "DROP SPECIFIC " + (routine is Function3 ? "FUNCTION " : "PROCEDURE ") + SQLIdentifierFormatter.FormatModelIdentifier(routine.Schema) + "."
                        + SQLIdentifierFormatter.FormatModelIdentifier(routine.SpecificName) + Core.StatementSeparator + script;
                if (!ReportDeployment(Connection.ExecuteScriptInTransaction(script)))
                    return;
                if (!(Designer.DesignerObject is AlterProcedure || Designer.DesignerObject is IBMCore))
                    Connection.FuncFolderProvider.AddNodeToTree();
                else
                    Connection.ProceduresFolderProvider.AddNodeToTree();
            }
        }
    }
}
