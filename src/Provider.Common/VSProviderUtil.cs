using System;
using System.Security.Cryptography;
using System.Text;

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

        /// <summary>The same GUID for every connection with the same connection string.</summary>
        public static string GetConnGuidFromConnStr(string connectionString)
        {
            using (MD5 md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(connectionString))).ToString();
        }
    }
}
