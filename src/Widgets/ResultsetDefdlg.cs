using System;
using System.Data;
using System.Windows.Forms;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.Widgets
{
    public class ResultsetDefdlg : Form
    {
        public ResultsetDefdlg()
        {
        }

        public void Initialize(DataSet ds, VSCommand cmd, string schemaName, string routineName, string specificName, VSConnection vsConn, string connectionXml)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }
    }
}
