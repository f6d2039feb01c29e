using System;

namespace IBM.Data.Tools.db2vcmui.nongui.utilities
{
    public static class SQLObjectListBuilder
    {
        public static string UnquoteIdentifier(string identifier)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }

        public static void XSaveNodeAsXmlFile(string source, string destination)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }
    }
}
