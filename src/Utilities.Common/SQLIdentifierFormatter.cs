using System;

namespace IBM.Data.Tools.Utilities.Common
{
    public static class SQLIdentifierFormatter
    {
        /// <summary>
        /// The identifier as SQL names it: in double quotes, so the server keeps its case and any
        /// blank or special character. An identifier already in quotes is returned as it is.
        /// </summary>
        public static string FormatModelIdentifier(string identifier)
        {
            if (identifier.Length > 1 && identifier.StartsWith("\"") && identifier.EndsWith("\""))
                return identifier;
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }
    }
}
