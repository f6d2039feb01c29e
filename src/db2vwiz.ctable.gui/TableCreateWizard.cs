using System;
using System.Windows.Forms;
using System.Xml;

namespace IBM.Data.Tools.db2vwiz.ctable.gui
{
    public class TableCreateWizard : Form
    {
        public TableCreateWizard(string connectionXml, bool flag)
        {
            throw new NotImplementedException("create wizards (issue 5)");
        }

        public void showWizard()
        {
            throw new NotImplementedException("create wizards (issue 5)");
        }

        public string getName()
        {
            throw new NotImplementedException("create wizards (issue 5)");
        }

        public string getSchema()
        {
            throw new NotImplementedException("create wizards (issue 5)");
        }

        public XmlDocument getXml()
        {
            throw new NotImplementedException("create wizards (issue 5)");
        }
    }
}
