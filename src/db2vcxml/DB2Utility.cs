namespace IBM.Data.Tools.db2vcxml
{
    public static class DB2Utility
    {
        /// <summary>
        /// Checks the statement a wizard generated (raw) against the one about to run: rc is 0
        /// when they are the same statement, else -1 with a message naming both.
        /// </summary>
        public static void processRawString(string raw, string sql, out int rc, out string message)
        {
            bool same = string.Join(" ", (raw ?? "").Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries))
                == string.Join(" ", (sql ?? "").Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries));
            rc = same ? 0 : -1;
            message = same ? "" : "The statement generated (" + raw + ") is not the one to run (" + sql + ").";
        }
    }
}
