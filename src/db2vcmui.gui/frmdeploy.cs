using System;
using System.Windows.Forms;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.db2vcmui.gui
{
    public class frmdeploy : Form
    {
        public frmdeploy(VSConnection vsConn, string schemaName, string routineName, string specificName, string version, string connectionName, string script)
        {
            throw new NotImplementedException("z/OS native procedures (issue 7)");
        }
    }
}
