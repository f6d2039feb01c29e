using System;

namespace IBM.Data.Tools.db2vcxml
{
    public static class DB2Utility
    {
        public static void processRawString(string raw, string sql, out int rc, out string message)
        {
            throw new NotImplementedException("create wizards (issue 5)");
        }
    }
}
