/*
 * Procedure-column model extension that adds nothing to its base class except a validation that
 * always succeeds.
 */
using IBM.Data.Tools.Provider.Package.Common;
using IBM.Data.Tools.Provider.Common;
using IBM.Data.Tools.Utilities.Common;
using Microsoft.VisualStudio.Data;
using IBM.Data.Tools.ModelExtension.Common;
using System.Windows.Forms;

namespace IBM.Data.Tools.ModelExtension.DbExtension
{
    public class ProcedureColumn : MExtensionBase
    {
        public ProcedureColumn()
        {
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
