/*
 * Puts the typed SELECT after CREATE VIEW and the qualified name.
 */
using System.Windows.Forms;

namespace IBM.Data.Tools.db2vwiz.view.gui
{
    /// <summary>The view wizard: the view's SELECT.</summary>
    public class ViewCreateWizard : CreateWizard
    {
        public readonly TextBox SelectBox;

        public ViewCreateWizard(string connectionXml, bool flag) : this(new TextBox { Multiline = true })
        {
        }

        private ViewCreateWizard(TextBox selectBox) : base("VIEW", "Create View", Entry("SELECT", selectBox))
        {
            SelectBox = selectBox;
        }

        protected override string Statement()
        {
            // Example: "SELECT * FROM T" gives CREATE VIEW <name> AS SELECT * FROM T.
            return "CREATE VIEW " + QualifiedName + " AS " + SelectBox.Text;
        }
    }
}
