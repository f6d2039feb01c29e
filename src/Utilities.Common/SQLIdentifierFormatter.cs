using System;

namespace IBM.Data.Tools.Utilities.Common
{
    public static class SQLIdentifierFormatter
    {
        public static string FormatModelIdentifier(string identifier)
        {
            throw new NotImplementedException("functions (issue 8)");
        }
    }
}
