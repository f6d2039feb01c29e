using System;

namespace IBM.Data.Tools.Utilities.Common
{
    public static class Utility
    {
        public static bool IsValid(string s)
        {
            throw new NotImplementedException("tables and views (issue 4)");
        }
    }
}
