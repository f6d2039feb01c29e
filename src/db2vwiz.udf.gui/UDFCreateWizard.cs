using System;
using System.Windows.Forms;
using System.Xml;

namespace IBM.Data.Tools.db2vwiz.udf.gui
{
    public class UDFCreateWizard : Form
    {
        public UDFCreateWizard(string connectionXml, bool flag)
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
