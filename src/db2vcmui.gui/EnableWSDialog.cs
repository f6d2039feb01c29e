using System;
using System.Windows.Forms;

namespace IBM.Data.Tools.db2vcmui.gui
{
    public class EnableWSDialog : Form
    {
        public EnableWSDialog()
        {
        }

        public string ServerName { get; set; }

        public string Database { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string ConnectionString { get { throw new NotImplementedException("web services (issue 9)"); } }
    }
}
