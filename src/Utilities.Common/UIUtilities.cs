namespace IBM.Data.Tools.Utilities.Common
{
    public static class UIUtilities
    {
        /// <summary>The version of a server's product identifier PPPVVRRM (SQL09050: 9 and 5).</summary>
        public static void getDBMajorMinorVersion(string serverVersion, out int major, out int minor)
        {
            major = int.Parse(serverVersion.Substring(3, 2));
            minor = int.Parse(serverVersion.Substring(5, 2));
        }
    }
}
