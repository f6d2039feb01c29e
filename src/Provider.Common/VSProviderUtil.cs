using System;
using IBM.Data.Tools.IBMObjects;
using System.Security.Cryptography;
using System.Text;

namespace IBM.Data.Tools.Provider.Common
{
    public static class VSProviderUtil
    {
        /// <summary>The line that tells a script's reader which statement separator it uses.</summary>
        public static string GenerateSeparatorStatement()
        {
            return "--#SET TERMINATOR " + Core.StatementSeparator + "\r\n";
        }

        /// <summary>The drop part of a script: the text on lines of its own.</summary>
        public static string GenerateDrop(string dropText)
        {
            return dropText.TrimEnd() + "\r\n";
        }

        /// <summary>The same GUID for every connection with the same connection string.</summary>
        public static string GetConnGuidFromConnStr(string connectionString)
        {
            using (MD5 md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(connectionString))).ToString();
        }
    }
}
