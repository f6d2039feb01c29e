using System;
using IBM.Data.Tools.Provider.Common;

namespace IBM.Data.Tools.db2vcmui.nongui.utilities
{
    public static class XmlObjectUtil
    {
        public static void CreateXmlDocument(DataConn dataConn)
        {
            throw new NotImplementedException("tables and views (issue 4)");
        }
    }
}
