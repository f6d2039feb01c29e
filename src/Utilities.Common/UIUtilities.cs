using System;

namespace IBM.Data.Tools.Utilities.Common
{
    public static class UIUtilities
    {
        public static void getDBMajorMinorVersion(string serverVersion, out int major, out int minor)
        {
            throw new NotImplementedException("web services (issue 9)");
        }
    }
}
