using System;
using System.Windows.Forms;
using System.Xml;
using IBM.Data.Tools.db2vcxml;

namespace IBM.Data.Tools.db2vwiz.cindx.gui
{
    public class CreateIndexWiz : Form
    {
        public CreateIndexWiz(string connectionXml, bool flag, string preSelectedTableName, string preSelectedSchemaName)
        {
            throw new NotImplementedException("create wizards (issue 5)");
        }

        public DataListAssistant DataListAssistant { get { throw new NotImplementedException("create wizards (issue 5)"); } }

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
