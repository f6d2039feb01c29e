using System;
using System.Windows.Forms;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.db2vcmui.gui
{
    public class frmPackageVar : Form
    {
        public frmPackageVar(VSConnection vsConn, string schemaName, string routineName, string specificName, string version, string connectionName, string packageCollection, string packageOwner)
        {
            throw new NotImplementedException("z/OS native procedures (issue 7)");
        }
    }
}
