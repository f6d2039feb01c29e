/*
 * Puts the parameter text after the qualified name and wraps the body in LANGUAGE SQL BEGIN ...
 * END, with both boxes taken as typed.
 */
using System.Windows.Forms;

namespace IBM.Data.Tools.db2vwiz.sp.gui
{
    /// <summary>The SQL procedure wizard: parameters (e.g. "IN P_EMPNO CHAR(6)") and the statements of the body.</summary>
    public class SPCreateWizard : CreateWizard
    {
        public readonly TextBox ParametersBox;
        public readonly TextBox BodyBox;

        public SPCreateWizard(string connectionXml, bool flag) : this(new TextBox(), new TextBox { Multiline = true })
        {
        }

        private SPCreateWizard(TextBox parameters, TextBox body)
            : base("PROCEDURE", "Create Procedure", Entry("Parameters", parameters), Entry("Body", body))
        {
            ParametersBox = parameters;
            BodyBox = body;
        }

        protected override string Statement()
        {
            // Example: parameters "IN P INT" and body "SET P = 1;" give CREATE PROCEDURE <name>
            // (IN P INT) LANGUAGE SQL BEGIN SET P = 1; END.
            return "CREATE PROCEDURE " + QualifiedName + " (" + ParametersBox.Text + ") LANGUAGE SQL BEGIN " + BodyBox.Text + " END";
        }
    }
}
