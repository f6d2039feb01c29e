using System;

namespace IBM.Data.Tools.Provider.Common
{
    public static class VSProviderUtil
    {
        public static string GenerateSeparatorStatement()
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public static string GenerateDrop(string dropText)
        {
            throw new NotImplementedException("functions (issue 8)");
        }

        public static string GetConnGuidFromConnStr(string connectionString)
        {
            throw new NotImplementedException("procedures (issue 6)");
        }
    }
}
