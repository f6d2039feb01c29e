using System;
using System.Windows.Forms;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.Widgets
{
    public class ProcedureRunOptionsDlg : Form
    {
        public ProcedureRunOptionsDlg(ProcParamDataView.MODE mode, VSConnection vsConn, string schemaName, string uniqueName, string nodeID)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public ProcedureRunOptionsDlg(ProcParamDataView.MODE mode, VSConnection vsConn, string schemaName, string specificName, string procName, string version)
        {
            throw new NotImplementedException("z/OS native procedures (issue 7)");
        }

        public ProcedureRunOptionsDlg(ProcParamDataView.MODE mode, VSConnection vsConn, string schemaName, string uniqueName, bool scalar, bool table, string nodeID)
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public ProcParamDataView ProcedureRuntOptionWidget { get { throw new NotImplementedException("functions (issue 8)"); } }
    }
}
