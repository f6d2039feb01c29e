using System;
using System.Data;
using System.Windows.Forms;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.Widgets.Xml
{
    public class XmlCompare : Form
    {
        public XmlCompare()
        {
        }

        public XmlCompare(string arg)
        {
            throw new NotImplementedException("XML schemas (issue 10)");
        }

        public string OriginalXsrObjectName { get; set; }

        public string OriginalName { get; set; }

        public string OriginalSchemaName { get; set; }

        public DataTable XsrTable { get; set; }

        public VSConnection vsConn;

        public string XdiffOrigFileName { get; set; }

        public string XdiffFileName { get; set; }
    }
}
