using System.Windows.Forms;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.GUI.Dialogs
{
    public class webServiceInvocationDlgWindow : Form
    {
        public webServiceInvocationDlgWindow()
        {
        }

        public VSConnection vsConn;

        public string wsURL;
    }
}
