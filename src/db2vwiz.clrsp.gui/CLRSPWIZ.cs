/*
 * Builds CREATE PROCEDURE ... LANGUAGE CLR, whose EXTERNAL NAME joins assembly, class and method
 * as assembly:class!method. The four boxes pass through the private constructor, so they become
 * both the base's entries and the public fields.
 */
using System.Windows.Forms;

namespace IBM.Data.Tools.db2vwiz.clrsp.gui
{
    /// <summary>The CLR procedure wizard: parameters and the assembly, class and method that implement it.</summary>
    public class CLRSPWIZ : CreateWizard
    {
        public readonly TextBox ParametersBox;
        public readonly TextBox AssemblyBox;
        public readonly TextBox ClassBox;
        public readonly TextBox MethodBox;

        public CLRSPWIZ(bool flag, string connectionXml) : this(new TextBox(), new TextBox(), new TextBox(), new TextBox())
        {
        }

        private CLRSPWIZ(TextBox parameters, TextBox assembly, TextBox type, TextBox method)
            : base("CLR", "Create CLR Procedure", Entry("Parameters", parameters), Entry("Assembly", assembly), Entry("Class", type), Entry("Method", method))
        {
            ParametersBox = parameters;
            AssemblyBox = assembly;
            ClassBox = type;
            MethodBox = method;
        }

        protected override string Statement()
        {
            return "CREATE PROCEDURE " + QualifiedName + " (" + ParametersBox.Text + ") LANGUAGE CLR PARAMETER STYLE GENERAL FENCED EXTERNAL NAME '"
                + (AssemblyBox.Text + ":" + ClassBox.Text + "!" + MethodBox.Text).Replace("'", "''") + "'";
        }
    }
}
