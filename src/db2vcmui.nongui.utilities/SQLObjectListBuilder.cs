using System;

namespace IBM.Data.Tools.db2vcmui.nongui.utilities
{
    public static class SQLObjectListBuilder
    {
        /// <summary>
        /// The name inside a quoted identifier ("a""b" gives a"b); an unquoted one is returned as it is.
        /// </summary>
        public static string UnquoteIdentifier(string identifier)
        {
            if (identifier.Length > 1 && identifier.StartsWith("\"") && identifier.EndsWith("\""))
                return identifier.Substring(1, identifier.Length - 2).Replace("\"\"", "\"");
            return identifier;
        }
    }
}
