using System;

namespace IBM.Data.Tools.Utilities.Common
{
    public static class lib_Utils
    {
        public static void CopyDirectory(string source, string destination)
        {
            throw new NotImplementedException("tables and views (issue 4)");
        }
    }
}
