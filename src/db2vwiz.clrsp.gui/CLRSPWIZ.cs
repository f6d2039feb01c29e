using System;
using System.Windows.Forms;
using System.Xml;

namespace IBM.Data.Tools.db2vwiz.clrsp.gui
{
    public class CLRSPWIZ : Form
    {
        public CLRSPWIZ(bool flag, string connectionXml)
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
