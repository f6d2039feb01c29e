/*
 * Builds an SQL scalar function whose body is a single RETURN of the entered expression; the three
 * boxes are inserted as typed.
 */
using System.Windows.Forms;

namespace IBM.Data.Tools.db2vwiz.udf.gui
{
    /// <summary>The function wizard: parameters (e.g. "X INTEGER, Y INTEGER"), the returned type and the expression returned.</summary>
    public class UDFCreateWizard : CreateWizard
    {
        public readonly TextBox ParametersBox;
        public readonly TextBox ReturnsBox;
        public readonly TextBox BodyBox;

        public UDFCreateWizard(string connectionXml, bool flag) : this(new TextBox(), new TextBox(), new TextBox { Multiline = true })
        {
        }

        private UDFCreateWizard(TextBox parameters, TextBox returns, TextBox body)
            : base("FUNCTION", "Create Function", Entry("Parameters", parameters), Entry("Returns", returns), Entry("Return expression", body))
        {
            ParametersBox = parameters;
            ReturnsBox = returns;
            BodyBox = body;
        }

        protected override string Statement()
        {
            // Example: "X INTEGER, Y INTEGER", INTEGER and "X + Y" give CREATE FUNCTION <name> (X
            // INTEGER, Y INTEGER) RETURNS INTEGER LANGUAGE SQL DETERMINISTIC NO EXTERNAL ACTION
            // RETURN X + Y.
            return "CREATE FUNCTION " + QualifiedName + " (" + ParametersBox.Text + ") RETURNS " + ReturnsBox.Text
                + " LANGUAGE SQL DETERMINISTIC NO EXTERNAL ACTION RETURN " + BodyBox.Text;
        }
    }
}
