using System;

namespace IBM.Data.Tools.Utilities.Common
{
    public static class DB2ConnUtil
    {
        public static bool IsUsable(string connectionString)
        {
            throw new NotImplementedException("web services (issue 9)");
        }
    }
}
